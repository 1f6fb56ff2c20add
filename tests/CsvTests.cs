/*
 * Checks CSV output: appending to one file writes the header once and Unix times as dates, and
 * under a decimal-comma culture every row keeps as many fields as its header.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using syraVik.DataStream;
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
            // The file exists but is empty, so the header decision must treat an empty file like a
            // new one.
            File.WriteAllText(path, "");
            var quote = new Quote { Exchange = "NSE", InstrumentIdentifier = "ABC", LastTradeTime = new DateTime(2026, 12, 11, 10, 5, 0).ToUnixTime() };

            quote.SaveToCsv(path, true);
            quote.SaveToCsv(path, true);

            var lines = File.ReadAllLines(path);
            File.Delete(path);
            // Two appends give one header and two rows.
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Exchange,InstrumentIdentifier,LastTradeTime,", lines[0]);
            // The expected text assumes a culture that prints month/day and AM/PM.
            Assert.StartsWith("NSE,ABC,12/11/2026 10:05:00 AM,", lines[2]);
        }

        [Fact]
        public void DecimalCommaCultureKeepsEveryValueInItsColumn()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as 1,5 by default, which would split one value into two columns.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var tables = new[]
                {
                    new Quote { LastTradePrice = 1.5 }.GetCsvLines(),
                    new GreeksWithQuote { IV = 0.25 }.GetCsvLines(),
                    new DS_InstrumentsResultItem { StrikePrice = 100.5 }.GetCsvLines(),
                    new DS_LastQuoteShortResult { BuyPrice = 1.5 }.GetCsvLines(),
                    new DS_RealtimeGreeksResult { IV = 0.25 }.GetCsvLines(),
                    new DS_OptionGreeksChainWithQuoteResult { IV = 0.25 }.GetCsvLines()
                };

                // For every result type, the row must split into as many fields as the header, and
                // the price must be written with a point.
                foreach (var table in tables)
                    Assert.Equal(table[0].Split(',').Length, table[1].Split(',').Length);
                Assert.Contains(",1.5,", tables[0][1]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
