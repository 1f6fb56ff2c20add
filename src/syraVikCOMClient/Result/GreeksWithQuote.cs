/*
 * Combines a market quote with option sensitivity figures and renders them as a 38-column CSV
 * header plus one row. Unlike most Result classes it carries no ClassInterface attribute. The 22
 * quote columns come first, in an order that differs from the property declarations, followed by
 * the 16 sensitivity columns. Doubles use the shared "0.##" pattern, ints are written raw and
 * PreOpen is lowercased.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace syraVikCOMClient.Result {
	public class GreeksWithQuote : ResultBase{
		public string Exchange { get; set; }
		public string InstrumentIdentifier { get; set; }
		/// <summary>
		/// An int second count, printed through UNIX.FromUnixTime, so 3600 becomes 1/1/1970 6:30:00
		/// AM.
		/// </summary>
		public int LastTradeTime { get; set; }
		public double BuyPrice { get; set; }
		public double LastTradePrice { get; set; }
		public double SellPrice { get; set; }
		public double AverageTradedPrice { get; set; }
		public int BuyQty { get; set; }
		public double Close { get; set; }
		public double High { get; set; }
		public double Low { get; set; }
		public int LastTradeQty { get; set; }
		public double Open { get; set; }
		public int OpenInterest { get; set; }
		/// <summary>
		/// QuotationLot is a double here and passes through "0.##", so 2.5 prints as 2.5 and 0.1234
		/// as 0.12.
		/// </summary>
		public double QuotationLot { get; set; }
		public int SellQty { get; set; }
		public int TotalQtyTraded { get; set; }
		public double Value { get; set; }
		public bool PreOpen { get; set; }
		public double PriceChange { get; set; }
		public double PriceChangePercentage { get; set; }
		public int OpenInterestChange { get; set; }

		/// <summary>
		/// The block from IV to DTR mirrors Greeks in names and order, both in the properties and
		/// in the CSV tail.
		/// </summary>
		public double IV { get; set; }
		public double Delta { get; set; }
		public double Theta { get; set; }
		public double Vega { get; set; }
		public double Gamma { get; set; }
		public double IVVwap { get; set; }
		public double Vanna { get; set; }
		public double Charm { get; set; }
		public double Speed { get; set; }
		public double Zomma { get; set; }
		public double Color { get; set; }
		public double Volga { get; set; }
		public double Veta { get; set; }
		public double ThetaGammaRatio { get; set; }
		public double ThetaVegaRatio { get; set; }
		public double DTR { get; set; }
		/// <summary>
		/// In this header, High is followed by LastTradePrice and LastTradeQty before Low, while in
		/// Quote Low directly follows High, so CSV files from the two classes do not line up column
		/// for column.
		/// </summary>
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"Exchange", "InstrumentIdentifier","LastTradeTime","AverageTradedPrice","BuyPrice","BuyQty","Close","High","LastTradePrice","LastTradeQty","Low","Open","OpenInterest","PreOpen","QuotationLot","SellPrice","SellQty","TotalQtyTraded",
				"Value","PriceChange","PriceChangePercentage","OpenInterestChange","IV","Delta",
				"Theta",
				"Vega",
				"Gamma",
				"IVVwap",
				"Vanna",
				"Charm",
				"Speed",
				"Zomma",
				"Color",
				"Volga",
				"Veta",
				"ThetaGammaRatio",
				"ThetaVegaRatio",
				"DTR"}));
			// PreOpen is lowercased to true or false here. The ints BuyQty, LastTradeQty,
			// OpenInterest, SellQty, TotalQtyTraded and OpenInterestChange go through default
			// object formatting, and every double uses "0.##" with the invariant culture.
			lines.Add (String.Join (",", new object[]{Exchange,InstrumentIdentifier,Helpers.UNIX.FromUnixTime (LastTradeTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture),
				AverageTradedPrice.ToString(_numFormat, _culture),
				BuyPrice.ToString(_numFormat, _culture),
				BuyQty,
				Close.ToString(_numFormat, _culture),
				High.ToString(_numFormat, _culture),
				LastTradePrice.ToString(_numFormat, _culture),
				LastTradeQty,
				Low.ToString(_numFormat, _culture),
				Open.ToString(_numFormat, _culture),
				OpenInterest,
				PreOpen.ToString().ToLower(),
				QuotationLot.ToString(_numFormat, _culture),
				SellPrice.ToString(_numFormat, _culture),
				SellQty,
				TotalQtyTraded,
				Value.ToString(_numFormat, _culture),
				PriceChange.ToString(_numFormat, _culture),
				PriceChangePercentage.ToString(_numFormat, _culture),
				OpenInterestChange,
				IV.ToString(_numFormat, _culture),
				Delta.ToString(_numFormat, _culture),
				Theta.ToString(_numFormat, _culture),
				Vega.ToString(_numFormat, _culture),
				Gamma.ToString(_numFormat, _culture),
				IVVwap.ToString(_numFormat, _culture),
				Vanna.ToString(_numFormat, _culture),
				Charm.ToString(_numFormat, _culture),
				Speed.ToString(_numFormat, _culture),
				Zomma.ToString(_numFormat, _culture),
				Color.ToString(_numFormat, _culture),
				Volga.ToString(_numFormat, _culture),
				Veta.ToString(_numFormat, _culture),
				ThetaGammaRatio.ToString(_numFormat, _culture),
				ThetaVegaRatio.ToString(_numFormat, _culture),
				DTR.ToString(_numFormat, _culture)}));
			// Returns header first and values second, two lines only, matching what SaveToCsv
			// expects when it strips the header on append.
			return lines.ToArray ();
		}
	}
}
