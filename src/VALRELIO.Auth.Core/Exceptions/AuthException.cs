/*
 * Defines the auth module's exception type, which passes an error code and either format
 * parameters or an inner exception to its base class, and reports its own prefix and assembly
 * name.
 */
using VALRELIO.Runtime.Common;
using System;

namespace VALRELIO.Auth.Core
{
	public class AuthException:VALRELIOException
	{
		private string assemblyName = "VALRELIO.Auth.Core";

		public AuthException(string errorcode) : base(errorcode, null){}

		public AuthException(string errorcode, object[] paramters) : base(errorcode, paramters){}

		/// <summary>
		/// The base constructor takes the inner exception first, and the parameter array is null
		/// here.
		/// </summary>
		public AuthException(string errorcode, Exception innerException) : base(innerException, errorcode, null){}

		/// <summary>
		/// Each code is a numeric part and a name, joined by '$'.
		/// </summary>
		public const string QUERY_DATA_ERROR = "000001$QUERY_DATA_ERROR";

		public const string JsonDESerialize_ERROR = "000002$JsonDESerialize_ERROR";

		public const string CAN_NOT_FIND_DIRECTORY = "000003$CAN_NOT_FIND_DIRECTORY";

		public const string DELETE_FUNCTION_DATA_ERROR = "000004$DELETE_FUNCTION_DATA_ERROR";

		private const string errorCodePrefix = "Auth";

		protected override string ErrorCodePrefix => errorCodePrefix;

		/// <summary>
		/// Has a setter, so an instance can report an assembly name other than the default.
		/// </summary>
		public override string AssemblyName
		{
			get
			{
				return assemblyName;
			}
			set
			{
				assemblyName = value;
			}
		}
	}
}
