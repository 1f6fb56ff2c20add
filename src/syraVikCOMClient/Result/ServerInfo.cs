/*
 * Carries a single server ID; with no GetCsvLines override, its CSV output is empty.
 */
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ServerInfo : ResultBase {
		public string ServerID;
	}
}
