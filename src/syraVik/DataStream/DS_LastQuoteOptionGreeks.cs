/*
 * Describes option Greeks requests and replies, for one token or for a list of tokens on one
 * exchange, and converts each to and from a packet through Factory. A single reply is a flat
 * sequence read by BytesReader: two strings, a time string and sixteen doubles, which GetBytes
 * writes in the same order. The list reply wraps single replies as nested blocks after a reference
 * block. Both replies can render themselves as CSV, the list one through the base helper. The
 * single request and the single reply build the same RefState text from exchange, token and delay.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_LastQuoteOptionGreeksRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteOptionGreeksRequest; }
        }

        public override string RefState
        {
            // For example, Exchange "nse", Token "123" and Delay 5 give
            // "LASTREALTIMEGREEKS:NSE123LM5". A null Exchange or Token is concatenated as empty.
            get { return (("LastRealTimeGreeks:" + Exchange + Token + "LM" + Delay.ToString())).ToUpper(); }
        }

        public int Delay { get; set; }

        public string Exchange { get; set; }

        public string Token { get; set; }

        public DS_LastQuoteOptionGreeksRequest()
            : base()
        {

        }

        public DS_LastQuoteOptionGreeksRequest(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            if (reqBody != null)
            {
                // Only Exchange and Token travel in the body, read in the order GetBytes writes
                // them.
                var reader = new BytesReader(reqBody);
                this.Exchange = reader.GetString();
                this.Token = reader.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(Exchange);
            writer.SetData(Token);
            
            return Factory.CompletePacket(this.MsgID, writer.GetBytes(), AES_key, true);
        }
    }

    [ComVisible(false)]
    public class DS_LastQuoteOptionGreeksResult : QueryBase
    {
        /// <summary>
        /// Prints at most two decimals and drops trailing zeros. For example, 0.126 becomes "0.13",
        /// 2.50 becomes "2.5" and 3.0 becomes "3".
        /// </summary>
        const string _numFormat = "0.##";

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteOptionGreeksResult; }
        }

        public int Delay { get; set; }

        public override string RefState
        {
            // Uses the same formula as DS_LastQuoteOptionGreeksRequest.RefState, so a reply with
            // equal Exchange, Token and Delay yields the same text as its request.
            get { return (("LastRealTimeGreeks:" + Exchange + Token + "LM" + Delay.ToString())).ToUpper(); }
        }

        public string Exchange { get; set; }

        public string Token { get; set; }

        public DateTime Timestamp { get; set; }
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

        public DS_LastQuoteOptionGreeksResult()
            : base()
        {

        }

        public DS_LastQuoteOptionGreeksResult(byte[] value, byte[] AES_key = null)
            : base()
        {
            // Decoded with Factory's default arguments, the same form GetBytes uses to complete
            // the packet.
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value);
            if (reqBody != null)
            {
                var reader = new BytesReader(reqBody);
                // Token is read before Exchange here, the reverse of the request body, and
                // GetBytes writes them in this same order.
                this.Token = reader.GetString();
                this.Exchange = reader.GetString();
                // The time text must match what ParseDateSpec accepts; GetBytes writes it as
                // Factory.DATETIME_MASK in the invariant culture.
                this.Timestamp = Factory.ParseDateSpec(reader.GetString());
                // The sixteen doubles are positional. Adding, removing or reordering one needs the
                // matching change in GetBytes, or every later value shifts.
                this.IV = reader.GetDouble();
                this.Delta = reader.GetDouble();
                this.Theta = reader.GetDouble();
                this.Vega = reader.GetDouble();
                this.Gamma = reader.GetDouble();
                this.IVVwap = reader.GetDouble();
                this.Vanna = reader.GetDouble();
                this.Charm = reader.GetDouble();
                this.Speed = reader.GetDouble();
                this.Zomma = reader.GetDouble();
                this.Color = reader.GetDouble();
                this.Volga = reader.GetDouble();
                this.Veta = reader.GetDouble();
                this.ThetaGammaRatio = reader.GetDouble();
                this.ThetaVegaRatio = reader.GetDouble();
                this.DTR = reader.GetDouble();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(Token);
            writer.SetData(Exchange);
            writer.SetData(Timestamp.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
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
            // The header and the data row both have nineteen columns in the same order, so
            // changing one list needs the same change in the other.
            toReturn.Add(string.Join(",", "Exchange", "Token", "Timestamp", "IV", "Delta", "Theta", "Vega", "Gamma", "IVVwap", "Vanna", "Charm", "Speed", "Zomma", "Color", "Volga", "Veta", "ThetaGammaRatio", "ThetaVegaRatio", "DTR"));

            // Numbers use _numFormat with the base _culture, and the time uses
            // Factory.DATETIME_MASK in that culture. The CSV text can therefore differ from the
            // invariant form written to the wire.
            toReturn.Add(string.Join(",", Exchange, Token, Timestamp.ToString(Factory.DATETIME_MASK, _culture), IV.ToString(_numFormat, _culture), Delta.ToString(_numFormat, _culture), Theta.ToString(_numFormat, _culture), Vega.ToString(_numFormat, _culture), Gamma.ToString(_numFormat, _culture), IVVwap.ToString(_numFormat, _culture), Vanna.ToString(_numFormat, _culture),
                Charm.ToString(_numFormat, _culture), Speed.ToString(_numFormat, _culture), Zomma.ToString(_numFormat, _culture), Color.ToString(_numFormat, _culture), Volga.ToString(_numFormat, _culture), Veta.ToString(_numFormat, _culture), ThetaGammaRatio.ToString(_numFormat, _culture), ThetaVegaRatio.ToString(_numFormat, _culture), DTR.ToString(_numFormat, _culture)));

            // Returns exactly two lines: the header first, then this reply's values.
            return toReturn.ToArray();
        }
    }

    //Request Array

    [ComVisible(false)]
    public class DS_LastQuoteArrayOptionGreeksRequest : QueryBase
    {
        public DS_StringType Exchange { get; set; }

        public int Delay { get; set; }

        public List<DS_StringType> Tokens { get; set; }

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteArrayOptionGreeksRequest; }
        }

        public override string RefState
        {
            get
            {
                // Exchange must be set, since its Value is read directly. For example, Exchange
                // "nse", Delay 1 and tokens "a" and "b" give "LASTREALTIMEGREEKSARRAY:NSELM1A B".
                // A null or empty token list leaves just "LASTREALTIMEGREEKSARRAY:NSELM1".
                string _ref = "LastRealTimeGreeksArray:" + Exchange.Value + "LM" + Delay.ToString();

                if (this.Tokens == null)
                {
                    return _ref.ToUpper();
                }

                var tokens = this.Tokens.Select(x => x.Value).ToList<string>();

                if (tokens.Count <= 0)
                {
                    return _ref.ToUpper();
                }

                _ref += string.Join(" ", tokens.Select(x => x.ToString()));

                return _ref.ToUpper();
            }
        }

        public DS_LastQuoteArrayOptionGreeksRequest()
            : base()
        {
            
        }

        public DS_LastQuoteArrayOptionGreeksRequest(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            if (reqBody != null)
            {
                var blocks = Factory.GetBlockPackages(reqBody);

                if (blocks.Count > 0)
                {
                    this.Exchange = new DS_StringType(blocks[0]);
                }

                // Tokens becomes an empty list once a body is read, even without a second block.
                // The tokens sit as nested blocks inside blocks[1].
                this.Tokens = new List<DS_StringType>();
                if (blocks.Count > 1)
                {
                    foreach (var itm in Factory.GetBlockPackages(blocks[1]))
                    {
                        this.Tokens.Add(new DS_StringType(itm));
                    }
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            data = BytesWriter.InsertBytes(this.Exchange.GetBytes(), data);
            // The token list is written as one block of blocks, mirroring how the constructor
            // splits blocks[1].
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(this.Tokens), data);

            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }
    }

    //Result Array
    [ComVisible(false)]
    public class DS_LastQuoteArrayOptionGreeksResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteArrayOptionGreeksResult; }
        }

        public DS_StringType RequestRef { get; set; }
        public override string RefState
        {
            get
            {
                if (RequestRef == null)
                {
                    return string.Empty;
                }

                // Returns the reference text from the first block, or empty text when none was
                // decoded.
                return RequestRef.Value;
            }
        }

        public List<DS_LastQuoteOptionGreeksResult> Result { get; set; }

        public DS_LastQuoteArrayOptionGreeksResult()
            : base()
        {

        }

        public DS_LastQuoteArrayOptionGreeksResult(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, null, true);
            if (reqBody != null)
            {
                var blocks = Factory.GetBlockPackages(reqBody);

                if (blocks.Count > 0)
                {
                    RequestRef = new DS_StringType(blocks[0]);
                }

                // Result is an empty list rather than null once a body is read.
                Result = new List<DS_LastQuoteOptionGreeksResult>();

                if (blocks.Count > 1)
                {
                    // Each nested block in blocks[1] is a complete single-reply packet, which
                    // DS_LastQuoteOptionGreeksResult's own constructor decodes.
                    blocks = Factory.GetBlockPackages(blocks[1]);
                    foreach (var itm in blocks)
                    {
                        Result.Add(new DS_LastQuoteOptionGreeksResult(itm));
                    }
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            // RequestRef must be set before serializing, because its GetBytes is called directly.
            data = BytesWriter.InsertBytes(this.RequestRef.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_LastQuoteOptionGreeksResult>(this.Result), data);

            return Factory.CompletePacket(this.MsgID, data, null, true);
        }

        public override string[] GetCsvLines()
        {
            return GetCsvLines(Result);
        }
    }
}
