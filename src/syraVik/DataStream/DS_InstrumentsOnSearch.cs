/*
 * Defines a free-text instrument search query and its reply. DS_InstrumentsOnSearchRequest carries
 * the same filters as the plain instrument query, plus a Search string written second, right after
 * Exchange. DS_InstrumentsOnSearchResult embeds that request and a block of
 * DS_InstrumentsResultItem packets, the same item type the plain instrument reply uses. It takes
 * its RefState from the embedded request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace syraVik.DataStream
{
    [ComVisible (false)]
    public class DS_InstrumentsOnSearchRequest:QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.InstrumentsOnSearchRequest; }
        }

        public override string RefState
        {
            // Search is placed right after Exchange in the upper-cased key; OnlyActive and UserTag
            // are not included. Example: Exchange "bse", Search "ab" and every other field null
            // gives "INSTRUMENTSONSEARCH:BSEAB".
            get { return ("InstrumentsOnSearch:" + this.Exchange + this.Search + this.InstrumentType + this.Product + this.Expiry + this.OptionType + this.StrikePrice).ToUpper(); }
        }

        public string Exchange
        {
            get;
            set;
        }

        public string Search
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

        public string OptionType
        {
            get;
            set;
        }

        public string StrikePrice
        {
            get;
            set;
        }

        public bool OnlyActive
        {
            get;
            set;
        }

        public string UserTag
        {
            get;
            set;
        }

        public DS_InstrumentsOnSearchRequest()
        { }

        public DS_InstrumentsOnSearchRequest(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, false);

            if (packetBody != null)
            {
                // Nine reads matching GetBytes: Search second, the OnlyActive bool eighth and
                // UserTag last. A null body skips them all.
                BytesReader reader = new BytesReader(packetBody);
                this.Exchange = reader.GetString();
                this.Search = reader.GetString();
                this.InstrumentType = reader.GetString();
                this.Product = reader.GetString();
                this.Expiry = reader.GetString();
                this.OptionType = reader.GetString();
                this.StrikePrice = reader.GetString();
                this.OnlyActive = reader.GetBool();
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
            writer.SetData(this.Search);
            writer.SetData(this.InstrumentType);
            writer.SetData(this.Product);
            writer.SetData(this.Expiry);
            writer.SetData(this.OptionType);
            writer.SetData(this.StrikePrice);
            writer.SetData(this.OnlyActive);
            writer.SetData(this.UserTag);

            // Framed with the same MsgID and the same false flag that the constructor passes to
            // GetPacketBody.
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key, false);
        }

    }

    [ComVisible (false)]
    public class DS_InstrumentsOnSearchResult:QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.InstrumentsOnSearchResult; }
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
        public DS_InstrumentsOnSearchRequest Request
        {
            get;
            set;
        }

        public List<DS_InstrumentsResultItem> Result
        {
            get;
            set;
        }

        public DS_InstrumentsOnSearchResult()
        {}

        public DS_InstrumentsOnSearchResult(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, true);

            if (packetBody != null)
            {
                // Block 0 is the request packet; block 1 is split again into one
                // DS_InstrumentsResultItem per match.
                List<byte[]> block = Factory.GetBlockPackages(packetBody);
                // Parsed with the default null key, not AES_key.
                if (block.Count > 0) 
                { this.Request = new DS_InstrumentsOnSearchRequest(block[0]); }

                // Created whenever the body was read, so a search with no matches gives an empty
                // list; a null body leaves Result null.
                this.Result = new List<DS_InstrumentsResultItem>();
                if (block.Count > 1)
                {
                    block = Factory.GetBlockPackages(block[1]);
                    foreach (byte[] item in block)
                    { this.Result.Add(new DS_InstrumentsResultItem(item)); }
                }
            }
        }
        
        /// <summary>
        /// Представление пакета в виде массива байтов. Используется для передачи структуры потоком TCP/IP
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] value = new byte[0];
            // Request must be non-null. It precedes the item block and is written without a key,
            // matching how the constructor reads it back.
            value = BytesWriter.InsertBytes(this.Request.GetBytes(),value);
            value = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_InstrumentsResultItem>(this.Result),value);

            return Factory.CompletePacket(this.MsgID, value, AES_key, true);
        }

        /// <summary>
        /// Представление пакета в текстовом формате. Можно применять для записи файлов, вывода в лог, в строку.
        /// </summary>
        public override string[] GetCsvLines()
        {
            // Uses the base class's list overload to render the search hits.
            return this.GetCsvLines(this.Result);
        }
    }
}
