/*
 * Pairs a message id with its byte data so both can be passed along as one object.
 */
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    class PacketStream
    {
        public Factory.MsgID MsgID;
        public byte[] Data; 

        public PacketStream(Factory.MsgID msgID, byte[] data)
        {
            MsgID = msgID;
            Data = data;
        }
    }
}
