/*
 * Defines the subscription request for realtime option Greeks on one token, and the result that
 * carries those values. Both types produce the same RefState text, so a result maps to the
 * subscription that produced it. Each class's constructor reads fields in the order its GetBytes
 * writes them. Both classes read and complete packets without the AES key, whatever is passed in.
 * The result also renders a two-line CSV with rounded numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace syraVik.DataStream
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_RealtimeGreeksSubscriptionRequest : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeGreeksSubscriptionRequest; } }
        /// <summary>
        /// For example, Exchange "nse" and Token "1234" give "REALTIMEGREEKSSUBSCRIPTION:NSE1234".
        /// Unsubscribe is excluded, so subscribe and unsubscribe requests share the key.
        /// </summary>
        public override string RefState { get { return ("REALTIMEGREEKSSUBSCRIPTION:" + Exchange + Token).ToUpper(); } }

        public string Exchange { get; set; }
        public string Token { get; set; }
        public bool Unsubscribe { get; set; }

        public DS_RealtimeGreeksSubscriptionRequest() { }
        public DS_RealtimeGreeksSubscriptionRequest(Byte[] value, byte[] AES_key = null)
        {
            // The AES_key parameter is not passed on, so the body is read without a key. A null
            // body leaves all properties at their defaults.
            Byte[] data = Factory.GetPacketBody(MsgID, value);
            if (data == null)
                return;
            BytesReader br = new BytesReader(data);
            Exchange = br.GetString();
            Token = br.GetString();
            Unsubscribe = br.GetBool();
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter bw = new BytesWriter();
            bw.SetData(Exchange);
            bw.SetData(Token);
            bw.SetData(Unsubscribe);
            // Null is passed as the key, so the packet is completed without a key regardless of
            // the AES_key argument.
            return Factory.CompletePacket(MsgID, bw.GetBytes(), null);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_RealtimeGreeksResult : QueryBase
    {
        /// <summary>
        /// This custom format uses optional digits: at most two decimals and no trailing zeros. So
        /// 0.4567 prints as "0.46" and 3.0 prints as "3".
        /// </summary>
        const string _numFormat = "0.##";
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeGreeksResult; } }
        /// <summary>
        /// This is the same text as the request's RefState, so an incoming result carries the key
        /// of its subscription.
        /// </summary>
        public override string RefState { get { return ("REALTIMEGREEKSSUBSCRIPTION:" + Exchange + Token).ToUpper(); } }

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

        /// <summary>
        /// Aka DdeltaDtime
        /// </summary>
        public double Charm { get; set; }
        public double Speed { get; set; }
        public double Zomma { get; set; }
        /// <summary>
        /// Aka GammaBleed, or DgammaDtime
        /// </summary>
        public double Color { get; set; }
        /// <summary>
        /// Aka Vomma, Volga, DvegaDvol
        /// </summary>
        public double Volga { get; set; }
        /// <summary>
        /// Aka DvegaDtime
        /// </summary>
        public double Veta { get; set; }
        public double ThetaGammaRatio { get; set; }
        public double ThetaVegaRatio { get; set; }

        /// <summary>
        /// Dollar risk to Theta ratio
        /// </summary>
        public double DTR { get; set; }
        
        public DS_RealtimeGreeksResult() { }
        public DS_RealtimeGreeksResult(Byte[] value, byte[] AES_key = null)
        {
            Byte[] data = Factory.GetPacketBody(MsgID, value);
            if (data == null)
                return;
            BytesReader br = new BytesReader(data);
            // Token comes before Exchange here, the reverse of the request layout. GetBytes below
            // uses the same order, so both must change together.
            Token = br.GetString();
            Exchange = br.GetString();
            // The timestamp is stored as text in Factory.DATETIME_MASK form. It is written with
            // the invariant culture and parsed back by ParseDateSpec.
            Timestamp = Factory.ParseDateSpec(br.GetString());
            // Sixteen doubles follow in a fixed order shared with GetBytes. Inserting or
            // reordering one shifts every later value on read.
            IV = br.GetDouble();
            Delta = br.GetDouble();
            Theta = br.GetDouble();
            Vega = br.GetDouble();
            Gamma = br.GetDouble();
            IVVwap = br.GetDouble();
            Vanna = br.GetDouble();
            Charm = br.GetDouble();
            Speed = br.GetDouble();
            Zomma = br.GetDouble();
            Color = br.GetDouble();
            Volga = br.GetDouble();
            Veta = br.GetDouble();
            ThetaGammaRatio = br.GetDouble();
            ThetaVegaRatio = br.GetDouble();
            DTR = br.GetDouble();
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter bw = new BytesWriter();
            bw.SetData(Token);
            bw.SetData(Exchange);
            bw.SetData(Timestamp.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            bw.SetData(IV);
            bw.SetData(Delta);
            bw.SetData(Theta);
            bw.SetData(Vega);
            bw.SetData(Gamma);
            bw.SetData(IVVwap);
            bw.SetData(Vanna);
            bw.SetData(Charm);
            bw.SetData(Speed);
            bw.SetData(Zomma);
            bw.SetData(Color);
            bw.SetData(Volga);
            bw.SetData(Veta);
            bw.SetData(ThetaGammaRatio);
            bw.SetData(ThetaVegaRatio);
            bw.SetData(DTR);

            return Factory.CompletePacket(MsgID, bw.GetBytes(), null);
        }

        public override string[] GetCsvLines()
        {
            List<string> lines = new List<string>();
            // Header names match the values in the data row below one-to-one, so the two arrays
            // must be edited together.
            lines.Add(string.Join(",", new[] { "Exchange", "Token", "Timestamp", "IV", "Delta", "Theta", "Vega", "Gamma", "IVVwap", "Vanna", "Charm", "Speed", "Zomma", "Color", "Volga", "Veta", "ThetaGammaRatio", "ThetaVegaRatio", "DTR" }));               //title
            // Exchange is written first here even though Token leads on the wire. Numbers are
            // rounded by _numFormat under _culture.
            lines.Add(string.Join(",", new string[] { Exchange, Token, Timestamp.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture),
                IV.ToString(_numFormat, _culture), Delta.ToString(_numFormat, _culture), Theta.ToString(_numFormat, _culture), Vega.ToString(_numFormat, _culture), Gamma.ToString(_numFormat, _culture), IVVwap.ToString(_numFormat, _culture), Vanna.ToString(_numFormat, _culture),
                Charm.ToString(_numFormat, _culture), Speed.ToString(_numFormat, _culture), Zomma.ToString(_numFormat, _culture), Color.ToString(_numFormat, _culture), Volga.ToString(_numFormat, _culture), Veta.ToString(_numFormat, _culture),
                ThetaGammaRatio.ToString(_numFormat, _culture), ThetaVegaRatio.ToString(_numFormat, _culture), DTR.ToString(_numFormat, _culture) }));    //data

            return lines.ToArray();
        }
    }
}
