/*
 * Builds and parses the option-type lookup. The request is filtered by exchange, instrument type,
 * product and expiry; the reply embeds that request, followed by a block of DS_StringType packets,
 * one per option type. Request fields go out through BytesWriter and come back through BytesReader
 * in one fixed order. The reply's RefState is the embedded request's, and its CSV form is a single
 * OptionType column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace syraVik.DataStream
{
    [ComVisible (false)]
    public class DS_OptionTypesRequest:QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.OptionTypesRequest; }
        }

        public override string RefState
        {
            // The prefix and four filter fields are concatenated and upper-cased, without UserTag.
            // Example: "nse", "opt", "abc", "x1" gives "OPTIONTYPES:NSEOPTABCX1"; null fields add
            // nothing.
            get { return ("OptionTypes:" + this.Exchange + this.InstrumentType + this.Product + this.Expiry).ToUpper(); }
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

        public string Product
        {
            get;
            set;
        }

        public string Expiry
        {
            get;
            set;
        }

        public string UserTag
        {
            get;
            set;
        }

        public DS_OptionTypesRequest()
        { }

        public DS_OptionTypesRequest(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, false);

            if (packetBody != null)
            {
                // Five reads in GetBytes order; a null body leaves all five properties null.
                BytesReader reader = new BytesReader(packetBody);
                this.Exchange = reader.GetString();
                this.InstrumentType = reader.GetString();
                this.Product = reader.GetString();
                this.Expiry = reader.GetString();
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
            writer.SetData(this.Product);
            writer.SetData(this.Expiry);
            writer.SetData(this.UserTag);

            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key, false);
        }

    }

    [ComVisible (false)]
    public class DS_OptionTypesResult:QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.OptionTypesResult; }
        }

        public override string RefState
        {
            get
            {
                if (this.Request == null) { return string.Empty; }
                return this.Request.RefState;
            }
        }

        /// <summary>
        /// Запрос на выполнение операции
        /// </summary>
        public DS_OptionTypesRequest Request
        {
            get;
            set;
        }

        public List<DS_StringType> Result
        {
            get;
            set;
        }

        public DS_OptionTypesResult()
        {}

        public DS_OptionTypesResult(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, true);

            if (packetBody != null)
            {
                // Block 0 is the request packet; block 1 is split again into one DS_StringType
                // packet per option type.
                List<byte[]> block = Factory.GetBlockPackages(packetBody);
                // The request is parsed with the default null key, not AES_key.
                if (block.Count > 0) 
                { this.Request = new DS_OptionTypesRequest(block[0]); }

                // Empty rather than null whenever the body was read; only a null body leaves
                // Result null.
                this.Result = new List<DS_StringType>();
                if (block.Count > 1)
                {
                    block = Factory.GetBlockPackages(block[1]);
                    foreach (byte[] item in block)
                    { this.Result.Add(new DS_StringType(item)); }
                }
            }
        }
        
        /// <summary>
        /// Представление пакета в виде массива байтов. Используется для передачи структуры потоком TCP/IP
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] value = new byte[0];
            // Request must be non-null. It is written without a key and ahead of the value block,
            // in the order the constructor reads back.
            value = BytesWriter.InsertBytes(this.Request.GetBytes(),value);
            value = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(this.Result),value);

            return Factory.CompletePacket(this.MsgID, value, AES_key, true);
        }

        /// <summary>
        /// Представление пакета в текстовом формате. Можно применять для записи файлов, вывода в лог, в строку.
        /// </summary>
        public override string[] GetCsvLines()
        {
            List<string> lines = new List<string>();

            // Only the header when Result is null; otherwise one line per value, each a single
            // unquoted column.
            lines.Add(string.Join(",", new string[] {
                "OptionType"
                }));

            if (this.Result != null)
            {
                foreach (DS_StringType row in this.Result)
                {
                    lines.Add(string.Join(",", new string[] {row.Value}));
                }
            }

            return lines.ToArray();
        }
    }
}
