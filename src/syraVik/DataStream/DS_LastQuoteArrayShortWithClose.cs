/*
 * Defines the request and reply for last quotes of a list of instruments on one exchange, and
 * converts each to and from a packet through Factory. The request writes its exchange, delay,
 * instrument list and a one-flag payload as positional blocks. Its byte[] constructor reads them
 * back by block index, so the order of the InsertBytes calls in GetBytes and the indexes read in
 * the constructor must stay in step. The reply carries a reference text in its first block and the
 * quote items as nested blocks in its second, and hands those items to the base CSV helper.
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
    public class DS_LastQuoteArrayShortWithCloseRequest : QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteArrayShortWithCloseRequest; }
        }

        public override string RefState
        {
            // The key is built by plain concatenation with no separator after the delay, then
            // upper-cased. For example, Exchange "nse", Delay 0, instruments "abc" and "def" and
            // flag false give "LASTREALTIMEARRAYSHORTWITHCLOSE:NSELM0ABC DEFFALSE". Exchange and
            // Delay must be set, because their Value is read directly; a null instrument list adds
            // nothing.
            get { return (("LastRealTimeArrayShortWithClose:" + this.Exchange.Value) + "LM" + this.Delay.Value.ToString() + ((this.Instruments != null) ? string.Join(" ", (from x in this.Instruments select x.Value).ToList<string>().Select(x => x.ToString()).ToList<string>()) : "") + this.IsShortIdentifiers.ToString()).ToUpper(); }
        }

        public DS_StringType Exchange { get; set; }

        public DS_Int32Type Delay { get; set; }

        public List<DS_StringType> Instruments { get; set; }

        public bool IsShortIdentifiers { get; set; }

        public DS_LastQuoteArrayShortWithCloseRequest()
            : base()
        {

        }

        public DS_LastQuoteArrayShortWithCloseRequest(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            if (reqBody != null)
            {
                var blocks = Factory.GetBlockPackages(reqBody);

                if (blocks.Count > 0)
                {
                    Exchange = new DS_StringType(blocks[0]);
                }
                if (blocks.Count > 1)
                {
                    Delay = new DS_Int32Type(blocks[1]);
                }

                // Instruments becomes an empty list, not null, once a body was read, even when the
                // packet has no third block.
                Instruments = new List<DS_StringType>();
                if (blocks.Count > 2)
                {
                    foreach (var itm in Factory.GetBlockPackages(blocks[2]))
                    {
                        Instruments.Add(new DS_StringType(itm));
                    }
                }

                // The flag sits in its own fourth block wrapped by SimplesGetBytes, so it is
                // unwrapped with SimplesGetBody before reading. A packet with only three blocks
                // leaves the flag false.
                if (blocks.Count > 3)
                {
                    var readerShort = new BytesReader(Factory.SimplesGetBody(blocks[3]));
                    IsShortIdentifiers = readerShort.GetBool();
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {

            byte[] data = new byte[0];
            data = BytesWriter.InsertBytes(this.Exchange.GetBytes(), data);
            data = BytesWriter.InsertBytes(this.Delay.GetBytes(), data);
            // The instrument list goes in as one block whose contents are themselves blocks, which
            // is why the constructor splits blocks[2] a second time.
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(this.Instruments), data);

            var writer = new BytesWriter();
            writer.SetData(IsShortIdentifiers);
            data = BytesWriter.InsertBytes(Factory.SimplesGetBytes(writer.GetBytes()), data);

            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }
    }

    [ComVisible(false)]
    public class DS_LastQuoteArrayShortWithCloseResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastQuoteArrayShortWithCloseResult; }
        }

        public override string RefState
        {
            get
            {
                // Returns empty text when no reference block was decoded, instead of reading Value
                // from a missing RequestRef.
                if (RequestRef == null)
                {
                    return string.Empty;
                }

                return RequestRef.Value;
            }
        }

        internal DS_StringType RequestRef { get; set; }
        public List<DS_LastQuoteShortWithCloseResult> Result { get; set; }

        public DS_LastQuoteArrayShortWithCloseResult()
            : base()
        {
            
        }

        public DS_LastQuoteArrayShortWithCloseResult(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, true);
            if (reqBody != null)
            {
                var blocks = Factory.GetBlockPackages(reqBody);

                if (blocks.Count > 0)
                {
                    RequestRef = new DS_StringType(blocks[0]);
                }

                // Result is an empty list rather than null whenever a body was read. It stays null
                // if GetPacketBody returned null.
                Result = new List<DS_LastQuoteShortWithCloseResult>();

                if (blocks.Count > 1)
                {
                    blocks = Factory.GetBlockPackages(blocks[1]);
                    foreach (var itm in blocks)
                    {
                        Result.Add(new DS_LastQuoteShortWithCloseResult(itm));
                    }
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {

            byte[] data = new byte[0];
            // RequestRef must be set before serializing, because its GetBytes is called directly.
            data = BytesWriter.InsertBytes(this.RequestRef.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_LastQuoteShortWithCloseResult>(this.Result), data);

            return Factory.CompletePacket(this.MsgID, data, AES_key, true);
        }

        public override string[] GetCsvLines()
        {
            return GetCsvLines(Result);
        }

    }
}
