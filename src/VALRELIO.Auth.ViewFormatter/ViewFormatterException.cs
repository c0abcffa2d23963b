/*
 * Exception raised by the view formatters. It gives its base class the error code prefix AuthVF
 * and this assembly's name. Its codes pair a number with a name joined by '$'.
 */
using VALRELIO.Runtime.Common;

namespace VALRELIO.Auth.ViewFormatter
{
    /// <summary>
    /// 异常处理类
    /// </summary>
    public class ViewFormatterException : VALRELIOException
    {
        protected override string ErrorCodePrefix
        {
            get
            {
                return errorCodePrefix;
            }
        }

        public override string AssemblyName
        {
            get
            {
                return this.assemblyName;
            }

            set
            {
                this.assemblyName = value;
            }
        }

        /// <summary>
        /// VALRELIOViewFormatter throws this code with one parameter naming the missing method or
        /// delegate.
        /// </summary>
        internal const string NotImplemented_ERROR = "000001$NotImplemented_ERROR";
        internal const string PARAMS_NULL = "000002$PARAMS_NULL";
        /// <summary>
        /// Starts as this assembly's name and can be replaced through AssemblyName.
        /// </summary>
        private string assemblyName = "VALRELIO.Auth.ViewFormatter";
        private const string errorCodePrefix = "AuthVF";

        public ViewFormatterException(string errorcode)
            : base(errorcode, null)
        { }

        public ViewFormatterException(string errorcode, object[] paramters)
            : base(errorcode, paramters)
        { }
    }
}
