/*
 * Defines the last-quote messages: a single-instrument request, its full quote result, an array
 * request for many instruments, and an array result carrying a sequence of full quote results.
 * Single messages are flat, and BytesWriter and BytesReader handle each field in one fixed order.
 * Array messages are built from block packages, so nested values, including whole encoded
 * DS_LastQuoteResult packets, can be split apart again with Factory.GetBlockPackages. The array
 * result decodes in DS_LastQuoteArrayBase and gets its key, encoding and CSV output from
 * DS_ArrayBase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_LastQuoteRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteRequest; }
        }

        public override string RefState
        {
            get {
                // Example: exchange "xyz", identifier "ABC", IsShortIdentifier false and Delay 5
                // give "LASTREALTIME:XYZABCFALSELM5". The parts are joined with no separators.
                return ("LastRealtime:" + Exchange + InstrumentIdentifier + IsShortIdentifier.ToString() + "LM" + Delay.ToString()).ToUpper();
            }
        }

        public string Exchange { get; set; }

        private string _instrumentIdentifier;
        public string InstrumentIdentifier
        {
            get { return _instrumentIdentifier; }
            // Identifiers are stored uppercase, so "abc" becomes "ABC". Assigning null throws
            // because ToUpper is called on the value.
            set { _instrumentIdentifier = value.ToUpper(); }
        }

        public bool IsShortIdentifier { get; set; }

        public int Delay { get; set; }

        public DS_LastQuoteRequest() { }

        public DS_LastQuoteRequest(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                // The wire order is exchange, identifier, delay, flag, which differs from the
                // order used in RefState. GetBytes must write the same sequence.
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
    public class DS_LastQuoteResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteResult; }
        }

        public override string RefState
        {
            get {
                // This key leaves out the short-identifier flag and the delay: exchange "xyz" and
                // identifier "ABC" give "LASTREALTIME:XYZABCLM".
                return ("LastRealtime:" + Exchange + InstrumentIdentifier + "LM").ToUpper();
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

        public DateTime ServerTime { get; set; }

        public double AverageTradedPrice { get; set; }

        public double BuyPrice { get; set; }

        public int BuyQty { get; set; }

        public double Close { get; set; }

        public double High { get; set; }

        public double Low { get; set; }

        public double LastTradePrice { get; set; }

        public int LastTradeQty { get; set; }

        public double Open { get; set; }

        public int OpenInterest { get; set; }

        public double QuotationLot { get; set; }

        public double SellPrice { get; set; }

        public int SellQty { get; set; }

        public int TotalQtyTraded { get; set; }

        public double Value { get; set; }

        public bool PreOpen { get; set; }

        /// <summary>
        /// Only code in this assembly can set this. The byte constructor fills it, and unlike
        /// InstrumentIdentifier it is not uppercased.
        /// </summary>
        public string BackadjustedInstrumentIdentifier { get; internal set; }

        public double PriceChange { get; set; }

        public double PriceChangePercentage { get; set; }

        public int OpenInterestChange { get; set; }

        public DS_LastQuoteResult() { }

        public DS_LastQuoteResult(byte[] value, byte[] AES_key = null)
        {
            // A null body leaves every field at its default value.
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                var reader = new BytesReader(body);
                Exchange = reader.GetString();
                InstrumentIdentifier = reader.GetString();
                // Both times travel as text and are turned back into DateTime values by
                // Factory.ParseDateSpec.
                LastTradeTime = Factory.ParseDateSpec(reader.GetString());
                ServerTime = Factory.ParseDateSpec(reader.GetString());
                // The remaining reads follow GetBytes field for field. The doubles, 32-bit
                // integers and the bool must keep their positions, or every later field shifts.
                AverageTradedPrice = reader.GetDouble();
                BuyPrice = reader.GetDouble();
                BuyQty = reader.GetInt32();
                Close = reader.GetDouble();
                High = reader.GetDouble();
                Low = reader.GetDouble();
                LastTradePrice = reader.GetDouble();
                LastTradeQty = reader.GetInt32();
                Open = reader.GetDouble();
                OpenInterest = reader.GetInt32();
                QuotationLot = reader.GetDouble();
                SellPrice = reader.GetDouble();
                SellQty = reader.GetInt32();
                TotalQtyTraded = reader.GetInt32();
                Value = reader.GetDouble();
                PreOpen = reader.GetBool();
                BackadjustedInstrumentIdentifier = reader.GetString();
                PriceChange = reader.GetDouble();
                PriceChangePercentage = reader.GetDouble();
                OpenInterestChange = reader.GetInt32();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            // Writes the same 24 fields, in the same order, that the byte constructor reads.
            var w = new BytesWriter();
            w.SetData(Exchange);
            w.SetData(InstrumentIdentifier);
            // Times are written with DATETIME_MASK under the invariant culture, so the wire text
            // does not depend on the machine's locale.
            w.SetData(LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            w.SetData(ServerTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            w.SetData(AverageTradedPrice);
            w.SetData(BuyPrice);
            w.SetData(BuyQty);
            w.SetData(Close);
            w.SetData(High);
            w.SetData(Low);
            w.SetData(LastTradePrice);
            w.SetData(LastTradeQty);
            w.SetData(Open);
            w.SetData(OpenInterest);
            w.SetData(QuotationLot);
            w.SetData(SellPrice);
            w.SetData(SellQty);
            w.SetData(TotalQtyTraded);
            w.SetData(Value);
            w.SetData(PreOpen);
            w.SetData(BackadjustedInstrumentIdentifier);
            w.SetData(PriceChange);
            w.SetData(PriceChangePercentage);
            w.SetData(OpenInterestChange);

            return Factory.CompletePacket(MsgID, w.GetBytes(), AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            var lines = new List<string>();
            // The header names follow the same column order as the data row below, one name per
            // field.
            lines.Add(string.Join(",", new[] { "Exchange",
                                                                "InstrumentIdentifier",
                                                                "LastTradeTime",
                                                                "ServerTime",
                                                                "AverageTradedPrice",
                                                                "BuyPrice",
                                                                "BuyQty",
                                                                "Close",
                                                                "High",
                                                                "Low",
                                                                "LastTradePrice",
                                                                "LastTradeQty",
                                                                "Open",
                                                                "OpenInterest",
                                                                "QuotationLot",
                                                                "SellPrice",
                                                                "SellQty",
                                                                "TotalQtyTraded",
                                                                "Value",
                                                                "PreOpen",
                                                                "BackadjustedInstrumentIdentifier",
                                                                "PriceChange",
                                                                "PriceChangePercentage",
                                                                "OpenInterestChange"
                                                              }));
            // The times use _culture here rather than the invariant culture, so CSV text can
            // differ from the wire text. The numbers use _culture too.
            lines.Add(string.Join(",", new object[] { Exchange,
                                                                       InstrumentIdentifier,
                                                                       LastTradeTime.ToString(Factory.DATETIME_MASK, _culture),
                                                                       ServerTime.ToString(Factory.DATETIME_MASK, _culture),
                                                                       AverageTradedPrice.ToString(_culture),
                                                                       BuyPrice.ToString(_culture),
                                                                       BuyQty,
                                                                       Close.ToString(_culture),
                                                                       High.ToString(_culture),
                                                                       Low.ToString(_culture),
                                                                       LastTradePrice.ToString(_culture),
                                                                       LastTradeQty,
                                                                       Open.ToString(_culture),
                                                                       OpenInterest,
                                                                       QuotationLot.ToString(_culture),
                                                                       SellPrice.ToString(_culture),
                                                                       SellQty,
                                                                       TotalQtyTraded,
                                                                       Value.ToString(_culture),
                                                                       PreOpen,
                                                                       BackadjustedInstrumentIdentifier,
                                                                       PriceChange.ToString(_culture),
                                                                       PriceChangePercentage.ToString(_culture),
                                                                       OpenInterestChange
                                                                     }));
            return lines.ToArray();
        }
    }

    [ComVisible(false)]
    public class DS_LastQuoteArrayRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteArrayRequest; }
        }

        public override string RefState
        {
            get {
                // Exchange and Delay are dereferenced and must be set. Example: exchange "xyz",
                // delay 0, instruments "a" and "b", and IsShortIdentifiers true give
                // "LASTREALTIMEARRAY:XYZLM0A BTRUE". Instrument names are joined by spaces and
                // appended straight after the delay.
                var refState = "LASTREALTIMEARRAY:" + Exchange.Value + "LM" + Delay.Value.ToString();
                // A null or empty instrument list adds nothing, so the flag text follows the delay
                // directly.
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

        /// <summary>
        /// Exchange and Delay are typed wrappers because this message is assembled from block
        /// packages, each encoded by its wrapper's GetBytes.
        /// </summary>
        public DS_StringType Exchange { get; set; }

        public DS_Int32Type Delay { get; set; }

        public List<DS_StringType> Instruments { get; set; }

        public bool IsShortIdentifiers { get; set; }

        public DS_LastQuoteArrayRequest() { }

        public DS_LastQuoteArrayRequest(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);
            if (body != null)
            {
                // Packages hold, in order: 0 the exchange, 1 the delay, 2 a nested block of
                // instrument strings, and 3 a simple block holding the flag. Missing trailing
                // packages leave the matching members unset, and the flag then stays false.
                var pkgs = Factory.GetBlockPackages(body);
                if (pkgs.Count > 0) Exchange = new DS_StringType(pkgs[0]);
                if (pkgs.Count > 1) Delay = new DS_Int32Type(pkgs[1]);

                // Instruments is an empty list, not null, whenever the body decodes.
                Instruments = new List<DS_StringType>();
                if (pkgs.Count > 2)
                {
                    var ip = Factory.GetBlockPackages(pkgs[2]);
                    foreach (var pkg in ip)
                        Instruments.Add(new DS_StringType(pkg));
                }

                if (pkgs.Count > 3)
                {
                    // The flag is wrapped as a simple package, so its body is unwrapped before
                    // BytesReader reads the bool.
                    var mr = new BytesReader(Factory.SimplesGetBody(pkgs[3]));
                    IsShortIdentifiers = mr.GetBool();
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var data = new byte[0];
            // The insert order must match the package indexes the constructor reads. Exchange,
            // Delay and Instruments must all be set.
            data = BytesWriter.InsertBytes(Exchange.GetBytes(), data);
            data = BytesWriter.InsertBytes(Delay.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(Instruments), data);
            // The bool has no wrapper type, so BytesWriter writes it and SimplesGetBytes wraps it
            // to form the fourth package.
            var w = new BytesWriter();
            w.SetData(IsShortIdentifiers);
            data = BytesWriter.InsertBytes(Factory.SimplesGetBytes(w.GetBytes()), data);

            return Factory.CompletePacket(MsgID, data, AES_key);
        }
    }

    [ComVisible(false)]
    public class DS_LastQuoteArrayResult : DS_LastQuoteArrayBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteArrayResult; }
        }

        public DS_LastQuoteArrayResult() { }

        /// <summary>
        /// All decoding happens in DS_LastQuoteArrayBase. That constructor's use of MsgID reaches
        /// this class's override, so it expects the LastQuoteArrayResult id.
        /// </summary>
        public DS_LastQuoteArrayResult(byte[] value, byte[] AES_key = null) : base(value, AES_key)
        { }
    }

    [ComVisible(false)]
    public abstract class DS_LastQuoteArrayBase : DS_ArrayBase<DS_LastQuoteResult>
    {
        public DS_LastQuoteArrayBase() { }

        public DS_LastQuoteArrayBase(byte[] value, byte[] AES_key = null)
        {
            // MsgID is virtual, so it resolves to the concrete subclass's value even while this
            // base constructor runs.
            var body = Factory.GetPacketBody(MsgID, value, AES_key);
            if (body != null)
            {
                var pkgs = Factory.GetBlockPackages(body);
                // Package 0 is the reference key text, returned later as RefState.
                if (pkgs.Count > 0) RequestRef = new DS_StringType(pkgs[0]);
                // Result is a deferred LINQ query: each enumeration parses the packages again and
                // yields new DS_LastQuoteResult objects. With no second package Result is an empty
                // list, and with a null body it stays null.
                if (pkgs.Count > 1) Result = Factory.GetBlockPackages(pkgs[1]).Select(itm => new DS_LastQuoteResult(itm));
                else Result = new List<DS_LastQuoteResult>();
            }
        }
    }

    [ComVisible(false)]
    public abstract class DS_ArrayBase<T> : QueryBase where T : QueryBase
    {
        /// <summary>
        /// Nothing in this class assigns this get-only property. DS_LastQuoteArrayResult overrides
        /// it with its own id.
        /// </summary>
        public override byte MsgID { get; }

        public override string RefState
        {
            get {
                // Without a reference key the empty string is returned.
                if (RequestRef == null) return string.Empty;
                return RequestRef.Value;
            }
        }

        /// <summary>
        /// Holds the text returned as RefState and is set from package 0 when decoding.
        /// </summary>
        internal DS_StringType RequestRef { get; set; }

        public IEnumerable<T> Result { get; set; }

        public DS_ArrayBase() { }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var data = new byte[0];
            // RequestRef and Result must be set. Each item is encoded as its own packet inside one
            // block, the layout the decoding constructor splits again.
            data = BytesWriter.InsertBytes(RequestRef.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock(Result), data);

            return Factory.CompletePacket(MsgID, data, AES_key);
        }

        public override string[] GetCsvLines()
        {
            // Delegates to the QueryBase overload with the item sequence. A deferred Result is
            // parsed anew when this enumerates it.
            return GetCsvLines(Result);
        }
    }
}
