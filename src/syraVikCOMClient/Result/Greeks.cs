using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace syraVikCOMClient.Result {
	/// <summary>
	/// Option greeks for one token.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Greeks : ResultBase{
		public string Exchange { get; set; }
		public string Token { get; set; }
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
			// current culture's separator applies because no culture is passed.
			lines.Add (String.Join (",", new string[]{Exchange,
				Token,
				Helpers.UNIX.FromUnixTime (Timestamp).ToString ("M/d/yyyy h:mm:ss tt", this._culture),
				IV.ToString(_numFormat),
				Delta.ToString(_numFormat),
				Theta.ToString(_numFormat),
				Vega.ToString(_numFormat),
				Gamma.ToString(_numFormat),
				IVVwap.ToString(_numFormat),
				Vanna.ToString(_numFormat),
				Charm.ToString(_numFormat),
				Speed.ToString(_numFormat),
				Zomma.ToString(_numFormat),
				Color.ToString(_numFormat),
				Volga.ToString(_numFormat),
				Veta.ToString(_numFormat),
				ThetaGammaRatio.ToString(_numFormat),
				ThetaVegaRatio.ToString(_numFormat),
				DTR.ToString(_numFormat)}));
			return lines.ToArray ();
		}
	}
}
