/*
 * Holds one exchange's permission figures and renders them as a header line plus one row. The two
 * ints are written as plain integers, and the session's instrument list is packed into a single
 * column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ExchangePermissions : ResultBase {
		public int AllowedInstruments;
		public int DataDelay;
		public string ExchangeName;
		public string[] UsedInstrumentsInThisSession;
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"AllowedInstruments", "DataDelay", "ExchangeName", "UsedInstrumentsInThisSession"}));
			// The instruments are joined with semicolons so they stay in one comma-separated
			// column: {"A","B"} becomes A;B, and a null array becomes an empty field instead of
			// throwing.
			lines.Add (String.Join (",", new object[]{AllowedInstruments, DataDelay, ExchangeName, String.Join(";", UsedInstrumentsInThisSession ?? new string[]{})}));
			return lines.ToArray ();
		}
	}
}
