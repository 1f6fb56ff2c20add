/*
 * Defines the subscription request for realtime gainers and losers, and the result that echoes it.
 * The result packet holds two blocks: the serialized request first, then a block of last-quote
 * packets. The result's constructor and GetBytes walk these blocks in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace syraVik.DataStream
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_RealtimeGainersLosersSubscriptionRequest : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeGainersLosersSubscriptionRequest; } }
        public override string RefState
        {
            get
            {
                // Count follows Exchange directly, so "NSE" with 10 gives
                // "REALTIMEGAINERSLOSERSSUBSCRIPTION:NSE10". Unsubscribe is not part of the key,
                // so a subscribe and an unsubscribe request share one.
                return string.Format("REALTIMEGAINERSLOSERSSUBSCRIPTION:{0}{1}", Exchange, Count).ToUpper();
            }
        }
        /// <summary>
        /// Exchange on which mentioned product trades
        /// </summary>
        public string Exchange { get; set; }
        /// <summary>
        /// The no of results to return
        /// </summary>
        public Int32 Count { get; set; }
        public bool Unsubscribe { get; set; }

        public DS_RealtimeGainersLosersSubscriptionRequest() { }
        public DS_RealtimeGainersLosersSubscriptionRequest(Byte[] value, byte[] AES_key = null)
        {
            // On a null body the constructor returns early and all three properties stay at their
            // defaults.
            Byte[] data = Factory.GetPacketBody(MsgID, value, AES_key);
            if (data == null)
                return;
            BytesReader br = new BytesReader(data);
            Exchange = br.GetString();
            Count = br.GetInt32();
            Unsubscribe = br.GetBool();
        }

        /// <summary>
        /// Unsubscribe is written last, after Count.
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter bw = new BytesWriter();
            bw.SetData(Exchange);
            bw.SetData(Count);
            bw.SetData(Unsubscribe);
            return Factory.CompletePacket(MsgID, bw.GetBytes(), AES_key);
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class DS_RealtimeGainersLosersResult : DS_LastQuoteArrayBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RealtimeGainersLosersResult; } }
        public DS_RealtimeGainersLosersSubscriptionRequest Request;

        public DS_RealtimeGainersLosersResult() { }
        public DS_RealtimeGainersLosersResult(Byte[] value, byte[] AES_key = null)
        {
            Byte[] data = Factory.GetPacketBody(MsgID, value, AES_key);
            if (data != null)
            {
                // The outer split yields the request block first and the quote block second. The
                // nested request is parsed without an AES key.
                List<byte[]> subPackages = Factory.GetBlockPackages(data);
                if (subPackages.Count > 0)
                    Request = new DS_RealtimeGainersLosersSubscriptionRequest(subPackages[0].ToArray());
                // The quote block is split again into one packet per quote. Select is deferred, so
                // each packet is parsed whenever Result is enumerated. If the second block is
                // absent, Result is an empty list.
                if (subPackages.Count > 1)
                    Result = Factory.GetBlockPackages(subPackages[1]).Select(itm => new DS_LastQuoteResult(itm));
                else
                    Result = new List<DS_LastQuoteResult>();
            }

        }
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] buff = new byte[0];
            // Request must be set, or this line throws NullReferenceException. The nested request
            // is encoded without the AES key, which matches how the constructor decodes it.
            buff = BytesWriter.InsertBytes(Request.GetBytes(), buff);
            buff = BytesWriter.InsertBytes(Factory.GetBytesBlock(Result), buff);
            return Factory.CompletePacket(MsgID, buff, AES_key);
        }
    }
}
