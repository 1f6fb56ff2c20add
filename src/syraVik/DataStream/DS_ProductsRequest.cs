/*
 * Defines the request packet for a product list, filtered by exchange and instrument type and
 * tagged with UserTag. GetBytes writes the three strings through BytesWriter, and the byte-array
 * constructor reads them back in the same order. The constructor leaves them null when
 * Factory.GetPacketBody returns no body.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace syraVik.DataStream
{
    [ComVisible (false)]
    public class DS_ProductsRequest:QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.ProductsRequest; }
        }

        public override string RefState
        {
            // Upper-cased key without UserTag; Exchange "nse" with InstrumentType "fut" gives
            // "PRODUCTS:NSEFUT".
            get { return ("Products:" + this.Exchange + this.InstrumentType).ToUpper(); }
        }

        public string Exchange
        {
            get;
            set;
        }

        public string InstrumentType
        {
            get;
            set;
        }

        public string UserTag
        {
            get;
            set;
        }

        public DS_ProductsRequest()
        { }

        public DS_ProductsRequest(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, false);

            if (packetBody != null)
            {
                BytesReader reader = new BytesReader(packetBody);
                this.Exchange = reader.GetString();
                this.InstrumentType = reader.GetString();
                this.UserTag = reader.GetString();
            }
        }
        
        /// <summary>
        /// Представление пакета в виде массива байтов. Используется для передачи структуры потоком TCP/IP
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter writer = new BytesWriter();
            writer.SetData(this.Exchange);
            writer.SetData(this.InstrumentType);
            writer.SetData(this.UserTag);

            // The MsgID and false flag here are the same ones the constructor passes to
            // GetPacketBody.
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key, false);
        }

    }
}
