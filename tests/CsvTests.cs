using System;
using System.IO;
using syraVikCOMClient.Helpers;
using syraVikCOMClient.Result;
using Xunit;

namespace syraVikCOMClient.Tests
{
    public class CsvTests
    {
        [Fact]
        public void AppendingWritesTheHeaderOnceAndTimesAsDates()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "");
            var quote = new Quote { Exchange = "NSE", InstrumentIdentifier = "ABC", LastTradeTime = new DateTime(2026, 12, 11, 10, 5, 0).ToUnixTime() };

            quote.SaveToCsv(path, true);
            quote.SaveToCsv(path, true);

            var lines = File.ReadAllLines(path);
            File.Delete(path);
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Exchange,InstrumentIdentifier,LastTradeTime,", lines[0]);
            Assert.StartsWith("NSE,ABC,12/11/2026 10:05:00 AM,", lines[2]);
        }
    }
}
