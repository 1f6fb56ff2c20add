/*
 * Base for every message type: subclasses supply the id, state label, byte encoding and CSV lines,
 * while this class turns those lines into files or text and treats the first line as a header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace syraVik.DataStream
{

    [ComVisible(false)]
    public abstract class QueryBase : IQuery
    {
        protected CultureInfo _culture = CultureInfo.InvariantCulture;

        protected QueryBase()
        {

        }

        #region IQuery Members

        public abstract byte MsgID { get; }
        public abstract string RefState { get; }

        public abstract byte[] GetBytes(byte[] AES_key);

        public virtual string[] GetCsvLines()
        {
            return new string[0];
        }

        public void SaveToCsv(string path, bool append)
        {
            var lines = GetCsvLines();
            if (append)
            {
                // Appending to a non-empty file drops this object's header line so the file keeps
                // a single header; a missing or empty file gets the header.
                if (File.Exists(path) && File.ReadLines(path).Count() > 0)
                {
                    lines = lines.Skip(1).ToArray();
                }
                File.AppendAllLines(path, lines);
            }
            else
            {
                File.WriteAllLines(path, lines);
            }
        }

        public string GetCsv()
        {
            var lines = this.GetCsvLines();
            var builder = new StringBuilder();

            foreach (var itm in lines)
            {
                builder.AppendLine(itm);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Merges child rows under one header: the first child that yields any line contributes its
        /// header, and later children skip their first line. Children returning [H, r1] and [H, r2]
        /// give [H, r1, r2].
        /// </summary>
        protected string[] GetCsvLines(IEnumerable<IQuery> childs)
        {
            var result = new List<string>();
            if (childs != null)
            {
                foreach (var row in childs)
                {

                    var skips = result.Count > 0 ? 1 : 0;
                    var lines = row.GetCsvLines().Skip(skips);
                    result.AddRange(lines);
                }
            }
            return result.ToArray();
        }

        #endregion
    }
}
