using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	/// <summary>
	/// Exchange message result exported as a header row and one value row.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ExchangeMessage : ResultBase {
		public int ServerTime;
		public string Identifier;
		public string Message;
		public string Exchange;
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"ServerTime", "Identifier", "Message", "Exchange"}));
			// An int's ToString with this date-like pattern is a custom numeric format, so letters
			// print literally and digits fill the placeholders; no date conversion happens here.
			lines.Add (String.Join (",", new string[]{ServerTime.ToString ("M/d/yyyy h:mm:ss tt", this._culture), Identifier, Message, Exchange}));
			return lines.ToArray ();
		}
	}
}
