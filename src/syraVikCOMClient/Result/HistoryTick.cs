using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	/// <summary>
	/// One tick from history, with best bid and ask.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HistoryTick : ResultBase {
		// Date Time, tl
		public int LastTradeTime { get; set; }
		// Last Traded Price, tl
		public double LastTradePrice { get; set; }
		// Quotation Lot, tl
		public int QuotationLot { get; set; }
		// Traded quantity aggregaged, tl
		public int TradedQty { get; set; }
		// Open Interest, tl
		public int OpenInterest { get; set; }
		// Best Buy Price, tl
		public double BuyPrice { get; set; }
		// Buy Quantity aggregated at that price, tl
		public int BuyQty { get; set; }
		// Best Sell Price, tl
		public double SellPrice { get; set; }
		// Sell Quantity aggregated at that price, tl
		public int SellQty { get; set; }
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"LastTradeTime", "LastTradePrice","QuotationLot","TradedQty","OpenInterest","BuyPrice","BuyQty","SellPrice","SellQty"}));
			// Column order must match the header above; the int time is formatted as a date.
			lines.Add (String.Join (",", new object[]{Helpers.UNIX.FromUnixTime (LastTradeTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture), LastTradePrice.ToString(_culture), QuotationLot, TradedQty,OpenInterest,BuyPrice.ToString(_culture),BuyQty,SellPrice.ToString(_culture),SellQty}));
			return lines.ToArray ();
		}
	}
}
