/*
 * Defines the request and reply packets for a last-price gainers and losers query: the request
 * carries an exchange and a count, and the reply carries the echoed request followed by a list of
 * quote results. Each type can be built from a received packet, which Factory.GetPacketBody
 * unwraps under an optional AES key. It can be turned back into a packet with
 * Factory.CompletePacket. The order in which GetBytes writes fields must match the order in which
 * the byte constructor reads them.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_LastGainersLosersRequest : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.LastGainersLosersRequest; } }
        public override string RefState
        {
            // The key is uppercased, so Exchange "x", Count 10, Delay 0 gives
            // "GAINERSLOSERSLASTREALTIME:X100", the same key as Exchange "X".
            get { return String.Format("GAINERSLOSERSLASTREALTIME:{0}{1}{2}", this.Exchange, this.Count, this.Delay).ToUpper(); }
        }

        public string Exchange { get; set; }
        public int Count { get; set; }
        public int Delay { get; set; }

        public DS_LastGainersLosersRequest() 
        {
        }
        
        public DS_LastGainersLosersRequest(byte[] value, byte[] AES_key = null) 
        {
            byte[] body = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            // A null body leaves Exchange null and Count zero.
            if (body == null) return;

            BytesReader blk = new BytesReader(body);
            
            // The read order must mirror GetBytes: the string first, then the 32-bit count.
            this.Exchange = blk.GetString();
            this.Count = blk.GetInt32();
        }

        public override byte[] GetBytes(byte[] AES_key = null) 
        {
            BytesWriter blk = new BytesWriter();

            blk.SetData(this.Exchange);
            blk.SetData(this.Count);

            return Factory.CompletePacket(this.MsgID, blk.GetBytes(), AES_key, true);
        }
    }

    [ComVisible(false)]
    public class DS_LastGainersLosersResult : DS_LastQuoteArrayBase 
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.LastGainersLosersResult; } }
        public DS_LastGainersLosersRequest Request;

        public DS_LastGainersLosersResult() : base() { }
        public DS_LastGainersLosersResult(byte[] value, byte[] AES_key = null)
        {
            byte[] body = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            if (body == null) return;

            // Block 0 holds the echoed request and block 1 a nested block list with one quote per
            // block. A missing block 0 leaves Request null, and a missing block 1 leaves Result
            // empty.
            List<byte[]> blocks = Factory.GetBlockPackages(body);
            if (blocks.Count > 0)
            {
                // The request block is parsed without an AES key.
                this.Request = new DS_LastGainersLosersRequest(blocks[0].ToArray());
            }

            if (blocks.Count > 1)
            {
                // Select is deferred, so each quote is parsed when Result is enumerated, and
                // parsed again on every later enumeration.
                this.Result = Factory.GetBlockPackages(blocks[1]).Select(itm => new DS_LastQuoteResult(itm));
            }
            else this.Result = new List<DS_LastQuoteResult>();
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] bblocks = new byte[0];

            // Blocks are written in the order the constructor reads them: the request, then the
            // quote list.
            bblocks = BytesWriter.InsertBytes(this.Request.GetBytes(), bblocks);
            bblocks = BytesWriter.InsertBytes(Factory.GetBytesBlock(this.Result), bblocks);

            return Factory.CompletePacket(this.MsgID, bblocks, AES_key, true);
        }
    }

}
