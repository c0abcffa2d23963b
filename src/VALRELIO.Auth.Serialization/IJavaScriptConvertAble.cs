/*
 * Contract for types that supply their own JavaScriptSerializer converters.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace VALRELIO.Auth.Serialization
{
    public interface IJavaScriptConvertAble
    {
        List<JavaScriptConverter> GetJavaScriptConverter();
    }
}
