/*
 * Defines the short last-quote messages: a single request, a reduced result carrying only the last
 * trade time and the buy, last and sell prices, an array request, and an array result holding a
 * list of short results. Single messages are flat BytesWriter and BytesReader sequences. Array
 * messages are block packages, with each short result nested as a complete packet. Unlike the full
 * quote array, the array result decodes eagerly into a List and does not derive from DS_ArrayBase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_LastQuoteShortRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteShortRequest; }
        }

        public override string RefState
        {
            get {
                // Example: exchange "xyz", identifier "ABC", flag true and delay 0 give
                // "LASTREALTIMESHORT:XYZABCTRUELM0".
                return ("LastRealtimeShort:" + Exchange + InstrumentIdentifier + IsShortIdentifier.ToString() + "LM" + Delay.ToString()).ToUpper();
            }
        }

        public string Exchange { get; set; }

        private string _instrumentIdentifier;
        public string InstrumentIdentifier
        {
            get { return _instrumentIdentifier; }
            // Stores the value uppercased. Assigning null throws because ToUpper is called on it.
            set { _instrumentIdentifier = value.ToUpper(); }
        }

        public bool IsShortIdentifier { get; set; }

        public int Delay { get; set; }

        public DS_LastQuoteShortRequest() { }

        public DS_LastQuoteShortRequest(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                // The read order of exchange, identifier, delay and then flag must mirror
                // GetBytes.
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
    public class DS_LastQuoteShortResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteShortResult; }
        }

        public override string RefState
        {
            get {
                // This key leaves out the flag and delay: exchange "xyz" and identifier "ABC" give
                // "LASTREALTIMESHORT:XYZABCLM".
                return ("LastRealtimeShort:" + Exchange + InstrumentIdentifier + "LM").ToUpper();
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
        
        public double LastTradePrice { get; set; }

        public double SellPrice { get; set; }

        public DS_LastQuoteShortResult() { }

        public DS_LastQuoteShortResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                // Fields come in the order GetBytes writes them. The time arrives as text and is
                // parsed by Factory.ParseDateSpec.
                var reader = new BytesReader(body);
                Exchange = reader.GetString();
                InstrumentIdentifier = reader.GetString();
                LastTradeTime = Factory.ParseDateSpec(reader.GetString());
                BuyPrice = reader.GetDouble();
                LastTradePrice = reader.GetDouble();
                SellPrice = reader.GetDouble();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var w = new BytesWriter();
            w.SetData(Exchange);
            w.SetData(InstrumentIdentifier);
            // The time is written as text with DATETIME_MASK under the invariant culture.
            w.SetData(LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            w.SetData(BuyPrice);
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
                                                                "LastTradePrice",
                                                                "SellPrice"
                                                              }));
            // Here the time keeps the invariant culture while the prices use _culture, so only the
            // number format follows the configured culture.
            lines.Add(string.Join(",", new object[] { Exchange,
                                                                       InstrumentIdentifier,
                                                                       LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture),
                                                                       BuyPrice.ToString(_culture),
                                                                       LastTradePrice.ToString(_culture),
                                                                       SellPrice.ToString(_culture)
                                                                     }));
            return lines.ToArray();
        }
    }

    [ComVisible(false)]
    public class DS_LastQuoteArrayShortRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteArrayShortRequest; }
        }

        public override string RefState
        {
            get {
                // Exchange and Delay must be set. Example: exchange "xyz", delay 0, instruments
                // "a" and "b", and flag false give "LASTREALTIMEARRAYSHORT:XYZLM0A BFALSE".
                var refState = "LASTREALTIMEARRAYSHORT:" + Exchange.Value + "LM" + Delay.Value.ToString();
                if (Instruments != null)
                {
                    var lst = Instruments.Select(x => x.Value).ToList();
                    if (lst.Count > 0)
                    {
                        var str = string.Join(" ", lst.Select(x => x.ToString()));
                        refState += str.ToUpper();
                    }
                }
                refState += IsShortIdentifiers.ToString();
                return refState.ToUpper();
            }
        }

        public DS_StringType Exchange { get; set; }

        public DS_Int32Type Delay { get; set; }

        public List<DS_StringType> Instruments { get; set; }

        public bool IsShortIdentifiers { get; set; }

        public DS_LastQuoteArrayShortRequest() { }

        public DS_LastQuoteArrayShortRequest(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);
            if (body != null)
            {
                // Packages hold, in order: 0 the exchange, 1 the delay, 2 a block of instruments,
                // and 3 a simple block with the flag. Absent packages leave their members unset,
                // and the flag then stays false.
                var pkgs = Factory.GetBlockPackages(body);
                if (pkgs.Count > 0) Exchange = new DS_StringType(pkgs[0]);
                if (pkgs.Count > 1) Delay = new DS_Int32Type(pkgs[1]);

                Instruments = new List<DS_StringType>();
                if (pkgs.Count > 2)
                {
                    var ip = Factory.GetBlockPackages(pkgs[2]);
                    foreach (var pkg in ip)
                        Instruments.Add(new DS_StringType(pkg));
                }

                if (pkgs.Count > 3)
                {
                    // Unwraps the simple package before reading its single bool.
                    var mr = new BytesReader(Factory.SimplesGetBody(pkgs[3]));
                    IsShortIdentifiers = mr.GetBool();
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var data = new byte[0];
            // The insert order must match the package indexes the constructor reads, and Exchange,
            // Delay and Instruments must be set.
            data = BytesWriter.InsertBytes(Exchange.GetBytes(), data);
            data = BytesWriter.InsertBytes(Delay.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(Instruments), data);
            var w = new BytesWriter();
            w.SetData(IsShortIdentifiers);
            data = BytesWriter.InsertBytes(Factory.SimplesGetBytes(w.GetBytes()), data);

            return Factory.CompletePacket(MsgID, data, AES_key);
        }
    }

    [ComVisible(false)]
    public class DS_LastQuoteArrayShortResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteArrayShortResult; }
        }

        public override string RefState
        {
            get {
                // With no reference key the empty string is returned.
                if (RequestRef == null) return string.Empty;
                return RequestRef.Value;
            }
        }

        internal DS_StringType RequestRef { get; set; }

        public List<DS_LastQuoteShortResult> Result { get; set; }

        public DS_LastQuoteArrayShortResult() { }

        public DS_LastQuoteArrayShortResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);
            if (body != null)
            {
                var pkgs = Factory.GetBlockPackages(body);
                if (pkgs.Count > 0) RequestRef = new DS_StringType(pkgs[0]);
                // Result is filled eagerly into a list. The list is empty when the second package
                // is missing, and Result is null only when the body does not decode.
                Result = new List<DS_LastQuoteShortResult>();
                if (pkgs.Count > 1)
                {
                    pkgs = Factory.GetBlockPackages(pkgs[1]);
                    foreach (var pkg in pkgs)
                        Result.Add(new DS_LastQuoteShortResult(pkg));
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var data = new byte[0];
            // RequestRef and Result must be set. Each short result is nested as its own packet in
            // one block.
            data = BytesWriter.InsertBytes(RequestRef.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_LastQuoteShortResult>(Result), data);

            return Factory.CompletePacket(MsgID, data, AES_key);
        }

        public override string[] GetCsvLines()
        {
            // Delegates to the QueryBase overload, passing the list of short results.
            return GetCsvLines(Result);
        }
    }
}
