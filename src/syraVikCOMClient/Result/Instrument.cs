/*
 * Describes one tradable instrument and renders it as an 11-column header plus one row. Expiry and
 * the other descriptive fields are strings written unchanged; only StrikePrice is formatted, and
 * the invariant culture makes its decimal point a dot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Instrument : ResultBase {
		public string Identifier { get; set; }
		public string Name { get; set; }
		public string Expiry { get; set; }
		public double StrikePrice { get; set; }
		public string Product { get; set; }
		public string PriceQuotationUnit { get; set; }
		public string OptionType { get; set; }
		public string ProductMonth { get; set; }
		public string UnderlyingAsset { get; set; }
		public string UnderlyingAssetExpiry { get; set; }
		public string IndexName { get; set; }

		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"Identifier", "Name","Expiry","StrikePrice","Product","PriceQuotationUnit","OptionType", "ProductMonth", "UnderlyingAsset","UnderlyingAssetExpiry","IndexName"}));
			// A StrikePrice of 1250.5 is written as 1250.5 under any machine locale; without the
			// culture argument, a decimal-comma locale would split it across two columns.
			lines.Add (String.Join (",", new object[]{Identifier, Name,Expiry,StrikePrice.ToString(_culture),Product,PriceQuotationUnit,OptionType, ProductMonth, UnderlyingAsset,UnderlyingAssetExpiry,IndexName}));
			return lines.ToArray ();
		}
	}
}
