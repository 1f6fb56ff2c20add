using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	/// <summary>
	/// Parameters for a history query. It is not a ResultBase, so it has no CSV export.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HistoryRequest {
		// Exchange segment
		public string Exchange { get; set; }
		// Unique Identifier for that instrument
		public string InstrumentIdentifier { get; set; }
		// From Time
		public int From { get; set; }
		// To Time
		public int To { get; set; }
		// Maximum Records to be fetched
		public int Max { get; set; }
		// Periodicity
		public int Periodicity { get; set; }
		// Period
		public int Period { get; set; }
	}
}
