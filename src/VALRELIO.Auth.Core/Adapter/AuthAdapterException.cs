/*
 * Defines the exception for adapter errors. Its error codes are string constants, each made of a
 * six-digit number, a dollar sign and a name. It supplies the prefix "AuthAdpter" and the assembly
 * name "VALRELIO.Auth.Core" to the VALRELIOException base.
 */
using VALRELIO.Runtime.Common;
namespace VALRELIO.Auth.Core.Adapter
{
    public class AuthAdapterException : VALRELIOException
    {
        #region @开发人员请添加异常代码 @250803141652
        public const string ADAPTER_TYPENAME_NULL = "000001$ADAPTER_TYPENAME_NULL";

        public const string ADAPTER_NotImplemented = "000002$ADAPTER_NotImplemented";

        public const string ADAPTER_CFG_PATH_NOT_FOUND = "000003$ADAPTER_CFG_PATH_NOT_FOUND";

        public const string ADAPTER_ENTITY_MAP_ERROR = "000004$ADAPTER_ENTITY_MAP_ERROR";

        public const string ADAPTER_CFG_READ_ERROR = "000005$ADAPTER_CFG_READ_ERROR";

        public const string ADAPTER_QUERY_DATA_ERROR = "000006$ADAPTER_ADAPTER_QUERY_DATA_ERROR";

        public const string ADAPTER_PARAMETER_NULL = "000007$ADAPTER_PARAMETER_NULL";

        public const string ADAPTER_CAN_NOT_GET_ADAPTER = "000008$ADAPTER_CAN_NOT_GET_ADAPTER";

        public const string ADAPTER_CAN_NOT_FIND_METAOBJECT = "000009$ADAPTER_CAN_NOT_FIND_METAOBJECT";
        #endregion
        const string errorCodePrefix = "AuthAdpter";
        protected override string ErrorCodePrefix { get { return errorCodePrefix; } }

        private string assemblyName = "VALRELIO.Auth.Core";
        /// <summary>
        /// The default assembly name can be overwritten on each instance.
        /// </summary>
        public override string AssemblyName { get { return assemblyName; } set{ assemblyName=value;} }
        /// <summary>
        /// Passes null as the parameter array, so codes thrown this way carry no format arguments.
        /// </summary>
        public AuthAdapterException(string errorcode)
            : base(errorcode, null)
        {
        }
        /// <summary>
        /// Forwards the code together with its arguments to the base constructor.
        /// </summary>
        public AuthAdapterException(string errorcode, params object[] paramters)
            : base(errorcode, paramters)
        {
        }
    }

}
