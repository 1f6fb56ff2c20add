/*
 * Carries the one-byte packet id of a request that was accepted, and turns it into and out of a
 * packet whose body is that single byte, read and written through BytesReader and BytesWriter
 * around Factory's packet calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{ 
    [ComVisible(false)]
    //DS answer for received request.
    public class DS_RequestAcceptResult : QueryBase
    {

        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.RequestAcceptResult;
            }
        }
        public override string RefState
        {
            get
            {
                // The key is the prefix followed by the decimal id, so PaketID 7 gives
                // "REQUESTACCEPT7".
                return "REQUESTACCEPT" + PaketID.ToString();
            }
        }

        /// <summary>
        /// Package id of the request
        /// </summary>
        public byte PaketID { get; set; }

        public DS_RequestAcceptResult() { }
        public DS_RequestAcceptResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            // When no body comes back, PaketID stays 0.
            if (body != null)
            {
                var chank = new BytesReader(body);
                PaketID = chank.GetByte();
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            var body = new BytesWriter();

            body.SetData(PaketID);

            return Factory.CompletePacket(MsgID, body.GetBytes(), AES_key, false);
        }
    }
}
