/*
 * Names one configured method and the arguments it is called with.
 */
namespace VALRELIO.Auth.Core.MetaConfig
{
    /// <summary>
    /// 方法配置：方法名及初始化参数
    /// </summary>
    internal class MethodConfigInfo : IMethodInfo
    {
        public string MethodName { get; set; }

        public string MethodParams { get; set; }

        public object[] Arguments
        {
            // Null or empty params give no arguments; "a,b" splits into two untrimmed strings.
            get { return string.IsNullOrEmpty(this.MethodParams) ? new object[0] : this.MethodParams.Split(','); }
        }
    }
}
