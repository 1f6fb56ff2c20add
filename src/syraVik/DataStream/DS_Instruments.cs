/*
 * Defines the instrument-list query, its reply and the record each reply row carries.
 * DS_InstrumentsRequest filters by exchange, instrument type, product, expiry, option type and
 * strike price, and adds an OnlyActive flag and a UserTag. These fields round-trip through
 * BytesWriter and BytesReader in one fixed order. DS_InstrumentsResult nests the request packet
 * and a block of DS_InstrumentsResultItem packets, and reuses the request's RefState. Each item
 * serialises seventeen fields, four of them doubles, and renders itself as a two-line CSV with a
 * header.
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
    public class DS_InstrumentsRequest:QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.InstrumentsRequest; }
        }

        public override string RefState
        {
            // The prefix and the six filter fields are joined without separators and upper-cased.
            // OnlyActive and UserTag are left out, so two requests that differ only in those share
            // one key. Example: "nse", "opt", "abc", "x1", "ce", "100" gives
            // "INSTRUMENTS:NSEOPTABCX1CE100".
            get { return ("Instruments:" + this.Exchange + this.InstrumentType + this.Product + this.Expiry + this.OptionType + this.StrikePrice).ToUpper(); }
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

        public string OptionType
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as text in the request, whereas DS_InstrumentsResultItem.StrikePrice is a Double.
        /// </summary>
        public string StrikePrice
        {
            get;
            set;
        }

        /// <summary>
        /// Travels between StrikePrice and UserTag through the bool overloads of the reader and
        /// writer.
        /// </summary>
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

        public DS_InstrumentsRequest()
        { }

        public DS_InstrumentsRequest(byte[] value, byte[] AES_key = null)
        {
            // If GetPacketBody returns null, nothing is read: the strings stay null and OnlyActive
            // stays false.
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, false);

            if (packetBody != null)
            {
                // The eight reads mirror the eight writes in GetBytes one for one, with the bool
                // seventh. Reordering either side breaks the pairing of every later field.
                BytesReader reader = new BytesReader(packetBody);
                this.Exchange = reader.GetString();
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
    public class DS_InstrumentsResult:QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.InstrumentsResult; }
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
        public DS_InstrumentsRequest Request
        {
            get;
            set;
        }

        public List<DS_InstrumentsResultItem> Result
        {
            get;
            set;
        }

        public DS_InstrumentsResult()
        {}

        public DS_InstrumentsResult(byte[] value, byte[] AES_key = null)
        {
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, true);

            if (packetBody != null)
            {
                // Block 0 carries the request packet; block 1 is split again into one
                // DS_InstrumentsResultItem packet per instrument.
                List<byte[]> block = Factory.GetBlockPackages(packetBody);
                // The nested request is read with the default null key rather than AES_key.
                if (block.Count > 0) 
                { this.Request = new DS_InstrumentsRequest(block[0]); }

                // The list exists whenever the body was read, even with no block 1; only a null
                // body leaves Result null.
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
            // Request must be set. It goes in ahead of the item block, in the order the
            // constructor expects, and is written with no key.
            value = BytesWriter.InsertBytes(this.Request.GetBytes(),value);
            value = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_InstrumentsResultItem>(this.Result),value);

            return Factory.CompletePacket(this.MsgID, value, AES_key, true);
        }

        /// <summary>
        /// Представление пакета в текстовом формате. Можно применять для записи файлов, вывода в лог, в строку.
        /// </summary>
        public override string[] GetCsvLines()
        {
            // Delegates to the base class's list overload of GetCsvLines, passing Result.
            return this.GetCsvLines(this.Result);
        }
    }

    [ComVisible (false)]
    public class DS_InstrumentsResultItem:QueryBase
    {

        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.InstrumentsResultItem; }
        }

        /// <summary>
        /// Always empty; the key of a reply comes from the request held by the enclosing result.
        /// </summary>
        public override string RefState
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Код биржи
        /// </summary>
        public string Identifier
        {
            get; set;
        }

        /// <summary>
        /// NSE: Компания. BSE: Символ
        /// </summary>
        public string Name
        {
            get; set;
        }

        public string Expiry
        {
            get; set;
        }

        /// <summary>
        /// A Double here, although the request's StrikePrice is text.
        /// </summary>
        public Double StrikePrice
        {
            get; set;
        }

        public string Product
        {
            get; set;
        }

        public string PriceQuotationUnit
        {
            get; set;
        }

        public string OptionType
        {
            get; set;
        }

        public string ProductMonth
        {
            get; set;
        }

        public string UnderlyingAsset
        {
            get; set;
        }

        public string UnderlyingAssetExpiry
        {
            get; set;
        }

        public string IndexName
        {
            get; set;
        }

        public string TradeSymbol
        {
            get; set;
        }

        /// <summary>
        /// QuotationLot, LowPriceRange and HighPriceRange are also doubles, read with GetDouble and
        /// written with the Double overload of SetData.
        /// </summary>
        public Double QuotationLot
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        public string TokenNumber
        {
            get; set;
        }

        public Double LowPriceRange
        {
            get; set;
        }

        public Double HighPriceRange
        {
            get; set;
        }

        public DS_InstrumentsResultItem()
        { }

        public DS_InstrumentsResultItem(byte[] value, byte[] AES_key = null)
        {
            // Item packets use the same false flag as the request packet.
            byte[] packetBody = Factory.GetPacketBody(MsgID, value, AES_key, false);

            if (packetBody != null)
            {
                // Seventeen reads in the order GetBytes writes them. The doubles sit at positions
                // 4, 13, 16 and 17, so changing a type or order on one side alone misaligns
                // everything after it.
                BytesReader reader = new BytesReader(packetBody);
                this.Identifier = reader.GetString();
                this.Name = reader.GetString();
                this.Expiry = reader.GetString();
                this.StrikePrice = reader.GetDouble();
                this.Product = reader.GetString();
                this.PriceQuotationUnit = reader.GetString();
                this.OptionType = reader.GetString();
                this.ProductMonth = reader.GetString();
                this.UnderlyingAsset = reader.GetString();
                this.UnderlyingAssetExpiry = reader.GetString();
                this.IndexName = reader.GetString();
                this.TradeSymbol = reader.GetString();
                this.QuotationLot = reader.GetDouble();
                this.Description = reader.GetString();
                this.TokenNumber = reader.GetString();
                this.LowPriceRange = reader.GetDouble();
                this.HighPriceRange = reader.GetDouble();
            }
        }

        /// <summary>
        /// Представление пакета в виде массива байтов. Используется для передачи структуры потоком TCP/IP
        /// </summary>
        public override byte[] GetBytes(byte[] AES_key = null)
        {
            // Writes the same seventeen values, in the same order and with the same types, that
            // the constructor reads.
            BytesWriter writer = new BytesWriter();
            writer.SetData(this.Identifier);
            writer.SetData(this.Name);
            writer.SetData(this.Expiry);
            writer.SetData(this.StrikePrice);
            writer.SetData(this.Product);
            writer.SetData(this.PriceQuotationUnit);
            writer.SetData(this.OptionType);
            writer.SetData(this.ProductMonth);
            writer.SetData(this.UnderlyingAsset);
            writer.SetData(this.UnderlyingAssetExpiry);
            writer.SetData(this.IndexName);
            writer.SetData(this.TradeSymbol);
            writer.SetData(this.QuotationLot);
            writer.SetData(this.Description);
            writer.SetData(this.TokenNumber);
            writer.SetData(this.LowPriceRange);
            writer.SetData(this.HighPriceRange);

            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key, false);
        }

        /// <summary>
        /// Представление пакета в текстовом формате. Можно применять для записи файлов, вывода в лог, в строку.
        /// </summary>
        public override string[] GetCsvLines()
        {
            List<string> lines = new List<string>();

            // Header names follow the property order, so each header column lines up with its
            // value column.
            lines.Add(string.Join(",", new string[] {
                "Identifier",
                "Name",
                "Expiry",
                "StrikePrice",
                "Product",
                "PriceQuotationUnit",
                "OptionType",
                "ProductMonth",
                "UnderlyingAsset",
                "UnderlyingAssetExpiry",
                "IndexName",
                "TradeSymbol",
                "QuotationLot",
                "Description",
                "TokenNumber",
                "LowPriceRange",
                "HighPriceRange"
                }));

            // The doubles are formatted with _culture, so a decimal comma cannot split them. Text
            // fields are not quoted.
            lines.Add(string.Join(",", new Object[] {
                this.Identifier,
                this.Name,
                this.Expiry,
                this.StrikePrice.ToString(_culture),
                this.Product,
                this.PriceQuotationUnit,
                this.OptionType,
                this.ProductMonth,
                this.UnderlyingAsset,
                this.UnderlyingAssetExpiry,
                this.IndexName,
                this.TradeSymbol,
                this.QuotationLot.ToString(_culture),
                this.Description,
                this.TokenNumber,
                this.LowPriceRange.ToString(_culture),
                this.HighPriceRange.ToString(_culture)
                }));

            // Always two lines: the header and this item's single row.
            return lines.ToArray();
        }
    }
}
