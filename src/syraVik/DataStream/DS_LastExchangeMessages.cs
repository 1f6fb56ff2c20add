/*
 * Parses and builds the reply to a last-exchange-messages query, together with its rows.
 * DS_LastExchangeMessagesResult embeds a DS_LastExchangeMessagesRequest packet and a block of
 * DS_LastExchangeMessagesResultItem packets, and reports the embedded request's RefState. Each
 * item holds a server timestamp, an identifier, the message text and the exchange. The timestamp
 * travels as text in Factory.DATETIME_MASK form and is turned back into a DateTime by
 * Factory.ParseDateSpec.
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
    public class DS_LastExchangeMessagesResult:QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastExchangeMessagesResult; }
        }

        public override string RefState
        {
            get
            {
                // Request is null when the packet body could not be read.
                if (this.Request == null)
                    return string.Empty;

                return this.Request.RefState;
            }
        }

        /// <summary>
        /// Запрос на выполнение операции
        /// </summary>
        public DS_LastExchangeMessagesRequest Request
        {
            get;
            set;
        }

        public List<DS_LastExchangeMessagesResultItem> Result
        {
            get;
            set;
        }

        public DS_LastExchangeMessagesResult()
        {}

        public DS_LastExchangeMessagesResult(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, true);

            if (packetBody != null)
            {
                // Block 0 is the request packet; block 1 is a nested block list with one item
                // packet per message.
                List<byte[]> block = Factory.GetBlockPackages(packetBody);
                // The request is read with the default null key rather than AES_key.
                if (block.Count > 0) 
                { this.Request = new DS_LastExchangeMessagesRequest(block[0]); }

                // An empty list whenever the body was read, even without block 1; Result stays
                // null only when the body is null.
                this.Result = new List<DS_LastExchangeMessagesResultItem>();
                if (block.Count > 1)
                {
                    block = Factory.GetBlockPackages(block[1]);
                    foreach (byte[] item in block)
                    { this.Result.Add(new DS_LastExchangeMessagesResultItem(item)); }
                }
            }
        }
        
        /// <summary>
        /// Представление пакета в виде массива байтов. Используется для передачи структуры потоком TCP/IP
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            byte[] value = new byte[0];
            // Request must be set. It is written without a key and ahead of the item block, in the
            // order the constructor reads them.
            value = BytesWriter.InsertBytes(this.Request.GetBytes(),value);
            value = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_LastExchangeMessagesResultItem>(this.Result),value);

            return Factory.CompletePacket(this.MsgID, value, AES_key, true);
        }

        /// <summary>
        /// Представление пакета в текстовом формате. Можно применять для записи файлов, вывода в лог, в строку.
        /// </summary>
        public override string[] GetCsvLines()
        {
            // The base class's list overload renders every message item.
            return this.GetCsvLines(this.Result);
        }
    }

    [ComVisible (false)]
    public class DS_LastExchangeMessagesResultItem:QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.LastExchangeMessagesResultItem; }
        }

        /// <summary>
        /// Items carry no key of their own; the reply's key comes from its request.
        /// </summary>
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
        /// Код биржи
        /// </summary>
        public string Identifier
        {
            get; set;
        }

        /// <summary>
        /// Сообщение
        /// </summary>
        public string Message
        {
            get; set;
        }

        public string Exchange
        {
            get; set;
        }

        public DS_LastExchangeMessagesResultItem()
        { }

        public DS_LastExchangeMessagesResultItem(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, false);

            if (packetBody != null)
            {
                BytesReader reader = new BytesReader(packetBody);
                // The time is stored as a string on the wire and converted by
                // Factory.ParseDateSpec. The remaining three strings follow in the order GetBytes
                // writes them.
                this.ServerTime = Factory.ParseDateSpec(reader.GetString());
                this.Identifier = reader.GetString();
                this.Message = reader.GetString();
                this.Exchange = reader.GetString();
            }
        }

        /// <summary>
        /// Представление пакета в виде массива байтов. Используется для передачи структуры потоком TCP/IP
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            BytesWriter writer = new BytesWriter();
            // Formatted with Factory.DATETIME_MASK in the invariant culture, so the text does not
            // depend on the machine's locale.
            writer.SetData(this.ServerTime.ToString(Factory.DATETIME_MASK, System.Globalization.CultureInfo.InvariantCulture));
            writer.SetData(this.Identifier);
            writer.SetData(this.Message);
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
                "Identifier",
                "Message",
                "Exchange"
                }));

            // The CSV timestamp uses the same mask but with _culture, whereas the wire format uses
            // the invariant culture.
            lines.Add(string.Join(",", new string[] {
                this.ServerTime.ToString(Factory.DATETIME_MASK, _culture),
                this.Identifier,
                this.Message,
                this.Exchange
                }));

            return lines.ToArray();
        }
    }
}
