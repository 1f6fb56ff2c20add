/*
 * Defines the option Greeks chain request, one quote-with-Greeks item, and the reply that lists
 * those items, and converts each to and from a packet through Factory. The request body is five
 * strings in a fixed order. An item is a long flat record of strings, quote numbers, a flag, the
 * delay and sixteen Greeks, read by BytesReader and written back in the same order by GetBytes.
 * The reply keeps a reference text in its first block and a nested block of item packets in its
 * second. Its CSV comes from handing those items to the base helper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace syraVik.DataStream
{
    //Request Message

    [ComVisible(false)]
    public class DS_OptionGreeksChainWithQuoteRequest : QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.OptionGreeksChainWithQuoteRequest; }
        }

        public override string RefState
        {
            get
            {
                // Fields run together without separators, and null strings print as empty. For
                // example, exchange "nse", product "abc", expiry "e1", type "pe", strike "50" and
                // delay 2 give "OPTIONGREEKSCHAINLASTREALTIME:NSEABCE1PE502".
                return (string.Format("OPTIONGREEKSCHAINLASTREALTIME:{0}{1}{2}{3}{4}{5}", this.Exchange, this.Product, this.Expiry, this.OptionType, this.StrikePrice, this.Delay)).ToUpper();
            }
        }

        public int Delay { get; set; }

        public string Exchange { get; set; }

        public string Product { get; set; }

        public string Expiry { get; set; }

        public string OptionType { get; set; }

        public string StrikePrice { get; set; }

        public DS_OptionGreeksChainWithQuoteRequest()
            : base()
        {

        }

        /// <summary>
        /// Leaves all five strings null when GetPacketBody returns null.
        /// </summary>
        public DS_OptionGreeksChainWithQuoteRequest(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            if (reqBody != null)
            {
                // The five strings must be read in the order GetBytes writes them. Delay is not
                // part of the body.
                var reader = new BytesReader(reqBody);
                this.Exchange = reader.GetString();
                this.Product = reader.GetString();
                this.Expiry = reader.GetString();
                this.OptionType = reader.GetString();
                this.StrikePrice = reader.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(this.Exchange);
            writer.SetData(this.Product);
            writer.SetData(this.Expiry);
            writer.SetData(this.OptionType);
            writer.SetData(this.StrikePrice);
            return Factory.CompletePacket(this.MsgID, writer.GetBytes(), AES_key, true);
        }
    }

    //Response Message

    [ComVisible(false)]
    public class DS_OptionGreeksChainWithQuoteResult : QueryBase
    {
        /// <summary>
        /// Prints up to two decimals with trailing zeros dropped. For example, 0.126 prints as
        /// "0.13", 4.10 as "4.1" and 7.0 as "7".
        /// </summary>
        const string _numFormat = "0.##";

        public override byte MsgID
        {
            // Each item is framed and decoded under the LastQuoteResult id, not under the id of
            // the chain reply that contains it.
            get { return (byte)Factory.MsgID.LastQuoteResult; }
        }

        public override string RefState
        {
            // For example, Exchange "nse", InstrumentIdentifier "abc" and Delay 0 give
            // "OPTIONGREEKSCHAINLASTREALTIME:NSEABCLM0".
            get { return (string.Format("OPTIONGREEKSCHAINLASTREALTIME:{0}{1}{2}{3}", Exchange, InstrumentIdentifier, "LM", Delay)).ToUpper(); }
        }

        public int Delay { get; set; }

        public string Exchange { get; set; }
        public string InstrumentIdentifier { get; set; }
        public DateTime LastTradeTime { get; set; }
        public double BuyPrice { get; set; }
        public double LastTradePrice { get; set; }
        public double SellPrice { get; set; }
        public double AverageTradedPrice { get; set; }
        public int BuyQty { get; set; }
        public double Close { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public int LastTradeQty { get; set; }
        public double Open { get; set; }
        public int OpenInterest { get; set; }
        public double QuotationLot { get; set; }
        public int SellQty { get; set; }
        public int TotalQtyTraded { get; set; }
        public double Value { get; set; }
        public bool PreOpen { get; set; }
        public double PriceChange { get; set; }
        public double PriceChangePercentage { get; set; }
        public int OpenInterestChange { get; set; }
        public double IV { get; set; }
        public double Delta { get; set; }
        public double Theta { get; set; }
        public double Vega { get; set; }
        public double Gamma { get; set; }
        public double IVVwap { get; set; }
        public double Vanna { get; set; }
        public double Charm { get; set; }
        public double Speed { get; set; }
        public double Zomma { get; set; }
        public double Color { get; set; }
        public double Volga { get; set; }
        public double Veta { get; set; }
        public double ThetaGammaRatio { get; set; }
        public double ThetaVegaRatio { get; set; }
        public double DTR { get; set; }

        public DS_OptionGreeksChainWithQuoteResult()
            : base()
        {
            
        }

        public DS_OptionGreeksChainWithQuoteResult(byte[] value, byte[] AES_key = null)
            : base()
        {
            // Decoded with Factory's default framing arguments, matching the two-argument
            // CompletePacket call in GetBytes.
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, null);
            if (reqBody != null)
            {
                // Exchange comes first in this record, unlike the single Greeks reply, which
                // starts with Token.
                var reader = new BytesReader(reqBody);
                this.Exchange = reader.GetString();
                this.InstrumentIdentifier = reader.GetString();
                // The time arrives as text; GetBytes writes it as Factory.DATETIME_MASK in the
                // invariant culture, for example "3/7/2024 2:05:09 PM".
                this.LastTradeTime = Factory.ParseDateSpec(reader.GetString());
                // The wire order differs from the property order: AverageTradedPrice comes first.
                // The int32 fields BuyQty, LastTradeQty, OpenInterest, SellQty and TotalQtyTraded
                // sit between doubles, so reading one with the wrong width shifts every later
                // value.
                this.AverageTradedPrice = reader.GetDouble();
                this.BuyPrice = reader.GetDouble();
                this.BuyQty = reader.GetInt32();
                this.Close = reader.GetDouble();
                this.High = reader.GetDouble();
                this.Low = reader.GetDouble();
                this.LastTradePrice = reader.GetDouble();
                this.LastTradeQty = reader.GetInt32();
                this.Open = reader.GetDouble();
                this.OpenInterest = reader.GetInt32();
                this.QuotationLot = reader.GetDouble();
                this.SellPrice = reader.GetDouble();
                this.SellQty = reader.GetInt32();
                this.TotalQtyTraded = reader.GetInt32();
                this.Value = reader.GetDouble();
                // PreOpen, then Delay as an int32, then the three change fields follow the quote
                // values and come before the sixteen Greeks.
                this.PreOpen = reader.GetBool();
                Delay = reader.GetInt32();
                PriceChange = reader.GetDouble();
                PriceChangePercentage = reader.GetDouble();
                OpenInterestChange = reader.GetInt32();
                IV = reader.GetDouble();
                Delta = reader.GetDouble();
                Theta = reader.GetDouble();
                Vega = reader.GetDouble();
                Gamma = reader.GetDouble();
                IVVwap = reader.GetDouble();
                Vanna = reader.GetDouble();
                Charm = reader.GetDouble();
                Speed = reader.GetDouble();
                Zomma = reader.GetDouble();
                Color = reader.GetDouble();
                Volga = reader.GetDouble();
                Veta = reader.GetDouble();
                ThetaGammaRatio = reader.GetDouble();
                ThetaVegaRatio = reader.GetDouble();
                DTR = reader.GetDouble();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(Exchange);
            writer.SetData(InstrumentIdentifier);
            // Every SetData call here must match the constructor's read, one for one, in position
            // and in type.
            writer.SetData(LastTradeTime.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            writer.SetData(AverageTradedPrice);
            writer.SetData(BuyPrice);
            writer.SetData(BuyQty);
            writer.SetData(Close);
            writer.SetData(High);
            writer.SetData(Low);
            writer.SetData(LastTradePrice);
            writer.SetData(LastTradeQty);
            writer.SetData(Open);
            writer.SetData(OpenInterest);
            writer.SetData(QuotationLot);
            writer.SetData(SellPrice);
            writer.SetData(SellQty);
            writer.SetData(TotalQtyTraded);
            writer.SetData(Value);
            writer.SetData(PreOpen);
            writer.SetData(Delay);
            writer.SetData(PriceChange);
            writer.SetData(PriceChangePercentage);
            writer.SetData(OpenInterestChange);
            // The sixteen Greeks close the record, in the same order as in the single Greeks
            // reply.
            writer.SetData(IV);
            writer.SetData(Delta);
            writer.SetData(Theta);
            writer.SetData(Vega);
            writer.SetData(Gamma);
            writer.SetData(IVVwap);
            writer.SetData(Vanna);
            writer.SetData(Charm);
            writer.SetData(Speed);
            writer.SetData(Zomma);
            writer.SetData(Color);
            writer.SetData(Volga);
            writer.SetData(Veta);
            writer.SetData(ThetaGammaRatio);
            writer.SetData(ThetaVegaRatio);
            writer.SetData(DTR);
            return Factory.CompletePacket(this.MsgID, writer.GetBytes());
        }

        public override string[] GetCsvLines()
        {
            var toReturn = new List<string>();
            // The CSV has its own column order: LastTradePrice and LastTradeQty come before Low,
            // PreOpen comes before QuotationLot, and Delay is left out. Header and row each hold
            // thirty-eight columns and must change together.
            toReturn.Add(string.Join(",", "Exchange", "InstrumentIdentifier", "LastTradeTime", "AverageTradedPrice", "BuyPrice", "BuyQty", "Close", "High", "LastTradePrice", "LastTradeQty", "Low", "Open", "OpenInterest",
                "PreOpen", "QuotationLot", "SellPrice", "SellQty", "TotalQtyTraded", "Value", "PriceChange", "PriceChangePercentage", "OpenInterestChange", "IV", "Delta", "Theta", "Vega", "Gamma", "IVVwap", "Vanna",
                "Charm", "Speed", "Zomma", "Color", "Volga", "Veta", "ThetaGammaRatio", "ThetaVegaRatio", "DTR"));

            // Integer fields are printed with their default ToString, PreOpen as lowercase "true"
            // or "false", and doubles through _numFormat in the base _culture.
            toReturn.Add(string.Join(",", Exchange, InstrumentIdentifier, LastTradeTime.ToString(Factory.DATETIME_MASK, _culture), AverageTradedPrice.ToString(_numFormat, _culture), BuyPrice.ToString(_numFormat, _culture), BuyQty,
                Close.ToString(_numFormat, _culture), High.ToString(_numFormat, _culture), LastTradePrice.ToString(_numFormat, _culture), LastTradeQty, Low.ToString(_numFormat, _culture), Open.ToString(_numFormat, _culture), OpenInterest, PreOpen.ToString().ToLower(), QuotationLot.ToString(_numFormat, _culture), SellPrice.ToString(_numFormat, _culture),
                SellQty, TotalQtyTraded, Value.ToString(_numFormat, _culture), PriceChange.ToString(_numFormat, _culture), PriceChangePercentage.ToString(_numFormat, _culture), OpenInterestChange, IV.ToString(_numFormat, _culture), Delta.ToString(_numFormat, _culture), Theta.ToString(_numFormat, _culture), Vega.ToString(_numFormat, _culture), Gamma.ToString(_numFormat, _culture), IVVwap.ToString(_numFormat, _culture), Vanna.ToString(_numFormat, _culture),
                Charm.ToString(_numFormat, _culture), Speed.ToString(_numFormat, _culture), Zomma.ToString(_numFormat, _culture), Color.ToString(_numFormat, _culture), Volga.ToString(_numFormat, _culture), Veta.ToString(_numFormat, _culture), ThetaGammaRatio.ToString(_numFormat, _culture), ThetaVegaRatio.ToString(_numFormat, _culture), DTR.ToString(_numFormat, _culture)));

            // Returns two lines: the header, then this item's values.
            return toReturn.ToArray();
        }
    }

    [ComVisible(false)]
    public class DS_LastQuoteOptionGreeksChainResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.OptionGreeksChainWithQuoteResult; }
        }

        public DS_StringType RequestRef { get; set; }

        public override string RefState
        {
            get
            {
                // Returns empty text when no reference block was decoded.
                if (RequestRef == null)
                {
                    return string.Empty;
                }

                return RequestRef.Value;
            }
        }

        /// <summary>
        /// Holds the decoded items. It stays null after the parameterless constructor or when no
        /// body could be read.
        /// </summary>
        public List<DS_OptionGreeksChainWithQuoteResult> Result { get; set; }

        public DS_LastQuoteOptionGreeksChainResult()
            : base()
        {
            
        }

        public DS_LastQuoteOptionGreeksChainResult(byte[] value, byte[] AES_key = null)
            : base()
        {
            // Uses the same Factory arguments as the CompletePacket call in GetBytes, so a
            // serialized reply decodes back the same way.
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, null, true);
            if (reqBody != null)
            {
                var blocks = Factory.GetBlockPackages(reqBody);

                if (blocks.Count > 0)
                {
                    RequestRef = new DS_StringType(blocks[0]);
                }

                // An empty Result is kept when there is no second block, and the early return ends
                // decoding there.
                Result = new List<DS_OptionGreeksChainWithQuoteResult>();
                if (blocks.Count <= 1) return;

                // blocks[1] holds one nested block per item, each a full item packet for
                // DS_OptionGreeksChainWithQuoteResult's constructor.
                blocks = Factory.GetBlockPackages(blocks[1]);
                foreach (var itm in blocks)
                {
                    Result.Add(new DS_OptionGreeksChainWithQuoteResult(itm));
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {

            byte[] data = new byte[0];
            // RequestRef must be set, because its GetBytes is called directly.
            data = BytesWriter.InsertBytes(RequestRef.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_OptionGreeksChainWithQuoteResult>(Result), data);

            return Factory.CompletePacket(this.MsgID, data, null, true);
        }

        public override string[] GetCsvLines()
        {
            // Passes the item list to the base helper rather than writing rows here.
            return GetCsvLines(Result);
        }
    }
}
