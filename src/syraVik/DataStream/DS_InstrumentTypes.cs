/*
 * Defines the request and result messages for listing the instrument types of an exchange. The
 * request is a flat message holding two strings, exchange and then user tag. BytesWriter encodes
 * them and BytesReader reads them back in the same order. The result nests the whole encoded
 * request as its first block package and a block of DS_StringType values as its second, so a reply
 * carries the request it answers. Its RefState is the request's key, and GetCsvLines turns the
 * values into a one-column table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_InstrumentTypesRequest : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.InstrumentTypesRequest; }
        }

        public override string RefState
        {
            // Example: Exchange "xyz" gives "INSTRUMENTTYPES:XYZ", and a null Exchange
            // concatenates as empty, giving "INSTRUMENTTYPES:". UserTag plays no part in the key.
            get { return ("InstrumentTypes:" + Exchange).ToUpper(); }
        }

        public string Exchange { get; set; }

        public string UserTag { get; set; }

        public DS_InstrumentTypesRequest() { }

        public DS_InstrumentTypesRequest(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key, false);
            if (body != null)
            {
                // Fields are read in the order GetBytes writes them, so changing either side alone
                // breaks decoding.
                var reader = new BytesReader(body);
                Exchange = reader.GetString();
                UserTag = reader.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var w = new BytesWriter();
            w.SetData(Exchange);
            w.SetData(UserTag);

            return Factory.CompletePacket(MsgID, w.GetBytes(), AES_key, false);
        }
    }

    [ComVisible(false)]
    public class DS_InstrumentTypesResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.InstrumentTypesResult; }
        }

        public override string RefState
        {
            get
            {
                // Without a decoded or assigned request there is no key, so the empty string is
                // returned.
                if (Request == null) return string.Empty;
                return Request.RefState;
            }
        }

        public DS_InstrumentTypesRequest Request { get; set; }

        public List<DS_StringType> Result { get; set; }

        public DS_InstrumentTypesResult() { }

        public DS_InstrumentTypesResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);
            if (body == null) return;

            var pkgs = Factory.GetBlockPackages(body);
            // The first package is a complete request packet from Request.GetBytes and is decoded
            // with no AES key.
            if (pkgs.Count > 0) Request = new DS_InstrumentTypesRequest(pkgs[0]);

            // A body holding only the request package still yields an empty list, not null. A null
            // body returns earlier and leaves Result null.
            Result = new List<DS_StringType>();
            if (pkgs.Count > 1)
            {
                pkgs = Factory.GetBlockPackages(pkgs[1]);
                foreach (var pkg in pkgs)
                    Result.Add(new DS_StringType(pkg));
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var data = new byte[0];
            // Request and Result must both be set. The request is encoded without a key and
            // nested, and only the completed outer packet uses AES_key.
            data = BytesWriter.InsertBytes(Request.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(Result), data);
            return Factory.CompletePacket(MsgID, data, AES_key);
        }

        public override string[] GetCsvLines()
        {
            var lines = new List<string>();
            lines.Add(string.Join(",", new[] { "InstrumentType" }));
            if (Result != null)
            {
                foreach (var g in Result)
                {
                    lines.Add(string.Join(",", new[] { g.Value }));
                }
            }

            return lines.ToArray();
        }
    }
}
