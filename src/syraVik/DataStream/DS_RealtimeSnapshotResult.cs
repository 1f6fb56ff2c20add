/*
 * Defines a snapshot subscription request for one instrument and periodicity, and the snapshot
 * result that answers it. The result carries open, high, low, close, traded quantity and open
 * interest. Both types build the same RefState text from exchange, identifier and periodicity, so
 * a result can be matched to its subscription. In each type the constructor reads fields in the
 * order GetBytes writes them. GetBytes completes packets with a null key and a false fourth
 * argument, whatever AES_key is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_SnapshotSubscriptionRequest : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.SnapshotSubscriptionRequest; } }
        /// <summary>
        /// Period is not part of the key, so requests that differ only in Period share it. For
        /// "NSE" and "abc", the key is "SNAPSHOTSUBSCRIPTION:NSEABC" followed by the uppercased
        /// enum name.
        /// </summary>
        public override string RefState { get { return ("SNAPSHOTSUBSCRIPTION:" + Exchange + InstrumentIdentifier + Periodicity.ToString()).ToUpper(); } }
        string _instrumentIdentifier;
        int _period;

        public string Exchange { get; set; }
        /// <summary>
        /// Assigning null throws NullReferenceException from ToUpper. Other values are stored
        /// uppercased.
        /// </summary>
        public string InstrumentIdentifier { get { return _instrumentIdentifier; } set { _instrumentIdentifier = value.ToUpper(); } }
        public PeriodicityType Periodicity { get; set; }
        public bool Unsubscribe { get; set; }
        public int Period
        {
            get
            {
                // Zero or negative periods read back as 1; for example, a stored 0 or -5 returns
                // 1. GetBytes and GetCsvLines both use this getter, so 1 is what gets sent and
                // exported.
                if (_period <= 0)
                    return 1;
                else
                    return _period;
            }

            set
            {
                _period = value;
            }
        }
        public DS_SnapshotSubscriptionRequest() { }
        public DS_SnapshotSubscriptionRequest(Byte[] value, Byte[] AES_key = null)
        {
            // The body is read without the AES key. A null body leaves all properties at their
            // defaults.
            Byte[] data = Factory.GetPacketBody(MsgID, value);
            if (data != null)
            {
                BytesReader br = new BytesReader(data);
                Exchange = br.GetString();
                InstrumentIdentifier = br.GetString();
                Periodicity = (PeriodicityType)br.GetByte();
                Unsubscribe= br.GetBool();
                // Period is the last field, after Unsubscribe. A non-positive value read here is
                // stored as it is but reads back as 1.
                Period = br.GetInt32();
            }
            
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter bw = new BytesWriter();
            
            bw.SetData(Exchange);
            bw.SetData(InstrumentIdentifier);
            bw.SetData((Byte)Periodicity);
            bw.SetData(Unsubscribe);
            bw.SetData(Period);
            return Factory.CompletePacket(MsgID, bw.GetBytes(), null, false);
        }

        public override string[] GetCsvLines()
        {
            List<string> lines = new List<string>();
            lines.Add(String.Join(",", new[] { "Exchange", "InstrumentIdentifier", "Periodicity", "Unsubscribe", "Period" }));               //title
            lines.Add(String.Join(",", new object[] { Exchange, InstrumentIdentifier, Periodicity, Unsubscribe, Period }));    //data
            return lines.ToArray();
        }
    }

    [ComVisible(false)]
    public class DS_RealtimeSnapshotResult : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeSnapshotResult; } }
        public override string RefState { get { return ("SNAPSHOTSUBSCRIPTION:" + Exchange + InstrumentIdentifier + Periodicity.ToString()).ToUpper(); } }

        string _instrumentIdentifier;

        public string Exchange { get; set; }
        public string InstrumentIdentifier { get { return _instrumentIdentifier; } set { _instrumentIdentifier = value.ToUpper(); } }
        public PeriodicityType Periodicity { get; set; }
        public DateTime LastTradeTime { get; set; }
        public int TradedQty { get; set; }
        public int OpenInterest { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public int Period { get; set; }

        public DS_RealtimeSnapshotResult() { }
        public DS_RealtimeSnapshotResult(Byte[] value, Byte[] AES_key = null)
        {
            // The body is read with a null key and false, the same arguments GetBytes passes to
            // CompletePacket.
            Byte[] data = Factory.GetPacketBody(MsgID, value, null, false);
            if (data != null)
            {
                BytesReader br = new BytesReader(data);
                Exchange = br.GetString();
                InstrumentIdentifier = br.GetString();
                // Periodicity is stored as a single byte and cast back to the enum without
                // validation. An unknown byte becomes an unnamed enum value.
                Periodicity = (PeriodicityType)br.GetByte();
                LastTradeTime = Factory.ParseDateSpec(br.GetString());
                TradedQty = br.GetInt32();
                OpenInterest = br.GetInt32();
                Open = br.GetDouble();
                High = br.GetDouble();
                Low = br.GetDouble();
                Close = br.GetDouble();
                Period = br.GetInt32();
            }
           
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter bw = new BytesWriter();

            bw.SetData(Exchange);
            bw.SetData(InstrumentIdentifier);
            bw.SetData((Byte)Periodicity);
            bw.SetData(LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            bw.SetData(TradedQty);
            bw.SetData(OpenInterest);
            bw.SetData(Open);
            bw.SetData(High);
            bw.SetData(Low);
            bw.SetData(Close);
            bw.SetData(Period);

            return Factory.CompletePacket(MsgID, bw.GetBytes(), null, false);
        }
        public override string[] GetCsvLines()
        {
            List<string> lines = new List<string>();
            lines.Add(String.Join(",", new[] { "Exchange", "InstrumentIdentifier", "Periodicity", "LastTradeTime", "TradedQty", "OpenInterest", "Open", "High", "Low", "Close", "Period" }));               //title
            // LastTradeTime is formatted with _culture here, while the packet uses the invariant
            // culture. Periodicity prints as its enum name.
            lines.Add(String.Join(",", new object[] { Exchange, InstrumentIdentifier, Periodicity, LastTradeTime.ToString(Factory.DATETIME_MASK, _culture), TradedQty, OpenInterest, Open.ToString(_culture), High.ToString(_culture), Low.ToString(_culture), Close.ToString(_culture), Period }));    //data

            return lines.ToArray();
        }
    }
}
