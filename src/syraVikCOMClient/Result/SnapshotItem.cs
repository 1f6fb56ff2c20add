/*
 * Holds one instrument's candle inside an ExchangeSnapshot and renders it as a 10-column header
 * plus one row. ExchangeSnapshot keeps this header from its first item only and the row from every
 * item, so all items share one table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SnapshotItem : ResultBase {
		public string Exchange { get; set; }
		public string InstrumentIdentifier { get; set; }
		public int LastTradeTime { get; set; }
		public double Open { get; set; }
		public double High { get; set; }
		public double Low { get; set; }
		public double Close { get; set; }
		public int OpenInterest { get; set; }
		public int TradedQty { get; set; }
		public string BackadjustedInstrumentIdentifier { get; set; }
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			// InstrumentIdentifier comes before Exchange here, the reverse of Snapshot's order, so
			// the two tables do not line up column for column.
			lines.Add (String.Join (",", new string[]{"InstrumentIdentifier", "Exchange",
				"LastTradeTime","TradedQty",
				"OpenInterest","Open","High","Low",
				"Close","BackadjustedInstrumentIdentifier"}));
			// Row order must match the header. Prices keep full precision under the invariant
			// culture, and BackadjustedInstrumentIdentifier is written as it stands.
			lines.Add (String.Join (",", new object[]{InstrumentIdentifier, Exchange,
				Helpers.UNIX.FromUnixTime (LastTradeTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture), TradedQty,
				OpenInterest, Open.ToString(_culture),High.ToString(_culture),Low.ToString(_culture),
				Close.ToString(_culture), BackadjustedInstrumentIdentifier}));
			return lines.ToArray ();
		}
	}
}
