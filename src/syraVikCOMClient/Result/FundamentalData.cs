/*
 * Holds one fundamental value pair; with no GetCsvLines override it inherits the empty result, so
 * GetCsv returns an empty string.
 */
using System;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class FundamentalData : ResultBase {
		public string FrequrencyCode;
		public string IndicatorCode;
		public DateTime Period;
		public double Standalone;
		public double Consolidated;
	}
}
