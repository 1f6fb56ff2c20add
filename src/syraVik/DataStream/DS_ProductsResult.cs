/*
 * Defines the products result message, which carries the products request it answers and a list of
 * product names as DS_StringType values. The body is two block packages: the encoded request, then
 * a nested block of strings. GetCsvLines prints the names as a one-column table under a "Product"
 * header.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_ProductsResult : QueryBase
    {
        public override byte MsgID
        {
            get { return (byte)Factory.MsgID.ProductsResult; }
        }

        public override string RefState
        {
            get {
                if (Request == null) return string.Empty;
                return Request.RefState;
            }
        }

        public DS_ProductsRequest Request { get; set; }

        public List<DS_StringType> Result { get; set; }

        public DS_ProductsResult() { }

        public DS_ProductsResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);
            if (body != null)
            {
                var pkgs = Factory.GetBlockPackages(body);
                // The first package is a complete request packet, decoded with no AES key.
                if (pkgs.Count > 0) Request = new DS_ProductsRequest(pkgs[0]);

                // A decoded body always yields a list, empty if the second package is missing. A
                // null body leaves Result null, which GetCsvLines treats as having no rows.
                Result = new List<DS_StringType>();
                if (pkgs.Count > 1)
                {
                    pkgs = Factory.GetBlockPackages(pkgs[1]);
                    foreach (var pkg in pkgs)
                        Result.Add(new DS_StringType(pkg));
                }
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var data = new byte[0];
            // Request and Result must be set before encoding.
            data = BytesWriter.InsertBytes(Request.GetBytes(), data);
            data = BytesWriter.InsertBytes(Factory.GetBytesBlock<DS_StringType>(Result), data);
            return Factory.CompletePacket(MsgID, data, AES_key);
        }

        public override string[] GetCsvLines()
        {
            var lines = new List<string>();
            lines.Add(string.Join(",", new[] { "Product" }));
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
