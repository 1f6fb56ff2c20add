/*
 * Describes one fundamental indicator and its annual and quarterly availability; it inherits the
 * empty CSV output.
 */
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class FundamentalIndicator : ResultBase {
		public string IndicatorCode;
		public string IndicatorName;
		public string Statement;
		public bool FrequencyAnnual;
		public bool FrequencyQuarterly;
	}
}
