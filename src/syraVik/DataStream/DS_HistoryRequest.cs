/*
 * Carries a history query for one instrument. The public fields are written to a packet by
 * GetBytes, read back by the byte-array constructor in the same order, and exported as a two-line
 * CSV. RefState builds an uppercased key from the query fields plus two internal limits, which are
 * never written to the packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace syraVik.DataStream
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_HistoryRequest : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.HistoryRequest; } }
        /// <summary>
        /// Fields are joined with no separator and the whole key is uppercased. For Exchange "NSE",
        /// identifier "ABC" and IsShortIdentifier false, the key begins "HISTORY:NSEABCFALSE".
        /// UserTag and Delay are left out, so requests that differ only in those share a key.
        /// </summary>
        public override string RefState { get { return ("History:" + Exchange + InstrumentIdentifier + IsShortIdentifier + To.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture)
            + From.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture) + Max + Periodicity.ToString() + Period + LimitationHistoryFrom.Ticks.ToString() + 
            OnlyAfterMarket.ToString()).ToUpper(); } } 

        string _instrumentIdentifier;

        public string Exchange { get; set; }
        /// <summary>
        /// The null-conditional keeps a null assignment null instead of throwing. Any other value
        /// is stored uppercased, so "abc" reads back as "ABC".
        /// </summary>
        public string InstrumentIdentifier { get { return _instrumentIdentifier; } set { _instrumentIdentifier = value?.ToUpper(); } }
        /// <summary>
        /// Should set to true, if instrument identifier is a token
        /// </summary>
        public bool IsShortIdentifier { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public Int32 Max { get; set; }
        public HistoryType Periodicity { get; set; }
        public Int32 Period { get; set; }
        public string UserTag { get; set; }

        /// <summary>
        /// GetBytes never writes these three internal properties and the constructor never reads
        /// them. LimitationHistoryFrom and OnlyAfterMarket affect only RefState.
        /// </summary>
        internal DateTime LimitationHistoryFrom { get; set; }
        internal Int32 Delay { get; set; }
        internal bool OnlyAfterMarket { get; set; }
        public DS_HistoryRequest() { }
        /// <summary>
        /// Reads fields in exactly the order GetBytes writes them. If GetPacketBody returns null,
        /// every property keeps its default.
        /// </summary>
        public DS_HistoryRequest(Byte[] value, Byte[] AES_key = null)
        {
            Byte[] data = Factory.GetPacketBody(MsgID, value, AES_key);
            if (data != null)
            {
                BytesReader br = new BytesReader(data);
                Exchange = br.GetString();
                InstrumentIdentifier = br.GetString();
                From = Factory.ParseDateSpec(br.GetString());
                To = Factory.ParseDateSpec(br.GetString());
                Max = br.GetInt32();
                Periodicity = (HistoryType)br.GetByte();
                Period = br.GetInt32();
                IsShortIdentifier = br.GetBool();
                UserTag = br.GetString();
            }
           
        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter bw= new BytesWriter();
            bw.SetData(Exchange);
            bw.SetData(InstrumentIdentifier);
            bw.SetData(From.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            bw.SetData(To.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture));
            bw.SetData(Max);
            bw.SetData((Byte)Periodicity);
            bw.SetData(Period);
            bw.SetData(IsShortIdentifier);
            bw.SetData(UserTag);
            return Factory.CompletePacket(MsgID, bw.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            List<string> lines = new List<string>();
            lines.Add(String.Join(",", new[] { "Exchange", "InstrumentIdentifier", "From", "To", "Max", "Periodicity", "Period", "IsShortIdentifier", "UserTag" }));               //title
            // Periodicity is written by its enum name and IsShortIdentifier as True or False.
            // Dates use the same mask and invariant culture as the packet format.
            lines.Add(String.Join(",", new object[] { Exchange, InstrumentIdentifier, From.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture), To.ToString(Factory.DATETIME_MASK, CultureInfo.InvariantCulture), Max, Periodicity, Period, IsShortIdentifier, UserTag }));    //data

            return lines.ToArray();
        }

          
    }
    }
