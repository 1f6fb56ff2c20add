using System.Runtime.InteropServices;

namespace syraVikCOMClient.Consts {
	/// <summary>
	/// Periodicity codes for history requests.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class HISTORY_TYPE {
		// Tick Or Time Suffle
		public const int HISTORY_TYPE_TICK = 0;
		// Minute Candle
		public const int HISTORY_TYPE_MINUTE = 1;
		// Houly candle
		public const int HISTORY_TYPE_HOUR = 2;
		// Daily candle
		public const int HISTORY_TYPE_DAY = 3;
		// Weekly candle
		public const int HISTORY_TYPE_WEEK = 4;
		// Monthly candle
		public const int HISTORY_TYPE_MONTH = 5;
	}
}
