/*
 * Converts between int second counts and DateTime values, shifting by a fixed 5.5 hours (19800
 * seconds) in opposite directions so a positive count round-trips. The Result classes call
 * FromUnixTime to print their int time fields.
 */
using System;

namespace syraVikCOMClient.Helpers {
	static class UNIX {
		/// <summary>
		/// Adds the count to 1970-01-01 UTC and then 19800 more seconds, so 3600 gives 1970-01-01
		/// 06:30:00; the result still has DateTimeKind.Utc.
		/// </summary>
		public static DateTime FromUnixTime(int unixTime) {
			var epoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			var secOffset = 5.5 * 60 * 60;
			// Zero and negative counts skip the offset and return the bare epoch, so 0 and -5 both
			// print as 1/1/1970 12:00:00 AM.
			if (unixTime <= 0) {
				return epoch;
			} else {
				return epoch.AddSeconds (unixTime).AddSeconds (secOffset);
			}
		}

		/// <summary>
		/// Extension method that reverses FromUnixTime: it takes 5.5 hours off and counts whole
		/// seconds since the epoch, truncating any fraction, so 1970-01-01 06:30:00 gives 3600.
		/// </summary>
		public static int ToUnixTime(this DateTime date) {
			int result = 0;
			var epoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// The comparison ignores DateTimeKind, and any date at or before the epoch returns 0.
			if (date > epoch) {
				date = date.AddHours (-5.5);
				result = (int)(date - epoch).TotalSeconds;
			}
			return result;
		}
	}
}
