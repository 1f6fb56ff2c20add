/*
 * Reports whether one named function is enabled, as a header line and one row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class FunctionPermissions : ResultBase {
		public string FunctionName;
		public bool IsEnabled;
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"FunctionName", "IsEnabled"}));
			// The bool goes through object formatting, so it prints as True or False with a
			// capital letter.
			lines.Add (String.Join (",", new object[]{FunctionName, IsEnabled}));
			return lines.ToArray ();
		}
	}
}
