/*
 * Defines the realtime option-chain Greeks subscription request and its result, whose items are
 * option Greeks chain entries with quotes. The request's constructor and GetBytes share one field
 * order. The result nests the serialized request as block 0 and the items as block 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace syraVik.DataStream
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_RealtimeOptionChainGreeksSubscriptionRequest : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeOptionChainGreeksSubscriptionRequest; } }
        public override string RefState
        {
            get
            {
                // Only the prefix differs from the quote-chain request, so the same chain
                // parameters yield distinct keys for Greeks and for quotes. For Exchange "NSE" and
                // Product "abc", the key starts "OPTIONCHAINGREEKSREALTIME:NSEABC". Unsubscribe is
                // left out.
                return string.Format("OPTIONCHAINGREEKSREALTIME:{0}{1}{2}{3}{4}{5}", Exchange, Product, Expiry, OptionType, StrikePrice, Depth).ToUpper();
            }
        }
        /// <summary>
        /// Exchange on which mentioned product trades
        /// </summary>
        public string Exchange { get; set; }
        /// <summary>
        /// Underlying product
        /// </summary>
        public string Product { get; set; }
        /// <summary>
        /// Product expiry date (in mmm-yy ex: Jun-22) will support by empty string for no expiry
        /// </summary>
        public string Expiry { get; set; }
        /// <summary>
        /// Option Type
        /// </summary>
        public string OptionType { get; set; }
        /// <summary>
        /// Strike price
        /// </summary>
        public double StrikePrice { get; set; }
        /// <summary>
        /// Strike pricer level above and below atm to return
        /// </summary>
        public Int32 Depth { get; set; }
        public bool Unsubscribe { get; set; }

        public DS_RealtimeOptionChainGreeksSubscriptionRequest() { }
        public DS_RealtimeOptionChainGreeksSubscriptionRequest(Byte[] value, byte[] AES_key = null)
        {
            // A null body returns before any read, so all properties keep their defaults.
            Byte[] data = Factory.GetPacketBody(MsgID, value, AES_key);
            if (data == null)
                return;
            BytesReader br = new BytesReader(data);
            Exchange = br.GetString();
            Product = br.GetString();
            Expiry = br.GetString();
            OptionType = br.GetString();
            // StrikePrice is read as a double and Depth as an Int32. These match the SetData
            // overloads that GetBytes selects from the property types.
            StrikePrice = br.GetDouble();
            Depth = br.GetInt32();
            Unsubscribe = br.GetBool();
        }

        /// <summary>
        /// Unsubscribe is written last, after Depth.
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter bw = new BytesWriter();
            bw.SetData(Exchange);
            bw.SetData(Product);
            bw.SetData(Expiry);
            bw.SetData(OptionType);
            bw.SetData(StrikePrice);
            bw.SetData(Depth);
            bw.SetData(Unsubscribe);
            return Factory.CompletePacket(MsgID, bw.GetBytes(), AES_key);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_RealtimeOptionChainGreeksResult : DS_ArrayBase<DS_OptionGreeksChainWithQuoteResult>
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeOptionChainGreeksResult; } }
        public DS_RealtimeOptionChainGreeksSubscriptionRequest Request;

        public DS_RealtimeOptionChainGreeksResult() { }
        public DS_RealtimeOptionChainGreeksResult(Byte[] value, byte[] AES_key = null)
        {
            Byte[] data = Factory.GetPacketBody(MsgID, value, AES_key);
            if (data != null)
            {
                // Block 0 is the echoed request, parsed without the AES key. Block 1 holds the
                // item packets.
                List<byte[]> subPackages = Factory.GetBlockPackages(data);
                if (subPackages.Count > 0)
                    Request = new DS_RealtimeOptionChainGreeksSubscriptionRequest(subPackages[0].ToArray());
                // Select turns each item packet into a DS_OptionGreeksChainWithQuoteResult lazily,
                // so parsing happens on enumeration. If the second block is missing, Result is an
                // empty list.
                if (subPackages.Count > 1)
                    Result = Factory.GetBlockPackages(subPackages[1]).Select(itm => new DS_OptionGreeksChainWithQuoteResult(itm));
                else
                    Result = new List<DS_OptionGreeksChainWithQuoteResult>();
            }

        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] buff = new byte[0];
            // This throws NullReferenceException if Request was never set. The request is
            // serialized without a key, and only the outer packet is completed with AES_key.
            buff = BytesWriter.InsertBytes(Request.GetBytes(), buff);
            buff = BytesWriter.InsertBytes(Factory.GetBytesBlock(Result), buff);
            return Factory.CompletePacket(MsgID, buff, AES_key);
        }
    }
}
