/*
 * Holds one set of option sensitivity figures for a token and renders it as a 19-column CSV header
 * plus one row. Timestamp is an int second count that is printed as a date through
 * UNIX.FromUnixTime. Exchange and Token are written unchanged, and every double is formatted.
 */
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Greeks : ResultBase{
		public string Exchange { get; set; }
		public string Token { get; set; }
		/// <summary>
		/// A Timestamp of 3600 prints as 1/1/1970 6:30:00 AM after FromUnixTime adds its fixed
		/// 5.5-hour shift; 0 or less prints as the bare epoch.
		/// </summary>
		public int Timestamp { get; set; }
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
		/// Header and row are parallel arrays, so adding a property means inserting its name and
		/// its formatted value at the same position in both.
		/// </summary>
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"Exchange",
				"Token",
				"Timestamp",
				"IV",
				"Delta",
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
			// Values use the "0.##" pattern with at most two decimals, so 0.004 prints as 0. The
			// separator is _culture's, so a decimal comma cannot split a value.
			lines.Add (String.Join (",", new string[]{Exchange,
				Token,
				Helpers.UNIX.FromUnixTime (Timestamp).ToString ("M/d/yyyy h:mm:ss tt", this._culture),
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
			// Exactly two lines come back, which is the shape SaveToCsv relies on when it drops
			// the first line as the header on append.
			return lines.ToArray ();
		}
	}
}
