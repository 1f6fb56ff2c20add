/*
 * Holds one candle for an instrument, with its Periodicity and Period codes, and renders it as an
 * 11-column header plus one row. In the header, TradedQty and OpenInterest come before the prices,
 * and Period comes last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Snapshot : ResultBase {
		public string Exchange { get; set; }
		public string InstrumentIdentifier { get; set; }
		/// <summary>
		/// Periodicity and Period are written as raw integers, with no lookup into HISTORY_TYPE or
		/// SNAPSHOT_TYPE.
		/// </summary>
		public int Periodicity { get; set; }
		public int LastTradeTime { get; set; }
		public double Open { get; set; }
		public double High { get; set; }
		public double Low { get; set; }
		public double Close { get; set; }
		public int OpenInterest { get; set; }
		public int TradedQty { get; set; }
		public int Period { get; set; }
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"Exchange", "InstrumentIdentifier",
				"Periodicity","LastTradeTime","TradedQty",
				"OpenInterest","Open","High","Low",
				"Close","Period"}));
			// Prices use the invariant culture without "0.##", so they keep full precision;
			// LastTradeTime goes through UNIX.FromUnixTime.
			lines.Add (String.Join (",", new object[]{Exchange, InstrumentIdentifier,
				Periodicity,Helpers.UNIX.FromUnixTime (LastTradeTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture), TradedQty,
				OpenInterest, Open.ToString(_culture),High.ToString(_culture),Low.ToString(_culture),
				Close.ToString(_culture), Period}));
			return lines.ToArray ();
		}
	}
}
