/*
 * Turns a request's controller type name into a new controller object.
 */
using System;
using System.Web.Compilation;

namespace VALRELIO.Auth.Common
{
    /// <summary>
    /// 权限模块的Web处理器：其他模块的控制器按类型名由ASP.NET创建
    /// </summary>
    public class AuthHttpHandle : WebHttpHandle
    {
        protected override object getNewInstance(AuthDirectRequest dr)
        {
            // BuildManager throws rather than returning null for an unknown name, and the type
            // needs a public parameterless constructor.
            return Activator.CreateInstance(BuildManager.GetType(dr.Controller, true));
        }
    }
}
