/*
 * Builds a byte buffer by appending values in call order: numbers and bools in BitConverter's host
 * byte order, and strings as a 4-byte length followed by UTF-8 bytes. SetData picks the writer
 * from the runtime type of its argument. Every writer goes through InsertBytes, which allocates a
 * new array on each call, and callers collect the result with GetBytes.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    class BytesWriter
    {
        private byte[] _dataArray;

        public BytesWriter()
        {
            _dataArray = new byte[0];
        }

        public BytesWriter(byte[] value):this()
        {
            // Later writes are appended after the supplied bytes; the passed array itself is not
            // changed, because InsertBytes always builds a new one.
            _dataArray = value;
        }

        public byte[] GetBytes()
        {
            return _dataArray;
        }

        public void SetByte(byte value)
        {
            _dataArray = InsertBytes(new[] { value }, _dataArray);
        }

        public void SetInt32(int value)
        {
            _dataArray = InsertBytes(BitConverter.GetBytes(value), _dataArray);
        }

        public void SetInt64(long value)
        {
            _dataArray = InsertBytes(BitConverter.GetBytes(value), _dataArray);
        }

        public void SetDouble(double value)
        {
            _dataArray = InsertBytes(BitConverter.GetBytes(value), _dataArray);
        }

        public void SetString(string value)
        {
            // A null or empty string is written as "-", so a reader gets "-" back rather than an
            // empty string; for example, "" becomes a length of 1 followed by one byte.
            if (string.IsNullOrEmpty(value))
            {
                value = "-";
            }
            var byte_value = UTF8Encoding.UTF8.GetBytes(value);
            _dataArray = InsertBytes(BitConverter.GetBytes(byte_value.Length), _dataArray);
            _dataArray = InsertBytes(byte_value, _dataArray);
        }

        public void SetBool(bool value)
        {
            _dataArray = InsertBytes(BitConverter.GetBytes(value), _dataArray);
        }

        public void SetData(object value)
        {
            // Null becomes an empty string, which SetString then writes as "-".
            if (value == null)
            {
                value = string.Empty;
            }

            if (value is Int32)
                SetInt32((Int32)value);
            else if (value is double)
                SetDouble((double)value);
            else if (value is string)
                SetString((string)value);
            else if (value is long)
                SetInt64((long)value);
            else if (value is bool)
                SetBool((bool)value);
            else if (value is byte)
                SetByte((byte)value);
            else
                throw new Exception("Not implemented Type");
        }


        /// <summary>
        /// Appends value after destination, whatever the name suggests: a 3-byte destination and a
        /// 2-byte value give a 5-byte result with value at offsets 3 and 4.
        /// </summary>
        internal static byte[] InsertBytes(byte[] value, byte[] destination)
        {
            int source_length = destination.Length;
            byte[] target = new byte[source_length + value.Length];
            System.Buffer.BlockCopy(destination, 0, target, 0, source_length);
            System.Buffer.BlockCopy(value, 0, target, source_length, value.Length);
            return target;
        }

    }
}
