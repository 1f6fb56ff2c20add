/*
 * Holds one exchange message and renders it as a two-line CSV: a header naming the four fields,
 * then one row. The int ServerTime is printed as a date through UNIX.FromUnixTime, and the strings
 * are written as they stand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ExchangeMessage : ResultBase {
		public int ServerTime;
		public string Identifier;
		public string Message;
		public string Exchange;
		/// <summary>
		/// Returns exactly two lines; a ServerTime of 3600 prints as 1/1/1970 6:30:00 AM, because
		/// the invariant culture supplies the AM/PM designator.
		/// </summary>
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"ServerTime", "Identifier", "Message", "Exchange"}));
			// The int time is turned back into a date before it is formatted.
			lines.Add (String.Join (",", new string[]{Helpers.UNIX.FromUnixTime (ServerTime).ToString ("M/d/yyyy h:mm:ss tt", this._culture), Identifier, Message, Exchange}));
			return lines.ToArray ();
		}
	}
}
