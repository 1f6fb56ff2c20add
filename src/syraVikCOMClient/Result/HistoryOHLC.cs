using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	/// <summary>
	/// One OHLC candle from history.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HistoryOHLC : ResultBase {
		// Date time, tl
		public int LastTradeTime { get; set; }
	  // Quotation lot, tl
		public int QuotationLot { get; set; }
		// Total Quantity trade aggregated at that price, tl
		public int TradedQty { get; set; }
		// Open Interest, tl
		public int OpenInterest { get; set; }
		public double Open { get; set; }
		public double High { get; set; }
		public double Low { get; set; }
		public double Close { get; set; }

		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"LastTradeTime", "QuotationLot","TradedQty","OpenInterest","Open","High","Low","Close"}));
			// LastTradeTime is an int, so it is turned back into a date before it is formatted.
			lines.Add (String.Join (",", new object[]{Helpers.UNIX.FromUnixTime (LastTradeTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture), QuotationLot, TradedQty,OpenInterest,Open.ToString(_culture),High.ToString(_culture),Low.ToString(_culture),Close.ToString(_culture)}));
			return lines.ToArray ();
		}
	}
}
