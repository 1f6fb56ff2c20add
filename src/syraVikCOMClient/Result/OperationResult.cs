using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	/// <summary>
	/// Success flag and error text; exposed through IOperationResult only, with no class interface.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class OperationResult : IOperationResult{
		/// <summary>
		/// True in case success, False otherwise
		/// </summary>
		public bool Success {
			get;
			set;
		}
		/// <summary>
		/// Message in case of Error
		/// </summary>
		public string Message { get; set; }
	}
}
