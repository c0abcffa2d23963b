/*
 * Internal contract for a named method with a parameter string and arguments.
 */
namespace VALRELIO.Auth.Core.MetaConfig
{
    internal interface IMethodInfo
    {
        string MethodName { get; set; }

        string MethodParams { get; set; }

        object[] Arguments { get; }
    }
}
