/*
 * Repeats two of HISTORY_TYPE's codes under the same names and values: minute candles are 1 and
 * hour candles are 2.
 */
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Consts {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class SNAPSHOT_TYPE {
		// Minute Candle
		public const int HISTORY_TYPE_MINUTE = 1;
		// Houly candle
		public const int HISTORY_TYPE_HOUR = 2;
	}
}
