/*
 * Defines the exception the auth runtime services throw, with error codes for a service that is
 * not a tree service, for a service that cannot be resolved, and for data that cannot be read.
 */
using VALRELIO.Runtime.Common;


namespace VALRELIO.Auth.Core.RuntimeService
{
	public class RuntimeServiceException : VALRELIOException
	{
		private const string errorCodePrefix = "AuthRuntimeService";
        private string assemblyName = "VALRELIO.Auth.Core";
		protected override string ErrorCodePrefix { get { return errorCodePrefix; } }

		public override string AssemblyName { get { return assemblyName; } set { assemblyName = value; } }
		#region "Error Code"

		/// <summary>
		/// Runtime Service is not Tree Service.
		/// </summary>
		public const string RUNTIMESERVICE_IS_NOT_TREESERVICE = "000001$RUNTIMESERVICE_IS_NOT_TREESERVICE";
		/// <summary>
		/// Can not get service.
		/// </summary>
		public const string RUNTIMESERVICE_CAN_NOT_GET_SERVICE = "000002$RUNTIMESERVICE_CAN_NOT_GET_SERVICE";
		/// <summary>
		/// Can not get relative Data
		/// </summary>
		public const string RUNTIMESERVICE_CAN_NOT_GET_DATA = "000003$RUNTIMESERVICE_CAN_NOT_GET_DATA";
		#endregion

		/// <summary>
		/// Passes null parameters, so the code is used without format arguments.
		/// </summary>
		public RuntimeServiceException(string errorcode) : base(errorcode,  null) { }

		public RuntimeServiceException(string errorcode, object[] paramters) : base(errorcode, paramters) { }
	}
}
