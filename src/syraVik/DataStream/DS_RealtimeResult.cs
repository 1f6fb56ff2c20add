/*
 * Holds one realtime quote for an instrument and converts it between a packet and properties. The
 * constructor reads fields in exactly the order GetBytes writes them: identifiers, the two times
 * as text, prices and quantities, then the pre-open flag, the back-adjusted identifier and the
 * change figures. RefState keys the quote by exchange and instrument only. GetCsvLines exports the
 * same fields as a header row and a data row.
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
    public class DS_RealtimeResult : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeResult; } }
        /// <summary>
        /// The whole key is uppercased, so Exchange "nse" and identifier "abc" give
        /// "REALTIMESUBSCRIPTION:NSEABC". Every quote for the same instrument shares this key.
        /// </summary>
        public override string RefState { get { return ("RealtimeSubscription:" + Exchange + InstrumentIdentifier).ToUpper(); } }

        string _instrumentIdentifier;

        public string Exchange { get; set; }
        /// <summary>
        /// ToUpper is called on the value directly, so assigning null throws
        /// NullReferenceException. Other values are stored uppercased.
        /// </summary>
        public string InstrumentIdentifier { get { return _instrumentIdentifier; } set { _instrumentIdentifier = value.ToUpper(); } }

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
        /// The setter is internal, so outside this assembly the value can only come from the packet
        /// constructor.
        /// </summary>
        public string BackadjustedInstrumentIdentifier { get; internal set; }
        /// <summary>
        /// The Price Change
        /// </summary>
        public double PriceChange { get; set; }
        /// <summary>
        /// The Price Change Percentage
        /// </summary>
        public double PriceChangePercentage { get; set; }
        /// <summary>
        /// The Open Interest Change
        /// </summary>
        public int OpenInterestChange { get; set; }
        public DS_RealtimeResult() { }
        public DS_RealtimeResult(Byte[] value, Byte[] AES_key = null)
        {
            Byte[] data = Factory.GetPacketBody(MsgID, value, AES_key);
            // If GetPacketBody returns null, no field is read and all properties keep their
            // defaults.
            if (data != null)
            {
                BytesReader br = new BytesReader(data);
                Exchange = br.GetString();
                // This goes through the property setter, so the stored identifier is uppercase
                // even if the packet carried lowercase.
                InstrumentIdentifier = br.GetString();
                
                // Times are stored as strings in Factory.DATETIME_MASK form. They are written with
                // the invariant culture and turned back into DateTime by ParseDateSpec.
                LastTradeTime = Factory.ParseDateSpec(br.GetString());
                ServerTime = Factory.ParseDateSpec(br.GetString());

                // Prices are doubles and quantities are Int32. Each Get call must match the
                // SetData type used at the same position in GetBytes, or every later field is
                // misread.
                AverageTradedPrice = br.GetDouble();
                BuyPrice = br.GetDouble();
                BuyQty = br.GetInt32();
                Close = br.GetDouble();
                High = br.GetDouble();
                Low = br.GetDouble();
                LastTradePrice = br.GetDouble();
                LastTradeQty = br.GetInt32();
                Open = br.GetDouble();
                OpenInterest = br.GetInt32();
                QuotationLot = br.GetDouble();
                SellPrice = br.GetDouble();
                SellQty = br.GetInt32();
                TotalQtyTraded = br.GetInt32();
                Value = br.GetDouble();

                // These five fields come after Value in both the reader and GetBytes. A new field
                // must be added at the same point in both.
                PreOpen = br.GetBool();
                BackadjustedInstrumentIdentifier = br.GetString();
                PriceChange = br.GetDouble();
                PriceChangePercentage = br.GetDouble();
                OpenInterestChange = br.GetInt32();
            }
            
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter bw = new BytesWriter();
            bw.SetData(Exchange);
            bw.SetData(InstrumentIdentifier);
            
            bw.SetData(LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            bw.SetData(ServerTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));

            bw.SetData(AverageTradedPrice);
            bw.SetData(BuyPrice);
            bw.SetData(BuyQty);
            bw.SetData(Close);
            bw.SetData(High);
            bw.SetData(Low);
            bw.SetData(LastTradePrice);
            bw.SetData(LastTradeQty);
            bw.SetData(Open);
            bw.SetData(OpenInterest);
            bw.SetData(QuotationLot);
            bw.SetData(SellPrice);
            bw.SetData(SellQty);
            bw.SetData(TotalQtyTraded);
            bw.SetData(Value);

            bw.SetData(PreOpen);
            bw.SetData(BackadjustedInstrumentIdentifier);

            bw.SetData(PriceChange);
            bw.SetData(PriceChangePercentage);
            bw.SetData(OpenInterestChange);

            return Factory.CompletePacket(MsgID, bw.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            List<string> lines = new List<string>();
            // Header names are positional and must stay aligned with the data row's values. Ints
            // and bools in the row are converted by String.Join through ToString, and dates use
            // the invariant culture.
            lines.Add(String.Join(",", new[] { "Exchange", "InstrumentIdentifier", "LastTradeTime", "ServerTime", "AverageTradedPrice", "BuyPrice", "BuyQty", "Close", "High", "Low", "LastTradePrice", "LastTradeQty", "Open", "OpenInterest", "QuotationLot", "SellPrice", "SellQty", "TotalQtyTraded", "Value", "PreOpen", "BackadjustedInstrumentIdentifier", "PriceChange", "PriceChangePercentage", "OpenInterestChange" }));               //title
            // Doubles are formatted with _culture, so a decimal comma cannot split a value into two
            // columns.
            lines.Add(String.Join(",", new object[] { Exchange, InstrumentIdentifier, LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture), ServerTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture), AverageTradedPrice.ToString(_culture), BuyPrice.ToString(_culture), BuyQty, Close.ToString(_culture), High.ToString(_culture), Low.ToString(_culture), LastTradePrice.ToString(_culture), LastTradeQty, Open.ToString(_culture), OpenInterest, QuotationLot.ToString(_culture), SellPrice.ToString(_culture), SellQty, TotalQtyTraded, Value.ToString(_culture), PreOpen, BackadjustedInstrumentIdentifier, PriceChange.ToString(_culture), PriceChangePercentage.ToString(_culture), OpenInterestChange }));    //data

            return lines.ToArray();
        }
    }
}
