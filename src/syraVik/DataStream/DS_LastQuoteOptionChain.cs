/*
 * Carries a request for last quotes across an option chain, identified by exchange, product,
 * expiry, option type and strike, and the reply that pairs that request with its quote items. The
 * request body is five strings, written by BytesWriter and read by BytesReader in the same fixed
 * order. The reply nests the request's own packet bytes as its first block and the items as nested
 * blocks in its second. It keeps the items in the Result storage it inherits from
 * DS_LastQuoteArrayBase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_LastQuoteOptionChainRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteOptionChainRequest; }
        }

        public override string RefState
        {
            get
            {
                // Fields are joined without separators and upper-cased, and string.Format prints
                // null strings as empty. For example, exchange "nse", product "abc", expiry "e1",
                // type "ce", strike "100" and delay 0 give
                // "OPTIONCHAINLASTREALTIME:NSEABCE1CE1000".
                return string.Format("OPTIONCHAINLASTREALTIME:{0}{1}{2}{3}{4}{5}", Exchange, Product, Expiry, OptionType, StrikePrice, Delay).ToUpper();
            }
        }

        public string Exchange { get; set; }

        public string Product { get; set; }

        public string Expiry { get; set; }

        public string OptionType { get; set; }

        public string StrikePrice { get; set; }

        public int Delay { get; set; }

        public DS_LastQuoteOptionChainRequest()
            : base()
        {

        }

        public DS_LastQuoteOptionChainRequest(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            if (reqBody != null)
            {
                // The five reads must keep the exact order GetBytes writes, since the reader
                // matches values only by position.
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

    [ComVisible(false)]
    public class DS_LastQuoteOptionChainResult : DS_LastQuoteArrayBase
    {
        public DS_LastQuoteOptionChainRequest Request;

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteOptionChainResult; }
        }

        public DS_LastQuoteOptionChainResult()
            : base()
        {

        }

        public DS_LastQuoteOptionChainResult(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            if (reqBody != null)
            {
                var blocks = Factory.GetBlockPackages(reqBody);

                if (blocks.Count > 0)
                {
                    // The first block is a whole request packet, and the request's own constructor
                    // decodes it without a key.
                    Request = new DS_LastQuoteOptionChainRequest(blocks[0].ToArray());
                }
                if (blocks.Count > 1)
                {
                    // Select is deferred, so each enumeration of Result decodes the blocks again
                    // and yields new item objects.
                    this.Result = Factory.GetBlockPackages(blocks[1]).Select(itm => new DS_LastQuoteResult(itm));
                }
                else
                    this.Result = new List<DS_LastQuoteResult>();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] data = new byte[0];
            // Request must be set, because its complete packet bytes are embedded as the first
            // block.
            data = BytesWriter.InsertBytes(this.Request.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_LastQuoteResult>(this.Result), data);

            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }
    }
}
