/*
 * Frames messages for the wire and unpacks them again. CompletePacket builds a 4-byte length, the
 * message id byte and an optional body that is gzip-compressed first and AES-encrypted second.
 * GetPacketBody reverses this on a packet whose length prefix is already removed: it skips the id
 * byte, decrypts and then decompresses. GetBytesBlock joins whole packets behind one more length
 * field, and GetBlockPackages splits a run of length-prefixed records back into id-plus-body
 * arrays for GetPaketID and the message constructors. Both ends must choose the same compression,
 * encryption and key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    class Factory
    {
        #region ENUMS

        /// <summary>
        /// Each value is the single id byte that follows a packet's length prefix; these numbers
        /// travel on the wire, so existing entries must keep their values.
        /// </summary>
        public enum MsgID : byte
        {
            Error = 0x0,
            Echo = 0x1,
            RSAKey = 0x2,
            AESKey = 0x3,
            Authenticate = 0x4,
            AuthenticateResult = 0x5,
            RequestAcceptResult = 0x6,
            StringType = 0x7,
            RealtimeSubscriptionRequest = 0x8,
            ExchangesResult = 0x9,
            InstrumentsRequest = 0xa,
            InstrumentsResult = 0xb,
            InstrumentsResultItem = 0xc,
            RequestError = 0xd,
            ExchangesRequest = 0xe,
            RealtimeResult = 0xf,
            HistoryRequest = 0x10,
            HistoryOHLCResult = 0x11,
            HistoryOHLCResultItem = 0x12,
            HistoryTickResult = 0x13,
            HistoryTickResultItem = 0x14,
            LastExchangeMessagesRequest = 0x15,
            LastExchangeMessagesResult = 0x16,
            LastExchangeMessagesResultItem = 0x17,
            LastMarketMessagesRequest = 0x18,
            LastMarketMessagesResult = 0x19,
            LastMarketMessagesResultItem = 0x1a,
            LastQuoteRequest = 0x1b,
            LastQuoteResult = 0x1c,
            Int32Type = 0x1d,
            LastQuoteArrayRequest = 0x1e,
            LastQuoteArrayResult = 0x1f,
            StrikePricesRequest = 0x20,
            StrikePricesResult = 0x21,
            OptionTypesRequest = 0x22,
            OptionTypesResult = 0x23,
            ExpiryDatesRequest = 0x24,
            ExpiryDatesResult = 0x25,
            ProductsRequest = 0x26,
            ProductsResult = 0x27,
            InstrumentTypesRequest = 0x28,
            InstrumentTypesResult = 0x29,
            SnapshotRequest = 0x2a,
            SnapshotResult = 0x2b,
            SnapshotResultItem = 0x2c,
            SnapShotType = 0x2d,
            ANY_SIMPLE = 0x2e,
            FundamentalInstrumentsRequest = 0x2f,
            FundamentalInstrumentsResult = 0x30,
            FundamentalIndicatorsRequest = 0x31,
            FundamentalIndicatorsResult = 0x32,
            FundamentalIndicatorsResultItem = 0x33,
            FundamentalSupportedIndicatorsRequest = 0x34,
            FundamentalSupportedIndicatorsResult = 0x35,
            FundamentalSupportedIndicatorsResultItem = 0x36,
            FundamentalDataRequest = 0x37,
            FundamentalDataResult = 0x38,
            FundamentalDataResultItem = 0x39,
            LimitationRequest = 0x3a,
            LimitationResult = 0x3b,
            GeneralLimitationParamsResult = 0x3c,
            ExchangePermissionsParamsResult = 0x3d,
            FunctionPermissionsParamsResult = 0x3e,
            HistoryLimitationParamsResult = 0x3f,
            RegisterApplicationRequest = 0x40,
            RegisterApplicationResult = 0x41,
            DeactivateApplicationRequest = 0x42,
            DeactivateApplicationResult = 0x43,
            ApplicationAccessRequest = 0x44,
            ApplicationAccessResult = 0x45,
            AllowVMRunningResult = 0x46,
            AllowServerOSRunning = 0x47,
            ServerInfoRequest = 0x48,
            ServerInfoResult = 0x49,
            SnapshotSubscriptionRequest = 0x4A,
            RealtimeSnapshotResult = 0x4B,
            InstrumentsOnSearchRequest = 0x4C,
            InstrumentsOnSearchResult = 0x4D,
            RegisterApplicationEnhancedRequest = 0x4E,
            ApplicationAccessEnhancedRequest = 0x4F,
            AuthenticateEnhanced = 0x50,
            LastQuoteShortRequest = 0x51,
            LastQuoteShortResult = 0x52,
            LastQuoteShortWithCloseRequest = 0x53,
            LastQuoteShortWithCloseResult = 0x54,
            LastQuoteArrayShortRequest = 0x55,
            LastQuoteArrayShortResult = 0x56,
            LastQuoteArrayShortWithCloseRequest = 0x57,
            LastQuoteArrayShortWithCloseResult = 0x58,
            ExchangeSnapshotRequest = 0x59,
            ExchangeSnapshotResult = 0x5A,
            ExchangeSnapshotItem = 0x5B,
            LastQuoteOptionChainRequest = 0x5C,
            LastQuoteOptionChainResult = 0x5D,
            SnapshotLimitationParamsResult = 0x5E,
            LastQuoteOptionGreeksRequest = 0x5F,
            LastQuoteOptionGreeksResult = 0x60,
            LastQuoteArrayOptionGreeksRequest = 0x61,
            LastQuoteArrayOptionGreeksResult = 0x62,
            SubscribeQuoteOptionGreeksRequest = 0x63,
            QuoteOptionGreeksResult = 0x64,
            OptionGreeksChainWithQuoteRequest = 0x65,
            OptionGreeksChainWithQuoteResult = 0x66,
            ExchangeSnapshotAfterMarketRequest = 0x67,
            ExchangeSnapshotAfterMarketResult = 0x68,
            RealtimeGreeksSubscriptionRequest = 0x69,
            RealtimeGreeksResult = 0x6A,
            RealtimeOptionChainSubscriptionRequest = 0x6B,
            RealtimeOptionChainResult = 0x6C,
            LastGainersLosersRequest = 0x6D,
            LastGainersLosersResult = 0x6E,
            RealtimeGainersLosersSubscriptionRequest = 0x6F,
            RealtimeGainersLosersResult = 0x70,
            RealtimeOptionChainGreeksSubscriptionRequest = 0x71,
            RealtimeOptionChainGreeksResult = 0x72,
        };

        #endregion

        /// <summary>
        /// Allows month, day and hour without leading zeros, uses a 12-hour clock with an AM/PM
        /// designator, and is parsed under the invariant culture.
        /// </summary>
        public const string DATETIME_MASK = "M/d/yyyy h:mm:ss tt";

        /// <summary>
        /// Expects bytes that start at the id byte, such as a record from GetBlockPackages; the
        /// byte read is cast to MsgID whether or not the enum defines it.
        /// </summary>
        public static Factory.MsgID GetPaketID(byte[] value)
        {
            var reader = new BytesReader(value);
            return (MsgID)reader.GetByte();
        }

        public static byte[] CompletePacket(byte msgID, byte[] body, byte[] AES_key = null, bool compress = false)
        {
            var result = new byte[0];
            if (body != null)
            {
                // Compression comes before encryption so that GetPacketBody can decrypt first and
                // decompress second; compress stays false unless a caller passes it.
                if (compress)
                    body = CompressBytes(body);
                if(AES_key != null)
                    body = AESManager.Encrypt(AES_key, body);
            }
            
            var kernels = new BytesWriter();
            // A boxed byte goes to SetByte, so kernelsByte is always one byte long.
            kernels.SetData(msgID);
            var kernelsByte = kernels.GetBytes();

            // The length prefix counts the id byte plus the body but not itself: a 10-byte body
            // gives a prefix of 11 and a 15-byte packet.
            result = BytesWriter.InsertBytes(BitConverter.GetBytes(kernelsByte.Length + (body != null ? body.Length : 0)), result);
            result = BytesWriter.InsertBytes(kernelsByte, result);
            if (body != null)
            {
                result = BytesWriter.InsertBytes(body, result);
            }
            return result;
        }

        /// <summary>
        /// Takes a packet without its length prefix and returns null for null or empty input.
        /// Otherwise it returns the bytes after the first one, decrypted when a key is given and
        /// then decompressed when compressed is set. For input [id, a, b, c] with no key the result
        /// is [a, b, c].
        /// </summary>
        public static byte[] GetPacketBody(byte msgID, byte[] value, byte[] AES_key = null, bool compressed = false)
        {
            int PositionDelta = 1;
            byte[] result = null;
            var length = value != null ? value.Length : 0;

            if (value != null && value.Length > 0)
            {
                result = new byte[length - PositionDelta];

                try
                {
                   
                    System.Buffer.BlockCopy(value, PositionDelta, result, 0, result.Length);
                }
                catch (Exception)
                {
                }
                if(AES_key != null)
                    result = AESManager.Decrypt(AES_key, result);
                if (compressed)
                    result = DeCompressBytes(result);
            }
            return result;
        }

        /// <summary>
        /// Each item produces a full packet with its own length prefix, and the outer 4-byte field
        /// holds the total size of those packets. Two items with 5-byte bodies give two 10-byte
        /// packets, a block value of 20 bytes and a 24-byte result.
        /// </summary>
        public static byte[] GetBytesBlock<T>(IEnumerable<T> value, byte[] AES_key = null) where T : QueryBase
        {
            var block_value = value.SelectMany(itm => itm.GetBytes(AES_key)).ToArray();
            var result = new byte[0];
            result = BytesWriter.InsertBytes(BitConverter.GetBytes(block_value.Length), result);
            result = BytesWriter.InsertBytes(block_value, result);
            return result;
        }

        /// <summary>
        /// Walks consecutive length-prefixed records and returns each record's content without its
        /// prefix. It stops quietly when fewer than 4 bytes remain or a length is negative, so any
        /// trailing partial data is dropped.
        /// </summary>
        public static List<byte[]> GetBlockPackages(byte[] value)
        {
            var packages = new List<byte[]>();

            int indx = 0;
            int content_indx = 0;

            while (indx < value.Length)
            {
                if (value.Length - indx < 4)
                    break;

                var contentLength = BitConverter.ToInt32(value, indx);

                if (contentLength < 0)
                    break;

                // indx and content_indx advance by the same amount; a length larger than the bytes
                // left makes the BlockCopy below throw ArgumentException.
                indx += contentLength + 4;

                var package = new byte[contentLength];

                System.Buffer.BlockCopy(value, content_indx + 4, package, 0, contentLength);
                content_indx += contentLength + 4;
                packages.Add(package);
            }
            return packages;
        }

        public static byte[] SimplesGetBytes(byte[] value)
        {
            // Wraps arbitrary bytes under the ANY_SIMPLE id with no compression or encryption;
            // SimplesGetBody undoes this once the length prefix is removed.
            return CompletePacket((byte)MsgID.ANY_SIMPLE,  value);
        }

        public static byte[] SimplesGetBody(byte[] value)
        {
            return GetPacketBody((byte)MsgID.ANY_SIMPLE, value);
        }

        public static DateTime ParseDateSpec(string value)
        {
            DateTime result = DateTime.MinValue;
            // On a failed parse TryParseExact sets result to default(DateTime), so null or
            // mismatched input returns DateTime.MinValue.
            DateTime.TryParseExact(value, Factory.DATETIME_MASK, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
            return result;
        }

        /// <summary>
        /// Returns the gzip data behind a 4-byte field holding the uncompressed length, which
        /// DeCompressBytes uses to bound its output; 1000 input bytes that compress to 300 give a
        /// 304-byte result that starts with 1000.
        /// </summary>
        public static byte[] CompressBytes(byte[] buffer)
        {           
            byte[] resultbyte = null;
            using (var ms = new MemoryStream())
            {           
                // leaveOpen is true so the memory stream stays readable after the gzip stream
                // closes; closing the gzip stream first flushes the remaining compressed data and
                // trailer before ToArray.
                using (var gZipStream = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    gZipStream.Write(buffer, 0, buffer.Length);
                    gZipStream.Close();                
                }
                ms.Position = 0;
                var result = ms.ToArray();
                resultbyte = new byte[result.Length + 4];
                System.Buffer.BlockCopy(result, 0, resultbyte, 4, result.Length);
                System.Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, resultbyte, 0, 4);
                ms.Close();
            }                      
            return resultbyte;
        }

        public static byte[] DeCompressBytes(byte[] gzBuffer)
        {           
            byte[] buffer = null;
            // Throws ArgumentException if the buffer is shorter than 4 bytes; a negative length
            // skips decompression and returns null.
            int length = BitConverter.ToInt32(gzBuffer, 0);
            if (length >= 0 && length < Int32.MaxValue)
            {
                using (var ms = new MemoryStream())
                {
                    // Copies everything after the length field so that the gzip stream starts at
                    // the gzip header.
                    ms.Write(gzBuffer, 4, gzBuffer.Length - 4);
                    ms.Position = 0;
                    using (var output = new MemoryStream())
                    {
                        using (var gZipStream = new GZipStream(ms, CompressionMode.Decompress))
                        {
                            var chunk = new byte[81920];
                            int read;
                            // Reads in chunks of 81920 bytes and never asks for more than the
                            // bytes still missing. Output therefore stops at the recorded length
                            // even if the stream holds more, and ends early if the stream runs out
                            // first.
                            while (output.Length < length &&
                                   (read = gZipStream.Read(chunk, 0, (int)Math.Min(chunk.Length, length - output.Length))) > 0)
                            {
                                output.Write(chunk, 0, read);
                            }
                            gZipStream.Close();
                        }
                        buffer = output.ToArray();
                    }
                    ms.Close();
                }                
            }            
            return buffer;
        }
    }
}
