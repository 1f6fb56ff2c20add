/*
 * Defines the single-instrument request and result for the short last quote with close, which is
 * the short quote fields plus the close price. Both messages are flat: BytesWriter writes the
 * fields in one fixed order, and the byte constructors read them back with BytesReader in that
 * same order. The request's RefState includes the short-identifier flag and the delay, while the
 * result's key uses only the exchange and identifier. GetCsvLines renders the result as a header
 * line and one data line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_LastQuoteShortWithCloseRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteShortWithCloseRequest; }
        }

        public override string RefState
        {
            get {
                // Example: exchange "xyz", identifier "ABC", flag false and delay 2 give
                // "LASTREALTIMESHORTWITHCLOSE:XYZABCFALSELM2".
                return ("LastRealtimeShortWithClose:" + Exchange + InstrumentIdentifier + IsShortIdentifier.ToString() + "LM" + Delay.ToString()).ToUpper();
            }
        }

        public string Exchange { get; set; }

        private string _instrumentIdentifier;
        public string InstrumentIdentifier
        {
            get { return _instrumentIdentifier; }
            // Uppercases on assignment. A null value throws because ToUpper is called on it.
            set { _instrumentIdentifier = value.ToUpper(); }
        }

        public bool IsShortIdentifier { get; set; }

        public int Delay { get; set; }

        public DS_LastQuoteShortWithCloseRequest() { }

        public DS_LastQuoteShortWithCloseRequest(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                // Reads exchange, identifier, delay and then flag, the order GetBytes writes them
                // in.
                var reader = new BytesReader(body);
                Exchange = reader.GetString();
                InstrumentIdentifier = reader.GetString();
                Delay = reader.GetInt32();
                IsShortIdentifier = reader.GetBool();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var w = new BytesWriter();
            w.SetData(Exchange);
            w.SetData(InstrumentIdentifier);
            w.SetData(Delay);
            w.SetData(IsShortIdentifier);

            return Factory.CompletePacket(MsgID, w.GetBytes(), AES_key, false);
        }
    }

    [ComVisible(false)]
    public class DS_LastQuoteShortWithCloseResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteShortWithCloseResult; }
        }

        public override string RefState
        {
            get {
                // Exchange "xyz" and identifier "ABC" give "LASTREALTIMESHORTWITHCLOSE:XYZABCLM",
                // with no flag or delay.
                return ("LastRealtimeShortWithClose:" + Exchange + InstrumentIdentifier + "LM").ToUpper();
            }
        }

        public string Exchange { get; set; }

        private string _instrumentIdentifier;
        public string InstrumentIdentifier
        {
            get { return _instrumentIdentifier; }
            set { _instrumentIdentifier = value.ToUpper(); }
        }

        public DateTime LastTradeTime { get; set; }

        public double BuyPrice { get; set; }

        public double Close { get; set; }

        public double LastTradePrice { get; set; }

        public double SellPrice { get; set; }

        public DS_LastQuoteShortWithCloseResult() { }

        public DS_LastQuoteShortWithCloseResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                // Close sits between BuyPrice and LastTradePrice on the wire. Reordering here
                // without changing GetBytes shifts every later double.
                var reader = new BytesReader(body);
                Exchange = reader.GetString();
                InstrumentIdentifier = reader.GetString();
                LastTradeTime = Factory.ParseDateSpec(reader.GetString());
                BuyPrice = reader.GetDouble();
                Close = reader.GetDouble();
                LastTradePrice = reader.GetDouble();
                SellPrice = reader.GetDouble();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var w = new BytesWriter();
            w.SetData(Exchange);
            w.SetData(InstrumentIdentifier);
            // The time is written as text with DATETIME_MASK under the invariant culture,
            // independent of the machine's locale.
            w.SetData(LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            w.SetData(BuyPrice);
            w.SetData(Close);
            w.SetData(LastTradePrice);
            w.SetData(SellPrice);

            return Factory.CompletePacket(MsgID, w.GetBytes(), AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            var lines = new List<string>();
            lines.Add(string.Join(",", new[] { "Exchange",
                                                                "InstrumentIdentifier",
                                                                "LastTradeTime",
                                                                "BuyPrice",
                                                                "Close",
                                                                "LastTradePrice",
                                                                "SellPrice"
                                                              }));
            // The time text uses the invariant culture, and the four prices use _culture.
            lines.Add(string.Join(",", new object[] { Exchange,
                                                                       InstrumentIdentifier,
                                                                       LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture),
                                                                       BuyPrice.ToString(_culture),
                                                                       Close.ToString(_culture),
                                                                       LastTradePrice.ToString(_culture),
                                                                       SellPrice.ToString(_culture)
                                                                     }));
            return lines.ToArray();
        }
    }
}
