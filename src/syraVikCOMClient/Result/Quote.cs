/*
 * Holds one market quote and renders it as a 24-column header plus one row. The two int time
 * fields, LastTradeTime and ServerTime, are printed as dates through UNIX.FromUnixTime. Doubles
 * use only the invariant culture, with no "0.##" rounding, so they keep full precision, and
 * PreOpen prints as True or False.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Quote : ResultBase {
		public string Exchange {
			get;
			set;
		}

		public string InstrumentIdentifier {
			get;
			set;
		}

		/// <summary>
		/// LastTradeTime and ServerTime are int second counts; 3600 in either prints as 1/1/1970
		/// 6:30:00 AM.
		/// </summary>
		public int LastTradeTime {
			get;
			set;
		}

		public int ServerTime {
			get;
			set;
		}

		public double AverageTradedPrice {
			get;
			set;
		}

		public double BuyPrice {
			get;
			set;
		}

		public int BuyQty {
			get;
			set;
		}

		public double Close {
			get;
			set;
		}

		public double High {
			get;
			set;
		}

		public double Low {
			get;
			set;
		}

		public double LastTradePrice {
			get;
			set;
		}

		public int LastTradeQty {
			get;
			set;
		}

		public double Open {
			get;
			set;
		}

		public int OpenInterest {
			get;
			set;
		}

		/// <summary>
		/// A double here, so a lot of 50 prints as 50 with no decimal part.
		/// </summary>
		public double QuotationLot {
			get;
			set;
		}

		public double SellPrice {
			get;
			set;
		}

		public int SellQty {
			get;
			set;
		}

		public int TotalQtyTraded {
			get;
			set;
		}

		public double Value {
			get;
			set;
		}

		/// <summary>
		/// PreOpen goes into the row unformatted and gives True or False, where GreeksWithQuote
		/// writes true or false.
		/// </summary>
		public bool PreOpen {
			get;
			set;
		}

		/// <summary>
		/// Written as it stands, between PreOpen and PriceChange in the CSV.
		/// </summary>
		public string BackadjustedInstrumentIdentifier { get; set; }

		public double PriceChange { get; set; }
		public double PriceChangePercentage { get; set; }
		public int OpenInterestChange { get; set; }

		/// <summary>
		/// Doubles get ToString(_culture) without _numFormat, so a price of 101.456 is written as
		/// 101.456 here but as 101.46 in GreeksWithQuote.
		/// </summary>
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"Exchange", "InstrumentIdentifier","LastTradeTime","ServerTime","AverageTradedPrice","BuyPrice","BuyQty","Close","High","Low","LastTradePrice","LastTradeQty","Open","OpenInterest","QuotationLot","SellPrice","SellQty","TotalQtyTraded","Value","PreOpen","BackadjustedInstrumentIdentifier","PriceChange","PriceChangePercentage","OpenInterestChange"}));
			// Keep in step with the header; both int time fields are formatted as dates.
			lines.Add (String.Join (",", new object[]{Exchange,InstrumentIdentifier,Helpers.UNIX.FromUnixTime (LastTradeTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture),Helpers.UNIX.FromUnixTime (ServerTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture),AverageTradedPrice.ToString(_culture),BuyPrice.ToString(_culture),BuyQty,Close.ToString(_culture),High.ToString(_culture),Low.ToString(_culture),LastTradePrice.ToString(_culture),LastTradeQty,Open.ToString(_culture),OpenInterest,QuotationLot.ToString(_culture),SellPrice.ToString(_culture),SellQty,TotalQtyTraded,Value.ToString(_culture),PreOpen,BackadjustedInstrumentIdentifier, PriceChange.ToString(_culture), PriceChangePercentage.ToString(_culture), OpenInterestChange}));
			return lines.ToArray ();
		}
	}
}
