/*
 * Extends DirectResponse with StackMsg, which WebHttpHandle fills with the error context and the
 * full exception text.
 */
using VALRELIO.Runtime.WebUI.Direct;

namespace VALRELIO.Auth.Common
{
    public class AuthDirectResponse:DirectResponse
    {
        /// <summary>
        /// 发生异常的函数调用栈
        /// </summary>
        public string StackMsg { get; set; }
    }
}
