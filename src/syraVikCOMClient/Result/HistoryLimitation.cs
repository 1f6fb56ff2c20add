/*
 * Holds the history-download allowances: which bar sizes are enabled, plus the MaxEOD, MaxIntraday
 * and MaxTicks caps. It renders them as a 25-column header plus one row, with every flag printed
 * as True or False and the caps as plain integers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HistoryLimitation : ResultBase {
		public bool TickEnabled { get; set; }
		public bool DayEnabled { get; set; }
		public bool WeekEnabled { get; set; }
		public bool MonthEnabled { get; set; }
		public int MaxEOD { get; set; }
		public int MaxIntraday { get; set; }
		/// <summary>
		/// MaxTicks is declared with the other caps but goes last in the CSV, after the minute
		/// flags.
		/// </summary>
		public int MaxTicks { get; set; }

		/// <summary>
		/// One flag per allowed bar size: hours 1, 2, 3, 4, 6, 8 and 12, then minutes 1, 2, 3, 4,
		/// 5, 6, 10, 12, 15, 20 and 30; no other sizes have a flag.
		/// </summary>
		public bool Hour_1Enabled { get; set; }
		public bool Hour_2Enabled { get; set; }
		public bool Hour_3Enabled { get; set; }
		public bool Hour_4Enabled { get; set; }
		public bool Hour_6Enabled { get; set; }
		public bool Hour_8Enabled { get; set; }
		public bool Hour_12Enabled { get; set; }
		public bool Minute_1Enabled { get; set; }
		public bool Minute_2Enabled { get; set; }
		public bool Minute_3Enabled { get; set; }
		public bool Minute_4Enabled { get; set; }
		public bool Minute_5Enabled { get; set; }
		public bool Minute_6Enabled { get; set; }
		public bool Minute_10Enabled { get; set; }
		public bool Minute_12Enabled { get; set; }
		public bool Minute_15Enabled { get; set; }
		public bool Minute_20Enabled { get; set; }
		public bool Minute_30Enabled { get; set; }

		/// <summary>
		/// LimitationInfo repeats this exact column list after its own six columns, so a column
		/// added or moved here must be changed there too.
		/// </summary>
		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			lines.Add (String.Join (",", new string[]{"TickEnabled", "DayEnabled","WeekEnabled","MonthEnabled","MaxEOD","MaxIntraday","Hour_1Enabled","Hour_2Enabled","Hour_3Enabled","Hour_4Enabled","Hour_6Enabled","Hour_8Enabled","Hour_12Enabled","Minute_1Enabled","Minute_2Enabled","Minute_3Enabled","Minute_4Enabled","Minute_5Enabled","Minute_6Enabled","Minute_10Enabled","Minute_12Enabled","Minute_15Enabled","Minute_20Enabled","Minute_30Enabled","MaxTicks"}));
			// The properties go in as objects in header order, so each bool becomes True or False
			// and each int its plain digits.
			lines.Add (String.Join (",", new object[]{TickEnabled,DayEnabled,WeekEnabled,MonthEnabled,MaxEOD,MaxIntraday,Hour_1Enabled,Hour_2Enabled,Hour_3Enabled,Hour_4Enabled,Hour_6Enabled,Hour_8Enabled,Hour_12Enabled,Minute_1Enabled,Minute_2Enabled,Minute_3Enabled,Minute_4Enabled,Minute_5Enabled,Minute_6Enabled,Minute_10Enabled,Minute_12Enabled,Minute_15Enabled,Minute_20Enabled,Minute_30Enabled,MaxTicks}));
			return lines.ToArray ();
		}
	}
}
