/*
 * Groups several SnapshotItem results and emits them as one CSV table whose header comes from the
 * first item; LastTradeTime is not part of the output.
 */
using System;
using System.Runtime.InteropServices;

namespace syraVikCOMClient.Result {
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ExchangeSnapshot : ResultBase {
		public DateTime LastTradeTime;
		public SnapshotItem[] SnapshotItems;
		/// <summary>
		/// Delegates to ResultBase's child merger, so a null SnapshotItems array yields no lines,
		/// not even a header.
		/// </summary>
		public override string[] GetCsvLines() {
			return this.GetCsvLines (SnapshotItems);
		}
	}
}
