/*
 * Defines the realtime option-chain subscription request, and the result that returns last quotes
 * for that chain. The request's constructor and GetBytes share one field order. The result packet
 * nests the serialized request as its first block and the quotes as its second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace syraVik.DataStream
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_RealtimeOptionChainSubscriptionRequest : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeOptionChainSubscriptionRequest; } }
        public override string RefState
        {
            get
            {
                // Fields are joined with no separator and the key is uppercased. Exchange "NSE",
                // Product "abc", Expiry "Jun-22", OptionType "CE", StrikePrice 100 and Depth 5
                // give "OPTIONCHAINLASTREALTIME:NSEABCJUN-22CE1005". string.Format renders
                // StrikePrice with the current culture. Unsubscribe is not part of the key.
                return string.Format("OPTIONCHAINLASTREALTIME:{0}{1}{2}{3}{4}{5}", Exchange, Product, Expiry, OptionType, StrikePrice, Depth).ToUpper();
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

        public DS_RealtimeOptionChainSubscriptionRequest() { }
        public DS_RealtimeOptionChainSubscriptionRequest(Byte[] value, byte[] AES_key = null)
        {
            // A null body returns early, leaving every property at its default.
            Byte[] data = Factory.GetPacketBody(MsgID, value, AES_key);
            if (data == null)
                return;
            BytesReader br = new BytesReader(data);
            Exchange = br.GetString();
            Product = br.GetString();
            Expiry = br.GetString();
            OptionType = br.GetString();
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
    public class DS_RealtimeOptionChainResult : DS_LastQuoteArrayBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeOptionChainResult; } }
        public DS_RealtimeOptionChainSubscriptionRequest Request;

        public DS_RealtimeOptionChainResult() { }
        public DS_RealtimeOptionChainResult(Byte[] value, byte[] AES_key = null)
        {
            Byte[] data = Factory.GetPacketBody(MsgID, value, AES_key);
            if (data != null)
            {
                // The outer split gives the request at index 0 and the quotes at index 1. The
                // nested request is parsed without the AES key.
                List<byte[]> subPackages = Factory.GetBlockPackages(data);
                if (subPackages.Count > 0)
                    Request = new DS_RealtimeOptionChainSubscriptionRequest(subPackages[0].ToArray());
                // The quote block is split again into one packet per quote, and Select parses each
                // one lazily. If there is no second block, Result becomes an empty list.
                if (subPackages.Count > 1)
                    Result = Factory.GetBlockPackages(subPackages[1]).Select(itm => new DS_LastQuoteResult(itm));
                else
                    Result = new List<DS_LastQuoteResult>();
            }

        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] buff = new byte[0];
            // Request must be non-null here. It is encoded without the AES key, which is how the
            // constructor decodes it; only the outer packet is completed with AES_key.
            buff = BytesWriter.InsertBytes(Request.GetBytes(), buff);
            buff = BytesWriter.InsertBytes(Factory.GetBytesBlock(Result), buff);
            return Factory.CompletePacket(MsgID, buff, AES_key);
        }
    }
}
