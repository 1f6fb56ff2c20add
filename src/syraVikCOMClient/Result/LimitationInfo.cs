/*
 * Holds account usage allowances and the nested history limits, and flattens both into one
 * 31-column header and row. Its own six values come first, in an order different from the property
 * declarations. HistoryLimitation's 25 columns follow in the same order HistoryLimitation's own
 * CSV uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class LimitationInfo : ResultBase {
		public double AllowedBandwidthPerHour{ get; set; }
		public int AllowedCallsPerHour{ get; set; }
		public double AllowedBandwidthPerMonth{ get; set; }
		public int AllowedCallsPerMonth { get; set; }
		/// <summary>
		/// Unlike the int time fields of other Result classes, ExpirationDate is written as the raw
		/// number, not through UNIX.FromUnixTime.
		/// </summary>
		public int ExpirationDate { get; set; }
		public bool Enabled { get; set; }
		/// <summary>
		/// Must be set before GetCsvLines runs, because the row reads its members directly; a null
		/// value throws NullReferenceException.
		/// </summary>
		public HistoryLimitation HistoryLimitation { get; set; }

		public override string[] GetCsvLines() {
			var lines = new List<string> ();
			// The second half of this header copies HistoryLimitation's list instead of calling
			// its GetCsvLines, so the two must be edited together.
			lines.Add (String.Join (",", new string[]{"AllowedBandwidthPerHour","AllowedBandwidthPerMonth","AllowedCallsPerHour","AllowedCallsPerMonth", "Enabled","ExpirationDate",
				"TickEnabled", "DayEnabled","WeekEnabled","MonthEnabled","MaxEOD","MaxIntraday","Hour_1Enabled","Hour_2Enabled","Hour_3Enabled","Hour_4Enabled","Hour_6Enabled","Hour_8Enabled","Hour_12Enabled","Minute_1Enabled","Minute_2Enabled","Minute_3Enabled","Minute_4Enabled","Minute_5Enabled","Minute_6Enabled","Minute_10Enabled","Minute_12Enabled","Minute_15Enabled","Minute_20Enabled","Minute_30Enabled","MaxTicks"}));
			// The bandwidth doubles use the invariant culture to keep a dot decimal; the call
			// counts, Enabled and ExpirationDate go through default object formatting.
			lines.Add (String.Join (",", new object[]{AllowedBandwidthPerHour.ToString(_culture),AllowedBandwidthPerMonth.ToString(_culture),AllowedCallsPerHour,AllowedCallsPerMonth, Enabled,ExpirationDate, HistoryLimitation.TickEnabled,HistoryLimitation.DayEnabled,HistoryLimitation.WeekEnabled,HistoryLimitation.MonthEnabled,HistoryLimitation.MaxEOD,HistoryLimitation.MaxIntraday,HistoryLimitation.Hour_1Enabled,HistoryLimitation.Hour_2Enabled,HistoryLimitation.Hour_3Enabled,HistoryLimitation.Hour_4Enabled,HistoryLimitation.Hour_6Enabled,HistoryLimitation.Hour_8Enabled,HistoryLimitation.Hour_12Enabled,HistoryLimitation.Minute_1Enabled,HistoryLimitation.Minute_2Enabled,HistoryLimitation.Minute_3Enabled,HistoryLimitation.Minute_4Enabled,HistoryLimitation.Minute_5Enabled,HistoryLimitation.Minute_6Enabled,HistoryLimitation.Minute_10Enabled,HistoryLimitation.Minute_12Enabled,HistoryLimitation.Minute_15Enabled,HistoryLimitation.Minute_20Enabled,HistoryLimitation.Minute_30Enabled,HistoryLimitation.MaxTicks}));
			return lines.ToArray ();
		}
	}
}
