#if NETFX_CORE
using System.Text;
#else
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Globalization;
using syraVik.DataStream;
namespace syraVik.DataStream
{
    #region ResultSet
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_HistoryOHLCResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.HistoryOHLCResult;
            }
        }

        public override string RefState
        {
            get
            {
                if (Request == null)
                    return string.Empty;

                return Request.RefState;
            }
        }

        public DS_HistoryRequest Request { get; set; }
        public System.Collections.Generic.List<DS_HistoryOHLCResultItem> Result { get; set; }

        public DS_HistoryOHLCResult() { }
        public DS_HistoryOHLCResult(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, AES_key, true);
            if (p != null)
            {
                System.Collections.Generic.List<byte[]> bl = Factory.GetBlockPackages(p);
                if (bl.Count > 0)
                    Request = new DS_HistoryRequest(bl[0]);

                Result = new System.Collections.Generic.List<DS_HistoryOHLCResultItem>();
                if (bl.Count > 1)
                {
                    bl = Factory.GetBlockPackages(bl[1]);
                    foreach (var item in bl)
                        Result.Add(new DS_HistoryOHLCResultItem(item));
                }
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            data = BytesWriter.InsertBytes(Request.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_HistoryOHLCResultItem>(this.Result), data);
            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }

        public override string[] GetCsvLines()
        {
            return GetCsvLines(Result);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_HistoryOHLCResultItem : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.HistoryOHLCResultItem;
            }
        }
        public override string RefState
        {
            get
            {
                return string.Empty;
            }
        }

        public System.DateTime LastTradeTime { get; set; }

        public int QuotationLot { get; set; }

        public int TradedQty { get; set; }

        public int OpenInterest { get; set; }

        public double Open { get; set; }

        public double High { get; set; }

        public double Low { get; set; }

        public double Close { get; set; }

        public DS_HistoryOHLCResultItem() { }
        public DS_HistoryOHLCResultItem(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value,AES_key, false);
            if (p != null)
            {
                BytesReader r = new BytesReader(p);
                this.LastTradeTime = Factory.ParseDateSpec(r.GetString());
                this.QuotationLot = r.GetInt32();
                this.TradedQty = r.GetInt32();
                this.OpenInterest = r.GetInt32();
                this.Open = r.GetDouble();
                this.High = r.GetDouble();
                this.Low = r.GetDouble();
                this.Close = r.GetDouble();
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter w = new BytesWriter();
            w.SetData(this.LastTradeTime.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            w.SetData(this.QuotationLot);
            w.SetData(this.TradedQty);
            w.SetData(this.OpenInterest);
            w.SetData(this.Open);
            w.SetData(this.High);
            w.SetData(this.Low);
            w.SetData(this.Close);
            return Factory.CompletePacket(this.MsgID, w.GetBytes(),AES_key, false);
        }
        public override string[] GetCsvLines()
        {
            System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
            lst.Add(string.Join(",", "LastTradeTime", "QuotationLot", "TradedQty", "OpenInterest", "Open", "High", "Low", "Close"));
            lst.Add(string.Join(",", this.LastTradeTime.ToString(Factory.DATETIME_MASK, _culture), this.QuotationLot, this.TradedQty, this.OpenInterest, this.Open.ToString(_culture), this.High.ToString(_culture), this.Low.ToString(_culture), this.Close.ToString(_culture)));
            return lst.ToArray();
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_HistoryTickResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.HistoryTickResult;
            }
        }

        public override string RefState
        {
            get
            {
                if (Request == null)
                    return string.Empty;

                return Request.RefState;
            }
        }

        public DS_HistoryRequest Request { get; set; }
        public System.Collections.Generic.List<DS_HistoryTickResultItem> Result { get; set; }

        public DS_HistoryTickResult() { }
        public DS_HistoryTickResult(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, AES_key, true);
            if (p != null)
            {
                System.Collections.Generic.List<byte[]> bl = Factory.GetBlockPackages(p);
                if (bl.Count > 0)
                    Request = new DS_HistoryRequest(bl[0]);

                Result = new System.Collections.Generic.List<DS_HistoryTickResultItem>();
                if (bl.Count > 1)
                {
                    bl = Factory.GetBlockPackages(bl[1]);
                    foreach (var item in bl)
                        Result.Add(new DS_HistoryTickResultItem(item));
                }
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            data = BytesWriter.InsertBytes(Request.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_HistoryTickResultItem>(this.Result), data);
            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }
        public override string[] GetCsvLines()
        {
            return GetCsvLines(this.Result);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_HistoryTickResultItem : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.HistoryTickResultItem;
            }
        }
        public override string RefState
        {
            get;
        }

        public System.DateTime LastTradeTime { get; set; }
        public double LastTradePrice { get; set; }

        public int QuotationLot { get; set; }

        public int TradedQty { get; set; }

        public int OpenInterest { get; set; }

        public double BuyPrice { get; set; }

        public int BuyQty { get; set; }

        public double SellPrice { get; set; }

        public int SellQty { get; set; }

        public DS_HistoryTickResultItem() { }
        public DS_HistoryTickResultItem(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (p != null)
            {
                BytesReader r = new BytesReader(p);
                this.LastTradeTime = Factory.ParseDateSpec(r.GetString());
                this.LastTradePrice = r.GetDouble();
                this.QuotationLot = r.GetInt32();
                this.TradedQty = r.GetInt32();
                this.OpenInterest = r.GetInt32();
                this.BuyPrice = r.GetDouble();
                this.BuyQty = r.GetInt32();
                this.SellPrice = r.GetDouble();
                this.SellQty = r.GetInt32();
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter w = new BytesWriter();
            w.SetData(this.LastTradeTime.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            w.SetData(this.LastTradePrice);
            w.SetData(this.QuotationLot);
            w.SetData(this.TradedQty);
            w.SetData(this.OpenInterest);
            w.SetData(this.BuyPrice);
            w.SetData(this.BuyQty);
            w.SetData(this.SellPrice);
            w.SetData(this.SellQty);
            return Factory.CompletePacket(this.MsgID, w.GetBytes(),AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
            lst.Add(string.Join(",", "LastTradeTime", "LastTradePrice", "QuotationLot", "TradedQty", "OpenInterest", "BuyPrice", "BuyQty", "SellPrice", "SellQty"));
            lst.Add(string.Join(",", this.LastTradeTime.ToString(Factory.DATETIME_MASK, _culture), this.LastTradePrice.ToString(_culture), this.QuotationLot, this.TradedQty, this.OpenInterest, this.BuyPrice.ToString(_culture), this.BuyQty, this.SellPrice.ToString(_culture), this.SellQty));
            return lst.ToArray();
        }
    }

    /// <summary>
    /// Last Instrument SnapShot
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_SnapshotRequest : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.SnapshotRequest;
            }
        }

        public override string RefState
        {
            get
            {
                string s = "SNAPSHOT:"
                                + this.Exchange
                                + this.Periodicity.ToString()
                                + this.Period.ToString()
                                + "LM" + this.Delay.ToString();
                if (this.Instruments != null)
                {
                    System.Collections.Generic.List<string> _vars = this.Instruments.Select(x => x.Value).ToList();
                    if (_vars.Count > 0)
                    {
                        string instruments = String.Join(" ", _vars.Select(x => x.ToString()));
                        s += instruments;
                    }
                }
                s += this.IsShortIdentifiers.ToString();
                return s.ToUpper();
            }
        }

        public string Exchange { get; set; }

        public DataStream.PeriodicityType Periodicity { get; set; }

        private int _period;
        /// <summary>
        /// Periyot
        /// </summary>
        public int Period
        {
            get
            {
                return _period;
            }
            set
            {
                _period = value > 0 ? value : 1;
            }
        }

        public int Delay { get; set; }

        public System.Collections.Generic.List<DS_StringType> Instruments { get; set; }

        public bool IsShortIdentifiers { get; set; }

        public DS_SnapshotRequest() { }
        public DS_SnapshotRequest(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value,AES_key, true);
            if (p != null)
            {
                System.Collections.Generic.List<byte[]> bl = Factory.GetBlockPackages(p);
                if (bl.Count > 0)
                {
                    BytesReader r = new BytesReader(Factory.SimplesGetBody(bl[0]));
                    this.Exchange = r.GetString();
                    this.Periodicity = (DataStream.PeriodicityType)r.GetByte();
                    this.Period = r.GetInt32();
                    this.Delay = r.GetInt32();
                }

                this.Instruments = new System.Collections.Generic.List<DS_StringType>();
                if (bl.Count > 1)
                {
                    var bl2 = Factory.GetBlockPackages(bl[1]);
                    foreach (var item in bl2)
                        this.Instruments.Add(new DS_StringType(item));
                }

                if (bl.Count > 2)
                {
                    BytesReader r = new BytesReader(Factory.SimplesGetBody(bl[2]));
                    this.IsShortIdentifiers = r.GetBool();
                }
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];

            BytesWriter w = new BytesWriter();
            w.SetData(this.Exchange);
            w.SetData((byte)this.Periodicity);
            w.SetData(this.Period);
            w.SetData(this.Delay);
            data = BytesWriter.InsertBytes(Factory.SimplesGetBytes(w.GetBytes()), data);

            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(this.Instruments), data);

            BytesWriter w2 = new BytesWriter();
            w2.SetData(this.IsShortIdentifiers);
            data = BytesWriter.InsertBytes(Factory.SimplesGetBytes(w2.GetBytes()), data);

            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }
    }

    /// <summary>
    /// Last Instrument SnapShot
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_SnapshotResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.SnapshotResult;
            }
        }
        internal DS_StringType RequestRef { get; set; }
        public override string RefState
        {
            get
            {
                if (this.RequestRef == null)
                    return string.Empty;

                return this.RequestRef.Value;
            }
        }

        public System.Collections.Generic.List<DS_SnapshotResultItem> Result { get; set; }
        public DS_SnapshotRequest Request { get; set; }
        public DS_SnapshotResult() { }
        public DS_SnapshotResult(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value,AES_key, true);
            if (p != null)
            {
                System.Collections.Generic.List<byte[]> bl = Factory.GetBlockPackages(p);
                if (bl.Count > 0)
                    this.RequestRef = new DS_StringType(bl[0]);

                this.Result = new System.Collections.Generic.List<DS_SnapshotResultItem>();
                if (bl.Count > 1)
                {
                    foreach (var item in Factory.GetBlockPackages(bl[1]))
                        this.Result.Add(new DS_SnapshotResultItem(item));
                }

                if(bl.Count > 2)
                {
                    this.Request = new DS_SnapshotRequest(bl[2]);
                }
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            data = BytesWriter.InsertBytes(this.RequestRef.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_SnapshotResultItem>(this.Result), data);
            data = BytesWriter.InsertBytes(this.Request.GetBytes(),data);
            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }

        public override string[] GetCsvLines()
        {
            return GetCsvLines(this.Result);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_ExchangeSnapshotRequest : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.ExchangeSnapshotRequest;
            }
        }
        public override string RefState
        {
            get
            {
                return ("EXCHANGESNAPSHOT:"
                    + this.Exchange
                    + this.Periodicity.ToString()
                    + this.Period.ToString()
                    + this.InstrumentType
                    + this.From.Ticks.ToString()
                    + this.To.Ticks.ToString()
                    + this.NonTraded.ToString()
                    + string.Join(" ", this.Limitations ?? new System.Collections.Generic.List<string>())).ToUpper();
            }
        }
        public string Exchange { get; set; }
        public PeriodicityType Periodicity { get; set; }
        private int _period;
        /// <summary>
        /// Periyot
        /// </summary>
        public int Period
        {
            get
            {
                return _period;
            }
            set
            {
                _period = value > 0 ? value : 1;
            }
        }
        public string InstrumentType { get; set; }
        public System.DateTime From { get; set; }
        public System.DateTime To { get; set; }
        public bool NonTraded { get; set; }
        public string UserTag { get; set; }

        public System.Collections.Generic.List<string> Limitations { get; set; }

        public DS_ExchangeSnapshotRequest() { }
        public DS_ExchangeSnapshotRequest(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, null, false);
            if (p == null) return;
            BytesReader r = new BytesReader(p);
            this.Exchange = r.GetString();
            this.Periodicity = (PeriodicityType)r.GetByte();
            this.Period = r.GetInt32();
            this.InstrumentType = r.GetString();
            this.From = Factory.ParseDateSpec(r.GetString());
            this.To = Factory.ParseDateSpec(r.GetString());
            this.NonTraded = r.GetBool();
            this.UserTag = r.GetString();
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter w = new BytesWriter();
            w.SetData(this.Exchange);
            w.SetData((byte)this.Periodicity);
            w.SetData(this.Period);
            w.SetData(this.InstrumentType);
            w.SetData(this.From.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            w.SetData(this.To.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            w.SetData(this.NonTraded);
            w.SetData(this.UserTag);

            return Factory.CompletePacket(this.MsgID, w.GetBytes(), null, false);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_ExchangeSnapshotResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.ExchangeSnapshotResult;
            }
        }
        public override string RefState
        {
            get
            {
                if (Request == null)
                    return string.Empty;

                return Request.RefState;
            }
        }
        public DS_ExchangeSnapshotRequest Request { get; set; }
        public System.Collections.Generic.IEnumerable<DS_ExchangeSnapshotItem> Result { get; set; }
        public DS_ExchangeSnapshotResult() { }
        public DS_ExchangeSnapshotResult(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, null, true);
            if (p != null)
            {
                System.Collections.Generic.List<byte[]> bl = Factory.GetBlockPackages(p);
                if (bl.Count > 0)
                    this.Request = new DS_ExchangeSnapshotRequest(bl[0]);

                this.Result = new System.Collections.Generic.List<DS_ExchangeSnapshotItem>();
                if (bl.Count > 1)
                {
                    bl = Factory.GetBlockPackages(bl[1]);
                    this.Result = bl.Select(itm => new DS_ExchangeSnapshotItem(itm));
                }
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            data = BytesWriter.InsertBytes(Request.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_ExchangeSnapshotItem>(this.Result), data);
            return Factory.CompletePacket(this.MsgID, data, null, true);
        }
        public override string[] GetCsvLines()
        {
            return GetCsvLines(this.Result);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_ExchangeSnapshotAfterMarketRequest : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.ExchangeSnapshotAfterMarketRequest;
            }
        }
        public override string RefState
        {
            get
            {
                return ("EXCHANGESNAPSHOTAFTERMARKET:"
                    + this.Exchange
                    + this.Periodicity.ToString()
                    + this.Period.ToString()
                    + this.InstrumentType
                    + this.Date.Ticks.ToString()
                    + this.NonTraded.ToString()
                    + string.Join(" ", this.Limitations ?? new System.Collections.Generic.List<string>())).ToUpper();
            }
        }
        public string Exchange { get; set; }
        public PeriodicityType Periodicity { get; set; }
        private int _period;
        /// <summary>
        /// Periyot
        /// </summary>
        public int Period
        {
            get
            {
                return _period;
            }
            set
            {
                _period = value > 0 ? value : 1;
            }
        }
        public string InstrumentType { get; set; }
        public System.DateTime Date { get; set; }
        public bool NonTraded { get; set; }
        public string UserTag { get; set; }

        public System.Collections.Generic.List<string> Limitations { get; set; }

        public DS_ExchangeSnapshotAfterMarketRequest() { }
        public DS_ExchangeSnapshotAfterMarketRequest(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, null, false);
            if (p == null) return;
            BytesReader r = new BytesReader(p);
            this.Exchange = r.GetString();
            this.Periodicity = (PeriodicityType)r.GetByte();
            this.Period = r.GetInt32();
            this.InstrumentType = r.GetString();
            this.Date = Factory.ParseDateSpec(r.GetString());
            this.NonTraded = r.GetBool();
            this.UserTag = r.GetString();
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter w = new BytesWriter();
            w.SetData(this.Exchange);
            w.SetData((byte)this.Periodicity);
            w.SetData(this.Period);
            w.SetData(this.InstrumentType);
            w.SetData(this.Date.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            w.SetData(this.NonTraded);
            w.SetData(this.UserTag);

            return Factory.CompletePacket(this.MsgID, w.GetBytes(), null, false);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_ExchangeSnapshotAfterMarketResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.ExchangeSnapshotAfterMarketResult;
            }
        }
        public override string RefState
        {
            get
            {
                if (Request == null)
                    return string.Empty;

                return Request.RefState;
            }
        }
        public DS_ExchangeSnapshotAfterMarketRequest Request { get; set; }
        public System.Collections.Generic.IEnumerable<DS_ExchangeSnapshotItem> Result { get; set; }
        public DS_ExchangeSnapshotAfterMarketResult() { }
        public DS_ExchangeSnapshotAfterMarketResult(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, null, true);
            if (p != null)
            {
                System.Collections.Generic.List<byte[]> bl = Factory.GetBlockPackages(p);
                if (bl.Count > 0)
                    this.Request = new DS_ExchangeSnapshotAfterMarketRequest(bl[0]);

                this.Result = new System.Collections.Generic.List<DS_ExchangeSnapshotItem>();
                if (bl.Count > 1)
                {
                    bl = Factory.GetBlockPackages(bl[1]);
                    this.Result = bl.Select(itm => new DS_ExchangeSnapshotItem(itm));
                }
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            data = BytesWriter.InsertBytes(Request.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_ExchangeSnapshotItem>(this.Result), data);
            return Factory.CompletePacket(this.MsgID, data, null, true);
        }
        public override string[] GetCsvLines()
        {
            return GetCsvLines(this.Result);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_ExchangeSnapshotItem : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.ExchangeSnapshotItem;
            }
        }
        public override string RefState
        {
            get
            {
                return string.Empty;
            }
        }

        public System.DateTime LastTradeTime { get; set; }

        public System.Collections.Generic.IEnumerable<DS_SnapshotResultItem> Result { get; set; }
        public DS_ExchangeSnapshotItem() { }
        public DS_ExchangeSnapshotItem(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, null, true);
            if (p != null)
            {
                Result = new System.Collections.Generic.List<DS_SnapshotResultItem>();
                System.Collections.Generic.List<byte[]> bl = Factory.GetBlockPackages(p);
                
                if (bl.Count > 0)
                {
                    BytesReader r = new BytesReader(Factory.GetPacketBody(MsgID, bl[0]));
                    this.LastTradeTime = Factory.ParseDateSpec(r.GetString());
                }
                
                this.Result = new System.Collections.Generic.List<DS_SnapshotResultItem>();
                if (bl.Count > 1)
                {
                    bl = Factory.GetBlockPackages(bl[1]);
                    this.Result = bl.Select(itm => new DS_SnapshotResultItem(itm));
                }
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            BytesWriter w = new BytesWriter();
            w.SetData(this.LastTradeTime.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            data = BytesWriter.InsertBytes(Factory.CompletePacket(this.MsgID, w.GetBytes(), null, false), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_SnapshotResultItem>(this.Result), data);

            return Factory.CompletePacket(this.MsgID, data, null, true);
        }


        public override string[] GetCsvLines()
        {
            return GetCsvLines(this.Result);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_SnapshotResultItem : QueryBase
    {
        private string _instrumentIdentifier;

        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.SnapshotResultItem;
            }
        }
        public override string RefState
        {
            get
            {
                return string.Empty;
            }
        }
        public string InstrumentIdentifier
        {
            get
            {
                return _instrumentIdentifier;
            }
            set
            {
                _instrumentIdentifier = value.ToUpper();
            }
        }

        public string Exchange { get; set; }

        public System.DateTime LastTradeTime { get; set; }

        public int TradedQty { get; set; }

        public int OpenInterest { get; set; }

        public double Open { get; set; }

        public double High { get; set; }

        public double Low { get; set; }

        public double Close { get; set; }

        /// <summary>
        /// Geri adım yapılmış Enstürman IDsi
        /// </summary>
        public string BackadjustedInstrumentIdentifier { get; internal set; }

        public string TokenNumber { get; set; }
        public DS_SnapshotResultItem() { }
        public DS_SnapshotResultItem(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, null, false);
            if (p != null)
            {
                BytesReader r = new BytesReader(p);
                this.InstrumentIdentifier = r.GetString();
                this.Exchange = r.GetString();
                this.LastTradeTime = Factory.ParseDateSpec(r.GetString());
                this.TradedQty = r.GetInt32();
                this.OpenInterest = r.GetInt32();
                this.Open = r.GetDouble();
                this.High = r.GetDouble();
                this.Low = r.GetDouble();
                this.Close = r.GetDouble();
                this.BackadjustedInstrumentIdentifier = r.GetString();
                this.TokenNumber = r.GetString();
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter w = new BytesWriter();
            w.SetData(this.InstrumentIdentifier);
            w.SetData(this.Exchange);
            w.SetData(this.LastTradeTime.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            w.SetData(this.TradedQty);
            w.SetData(this.OpenInterest);
            w.SetData(this.Open);
            w.SetData(this.High);
            w.SetData(this.Low);
            w.SetData(this.Close);
            w.SetData(this.BackadjustedInstrumentIdentifier);
            w.SetData(this.TokenNumber);
            return Factory.CompletePacket(this.MsgID, w.GetBytes(), null, false);
        }


        public override string[] GetCsvLines()
        {
            System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
            lst.Add(string.Join(",", "InstrumentIdentifier", "Exchange",
                "LastTradeTime", "TradedQty", "OpenInterest", "Open", "High", "Low", "Close", "BackadjustedInstrumentIdentifier", "TokenNumber"));
            lst.Add(string.Join(",", this.InstrumentIdentifier, this.Exchange, this.LastTradeTime.ToString(Factory.DATETIME_MASK, _culture),
                this.TradedQty, this.OpenInterest, this.Open.ToString(_culture), this.High.ToString(_culture), this.Low.ToString(_culture), this.Close.ToString(_culture),
                this.BackadjustedInstrumentIdentifier, this.TokenNumber));
            return lst.ToArray();
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_ExchangesRequest : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.ExchangesRequest;
            }
        }
        public override string RefState
        {
            get
            {
                return "EXCHANGES";
            }
        }

        public DS_ExchangesRequest() { }
        public DS_ExchangesRequest(byte[] value, byte[] AES_key = null)
        {
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter w = new BytesWriter();
            return Factory.CompletePacket(this.MsgID, w.GetBytes(), AES_key, false);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_ExchangesResult : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.ExchangesResult;
            }
        }
        public override string RefState
        {
            get
            {
                return "EXCHANGES";
            }
        }

        public System.Collections.Generic.List<DS_StringType> Result { get; set; }
        public DS_ExchangesResult() { }
        public DS_ExchangesResult(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value, AES_key, true);
            if (p != null)
            {
                System.Collections.Generic.List<byte[]> bl = Factory.GetBlockPackages(p);
                this.Result = new System.Collections.Generic.List<DS_StringType>();
                if (bl.Count > 0)
                {
                    bl = Factory.GetBlockPackages(bl[0]);
                    foreach (var item in bl)
                        this.Result.Add(new DS_StringType(item));
                }
            }
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(this.Result), data);
            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }
        public override string[] GetCsvLines()
        {
            System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
            lst.Add(string.Join(",", "Exchange"));
            if (this.Result != null)
                foreach (DS_StringType item in this.Result)
                    lst.Add(string.Join(",", item.Value));
            return lst.ToArray();
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_LastExchangeMessagesRequest : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.LastExchangeMessagesRequest;
            }
        }

        public override string RefState
        {
            get
            {
                return "LASTEXCHANGEMESSAGES-" + this.Exchange.ToUpper();
            }
        }

        public string Exchange { get; set; }

        public string UserTag { get; set; }

        public DS_LastExchangeMessagesRequest() { }
        public DS_LastExchangeMessagesRequest(byte[] value, byte[] AES_key = null)
        {
            byte[] p = Factory.GetPacketBody(MsgID, value,AES_key, false);
            if (p != null)
            {
                BytesReader r = new BytesReader(p);
                this.Exchange = r.GetString();
                this.UserTag = r.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter w = new BytesWriter();
            w.SetData(this.Exchange);
            w.SetData(this.UserTag);
            return Factory.CompletePacket(this.MsgID, w.GetBytes(),AES_key, false);
        }
    }
    #endregion
}
#endif
