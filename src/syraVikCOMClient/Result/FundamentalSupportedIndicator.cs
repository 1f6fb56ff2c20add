/*
 * Describes one supported fundamental indicator and its frequencies; it inherits the empty CSV
 * output.
 */
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class FundamentalSupportedIndicator : ResultBase {
		public string IndicatorCode;
		public string IndicatorDescription;
		public bool FrequencyAnnual;
		public bool FrequencyQuarterly;
	}
}
