/*
 * Carries an error reply for a request: the request's one-byte packet id, a message, and a
 * RequestRefState string, read and written in that order through BytesReader and BytesWriter
 * around Factory's packet calls. RefState keys the error by packet id, so id 12 gives
 * "REQUESTERROR12".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    //DS response. Return error due processing the response.
    public class DS_RequestError : QueryBase
    {
        public override byte MsgID
        {
            get
            {
                return (byte)Factory.MsgID.RequestError;
            }
        }
        public override string RefState
        {
            get
            {
                return "REQUESTERROR" + PaketID.ToString();
            }
        }

        /// <summary>
        /// Packet id of the request
        /// </summary>
        public byte PaketID { get; set; }
        /// <summary>
        /// Error message
        /// </summary>
        public string Message { get; set; }

        public string RequestRefState { get; set; }

        public DS_RequestError() { }
        public DS_RequestError(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                // The read order here (byte, then Message, then RequestRefState) must match
                // GetBytes exactly. A null body leaves PaketID 0 and both strings null.
                var chank = new BytesReader(body);
                PaketID = chank.GetByte();
                Message = chank.GetString();
                RequestRefState = chank.GetString();
            }
        }

        public override Byte[] GetBytes(byte[] AES_key = null)
        {
            var body = new BytesWriter();

            body.SetData(PaketID);
            body.SetData(Message);
            body.SetData(RequestRefState);

            return Factory.CompletePacket(MsgID, body.GetBytes(), AES_key, false);
        }

        public override string[] GetCsvLines()
        {
            var result = new List<string>();

            // Only Message is exported, under the single header "Error"; PaketID and
            // RequestRefState do not appear in the CSV.
            result.Add(string.Join(",", "Error"));

            // With a single string argument, Join returns that string, so a null Message gives an
            // empty second line.
            result.Add(string.Join(",", Message));

            return result.ToArray();
        }
    }
}
