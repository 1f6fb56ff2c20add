/*
 * Defines the server-information request, whose body is empty, and its reply, whose body is a
 * single ServerID string. Both are framed through Factory, with false as the last argument on
 * encode and on decode.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_ServerInfoRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.ServerInfoRequest; }
        }

        public override string RefState
        {
            // Always "SERVERINFO:", so every server-info request and reply share one fixed key.
            get { return string.Format("ServerInfo:").ToUpper(); }
        }

        public DS_ServerInfoRequest()
            : base()
        {

        }

        public DS_ServerInfoRequest(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, false);
            if (reqBody != null)
            {
                // Nothing is read, because the request has no fields.
                var reader = new BytesReader(reqBody);
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            // No fields are written, so the packet body is empty.
            return Factory.CompletePacket(this.MsgID, writer.GetBytes(), AES_key, false);
        }
    }

    [ComVisible(false)]
    public class DS_ServerInfoResult : QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.ServerInfoResult; }
        }

        public override string RefState
        {
            get { return string.Format("ServerInfo:").ToUpper(); }
        }

        public string ServerID { get; set; }

        public DS_ServerInfoResult()
            : base()
        {

        }

        public DS_ServerInfoResult(byte[] value, byte[] AES_key = null)
            : base()
        {
            byte[] reqBody = Factory.GetPacketBody(this.MsgID, value, AES_key, false);
            if (reqBody != null)
            {
                var reader = new BytesReader(reqBody);
                // This single string is the whole body, and GetBytes writes only this field.
                this.ServerID = reader.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(ServerID);
            return Factory.CompletePacket(this.MsgID, writer.GetBytes(), AES_key, false);
        }

        public override string ToString()
        {
            // Returns ServerID as it is, which is null until it is set or decoded.
            return ServerID;
        }
    }
}
