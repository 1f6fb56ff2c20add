/*
 * Base for the CSV-exporting result types. Subclasses override GetCsvLines to return a header line
 * followed by data lines. GetCsv joins those lines into one string, and SaveToCsv writes or
 * appends them to a file, dropping the header when appending to a file that already has content.
 * The protected overload merges several child results into one table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;

namespace syraVikCOMClient.Result {
	public abstract class ResultBase {
		/// <summary>
		/// Shared by every subclass so numbers and dates print the same way on any machine: a dot
		/// decimal separator and AM/PM designators.
		/// </summary>
		protected CultureInfo _culture= CultureInfo.InvariantCulture;
		/// <summary>
		/// Up to two decimals with trailing zeros dropped: 3.0 prints as 3, 12.5 as 12.5 and 1.234
		/// as 1.23.
		/// </summary>
		protected const string _numFormat = "0.##";
		/// <summary>
		/// The default yields no lines, so types without an override export nothing.
		/// </summary>
		public virtual string[] GetCsvLines()
	  {
	    return new string[0];
	  }

		/// <summary>
		/// Keeps the header from the first child that yields any lines and drops the first line of
		/// every later child, so two children of [header, row] give [header, row1, row2]; a null
		/// sequence gives an empty array.
		/// </summary>
		protected string[] GetCsvLines(IEnumerable<ResultBase> childs) {
			var lines = new List<string> ();
			if (childs != null) {
				foreach (var item in childs) {
					var child_lines = item.GetCsvLines ().AsEnumerable();
					// The test looks at the lines collected so far, not at the child's position,
					// so if the first child yields nothing, the second child's header is kept.
					if (lines.Count > 0) {
						child_lines = child_lines.Skip (1);
					}
					lines.AddRange (child_lines);
				}
			}
			return lines.ToArray ();
		}

		public void SaveToCsv(string path, bool append) {
			var lines = this.GetCsvLines ();
			if (append) {
				// An existing file with at least one line is taken to hold the header already; a
				// missing or empty file gets the header, and AppendAllLines creates the file if it
				// is absent.
				if ((System.IO.File.Exists (path)) && (System.IO.File.ReadLines (path).Count () > 0)) {
					lines = lines.Skip (1).ToArray (); // Other than first time, remove header line
				}
				System.IO.File.AppendAllLines (path, lines);
			} else {
				// Non-append mode replaces any existing content, header included.
				System.IO.File.WriteAllLines(path, lines);
			}
		}
		/// <summary>
		/// AppendLine ends every line with Environment.NewLine, the last one included; no lines
		/// give an empty string.
		/// </summary>
		public string GetCsv(){
			string[] lines = this.GetCsvLines ();
			StringBuilder sb = new StringBuilder();
			foreach(string line in lines) {
				sb.AppendLine (line);
			}
			return sb.ToString ();
		}
	}
}
