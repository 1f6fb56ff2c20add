/*
 * Carries one market status message and renders it as a four-column header plus one row. The int
 * ServerTime is printed as a date, and SessionID as a plain integer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class MarketMessage : ResultBase {
		public int ServerTime { get; set; }
		public int SessionID{ get;  set; }
		public string MarketType{ get;  set; }
		public string Exchange{ get;  set; }

		/// <summary>
		/// Returns exactly two lines; a ServerTime of 0 or less prints as the epoch, 1/1/1970
		/// 12:00:00 AM.
		/// </summary>
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"ServerTime", "SessionID","MarketType","Exchange"}));
			// The int ServerTime is turned back into a date before it is formatted.
			lines.Add (String.Join (",", new object[]{Helpers.UNIX.FromUnixTime (ServerTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture), SessionID,MarketType,Exchange}));
			return lines.ToArray ();
		}
	}
}
