/*
 * Exception for configuration lookups. It carries one of the error codes defined here and supplies
 * its own prefix and assembly name to the VALRELIOException base.
 */
namespace VALRELIO.Auth.Core.MetaConfig
{
    #region Using Directives


    using VALRELIO.Runtime.Common;

    #endregion

    /// <summary>
    /// MetaConfig 异常类
    /// <remarks>
    /// 异常处理过程中使用专用的异常类是一个比较重要的设计规范。
    /// 这个类实现了<see cref="VALRELIOException"/>基类的约定，即定义统一的错误代码前缀。
    /// </remarks>
    /// </summary>
    public class MetaConfigException : VALRELIOException
    {
        #region Fields

        /// <summary>
        /// Exposed through the ErrorCodePrefix override.
        /// </summary>
        private const string errorCodePrefix = "AuthMetaConfig";

        #region 错误码定义

        /// <summary>
        /// Codes take the form "number$NAME". The not-found code is thrown when the metadata engine
        /// cannot find a requested type.
        /// </summary>
        public const string METACONFIG_CAN_NOT_FIND_METAOBJECT = "000001$METACONFIG_CAN_NOT_FIND_METAOBJECT";
        public const string METACONFIG_INIT_METHOD_ARGUMENTS_ERROR = "000002$METACONFIG_INIT_METHOD_ARGUMENTS_ERROR";
        #endregion

        #endregion

        #region Construct

        /// <summary>
        /// 使用elk管理工具配置的标准错误码做参数实例化MetaConfigException异常类的新实例
        /// </summary>
        /// <param name="errorcode">elk管理工具配置的标准错误码</param>
        public MetaConfigException(string errorcode) : base(errorcode, null) {}

        /// <summary>
        /// 根据指定的错误码和参数实例化<see cref="MetaConfigException"/>类的实例。 [构造函数]
        /// </summary>
        /// <param name="errorcode">错误码</param>
        /// <param name="paramters">参数</param>
        public MetaConfigException(string errorcode, object[] paramters) : base(errorcode, paramters) {}

        #endregion

        #region Properties

        protected override string ErrorCodePrefix
        {
            get { return errorCodePrefix; }
        }

        /// <summary>
        /// Defaults to this library's assembly name and can be changed through the public setter.
        /// </summary>
        private string assemblyName = "VALRELIO.Auth.Core";

        public override string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; }
        }

        #endregion
    }
}
