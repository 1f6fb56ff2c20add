/*
 * Defines the query for the last market messages of one exchange, its reply and the rows of that
 * reply. DS_LastMarketMessagesRequest carries only Exchange and UserTag and builds its key from
 * the exchange alone. DS_LastMarketMessagesResult embeds that request packet, followed by a block
 * of DS_LastMarketMessagesResultItem packets, and reuses the request's key. Each item holds a
 * server time, an integer session number, a market type and the exchange, with the time carried as
 * text in Factory.DATETIME_MASK form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Globalization;

namespace syraVik.DataStream
{
    [ComVisible (false)]
    public class DS_LastMarketMessagesRequest:QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastMarketMessagesRequest; }
        }

        public override string RefState
        {
            // Unlike the other queries, the prefix is written upper-case and joined with a hyphen,
            // and only Exchange is upper-cased. Exchange must be non-null, because ToUpper is
            // called on it directly. Example: "nse" gives "LASTMARKETMESSAGES-NSE".
            get { return "LASTMARKETMESSAGES-" + this.Exchange.ToUpper(); }
        }

        public string Exchange
        {
            get;
            set;
        }

        public string UserTag
        {
            get;
            set;
        }

        public DS_LastMarketMessagesRequest()
        { }

        public DS_LastMarketMessagesRequest(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, false);

            if (packetBody != null)
            {
                // Reads Exchange, then UserTag, the order GetBytes writes them; a null body leaves
                // both null.
                BytesReader reader = new BytesReader(packetBody);
                this.Exchange = reader.GetString();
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
            writer.SetData(this.UserTag);

            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key, false);
        }

    }

    [ComVisible (false)]
    public class DS_LastMarketMessagesResult:QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastMarketMessagesResult; }
        }

        public override string RefState
        {
            get
            {
                // Request is null when the body was unreadable or held no request block.
                if (this.Request == null)
                    return string.Empty;

                return this.Request.RefState;
            }
        }

        /// <summary>
        /// Запрос на выполнение операции
        /// </summary>
        public DS_LastMarketMessagesRequest Request
        {
            get;
            set;
        }

        public List<DS_LastMarketMessagesResultItem> Result
        {
            get;
            set;
        }

        public DS_LastMarketMessagesResult()
        {}

        public DS_LastMarketMessagesResult(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, true);

            if (packetBody != null)
            {
                // Block 0 holds the request packet; block 1 is a nested list with one item packet
                // per market message.
                List<byte[]> block = Factory.GetBlockPackages(packetBody);
                // Read with the default null key, not the key passed in.
                if (block.Count > 0) 
                { this.Request = new DS_LastMarketMessagesRequest(block[0]); }

                // Built whenever the body was read, so a reply with no block 1 has an empty list.
                this.Result = new List<DS_LastMarketMessagesResultItem>();
                if (block.Count > 1)
                {
                    block = Factory.GetBlockPackages(block[1]);
                    foreach (byte[] item in block)
                    { this.Result.Add(new DS_LastMarketMessagesResultItem(item)); }
                }
            }
        }
        
        /// <summary>
        /// Представление пакета в виде массива байтов. Используется для передачи структуры потоком TCP/IP
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] value = new byte[0];
            // Request must be non-null. It goes in first, with no key, and is followed by the item
            // block, as the constructor expects.
            value = BytesWriter.InsertBytes(this.Request.GetBytes(),value);
            value = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_LastMarketMessagesResultItem>(this.Result),value);

            return Factory.CompletePacket(this.MsgID, value, AES_key, true);
        }

        /// <summary>
        /// Представление пакета в текстовом формате. Можно применять для записи файлов, вывода в лог, в строку.
        /// </summary>
        public override string[] GetCsvLines()
        {
            // Rendered by the base class's list overload.
            return this.GetCsvLines(this.Result);
        }
    }

    [ComVisible (false)]
    public class DS_LastMarketMessagesResultItem:QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastMarketMessagesResultItem; }
        }

        public override string RefState
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Время на сервере
        /// </summary>
        public DateTime ServerTime
        {
            get; set;
        }

        /// <summary>
        /// Сессия биржи
        /// </summary>
        public int SessionID
        {
            get; set;
        }

        /// <summary>
        /// Рынок
        /// </summary>
        public string MarketType
        {
            get; set;
        }

        public string Exchange
        {
            get; set;
        }

        public DS_LastMarketMessagesResultItem()
        { }

        public DS_LastMarketMessagesResultItem(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, false);

            if (packetBody != null)
            {
                BytesReader reader = new BytesReader(packetBody);
                // The time arrives as a string and goes through Factory.ParseDateSpec. SessionID
                // is a 32-bit integer read with GetInt32, between the time and MarketType.
                this.ServerTime = Factory.ParseDateSpec(reader.GetString());
                this.SessionID = reader.GetInt32();
                this.MarketType = reader.GetString();
                this.Exchange = reader.GetString();
            }
        }

        /// <summary>
        /// Представление пакета в виде массива байтов. Используется для передачи структуры потоком TCP/IP
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter writer = new BytesWriter();
            // Written with Factory.DATETIME_MASK and the invariant culture. SessionID follows
            // through the int overload of SetData, matching GetInt32 in the constructor.
            writer.SetData(this.ServerTime.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            writer.SetData(this.SessionID);
            writer.SetData(this.MarketType);
            writer.SetData(this.Exchange);

            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key, false);
        }

        /// <summary>
        /// Представление пакета в текстовом формате. Можно применять для записи файлов, вывода в лог, в строку.
        /// </summary>
        public override string[] GetCsvLines()
        {
            List<string> lines = new List<string>();

            lines.Add(string.Join(",", new string[] {
                "ServerTime",
                "SessionID",
                "MarketType",
                "Exchange"
                }));

            // An object array lets SessionID join as a number. string.Join turns each element into
            // text, so a null MarketType or Exchange becomes an empty column. The timestamp here
            // uses _culture rather than the invariant culture used on the wire.
            lines.Add(string.Join(",", new Object[] {
                this.ServerTime.ToString(Factory.DATETIME_MASK, _culture),
                this.SessionID,
                this.MarketType,
                this.Exchange
                }));

            return lines.ToArray();
        }
    }
}
