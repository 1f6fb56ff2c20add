/*
 * Reads values one after another from a byte array, advancing a single cursor, so the calls must
 * follow the order in which the values were written. Multi-octet numbers go through BitConverter
 * and so use the platform byte order. Strings carry a four-octet length prefix before the UTF-8
 * text. When too few octets remain, a getter returns its default value (0, false or an empty
 * string) and moves the cursor to the end, so every later call also returns defaults rather than
 * throwing.
 */
namespace syraVik.DataStream
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    class BytesReader
    {
        /// <summary>
        /// Массив байтов данных.
        /// </summary>
        private byte[] _dataBytes;

        /// <summary>
        /// Указатель чтения данных.
        /// </summary>
        private int _cursor;

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        private BytesReader()
        {
            _cursor = 0;
            _dataBytes = new byte[0];
        }

        /// <summary>
        /// Конструктор общего назначения.
        /// </summary>
        /// <param name="value">Массив байтов</param>
        public BytesReader(byte[] value) : this()
        {
            // The array is kept by reference, not copied, so the reader sees any later changes the
            // caller makes to it.
            _dataBytes = value;
            _cursor = 0;
        }

        /// <summary>
        /// Получить байт.
        /// </summary>
        public byte GetByte()
        {
            byte iresult = 0;
            if (_dataBytes.Length > _cursor)
            {
                int rest = _dataBytes.Length - _cursor;
                if (rest >= 1)
                {
                    iresult = _dataBytes[_cursor];
                    _cursor += 1;
                }
                else
                {
                    _cursor += rest;
                }
            }
            return iresult;
        }

        /// <summary>
        /// Получить число.
        /// </summary>
        public int GetInt32()
        {
            int iresult = 0;
            if (_dataBytes.Length > _cursor)
            {
                int rest = _dataBytes.Length - _cursor;
                // An int needs four octets. With only three left, for example, 0 is returned and
                // those three octets are skipped.
                if (rest >= 4)
                {
                    iresult = BitConverter.ToInt32(_dataBytes, _cursor);
                    _cursor += 4;
                }
                else
                {
                    _cursor += rest;
                }
            }
            return iresult;
        }

        /// <summary>
        /// Получить число 64 бит.
        /// </summary>
        public long GetInt64()
        {
            long lresult = 0;
            if (_dataBytes.Length > _cursor)
            {
                int rest = _dataBytes.Length - _cursor;
                // The same rule applies with eight octets here and in GetDouble.
                if (rest >= 8)
                {
                    lresult = BitConverter.ToInt64(_dataBytes, _cursor);
                    _cursor += 8;
                }
                else
                {
                    _cursor += rest;
                }
            }
            return lresult;
        }

        /// <summary>
        /// Получить широкое число.
        /// </summary>
        public double GetDouble()
        {
            double lresult = 0;
            if (_dataBytes.Length > _cursor)
            {
                int rest = _dataBytes.Length - _cursor;
                if (rest >= 8)
                {
                    lresult = BitConverter.ToDouble(_dataBytes, _cursor);
                    _cursor += 8;
                }
                else
                {
                    _cursor += rest;
                }
            }
            return lresult;
        }

        /// <summary>
        /// Получить строку в формете UTF-8.
        /// </summary>
        public string GetString()
        {
            string buffer = string.Empty;
            if (_dataBytes.Length > _cursor)
            {
                int rest = _dataBytes.Length - _cursor;
                if (rest >= 4)
                {
                    // Example on a little-endian platform: 03 00 00 00 61 62 63 reads "abc" and
                    // moves the cursor by 7.
                    int length = BitConverter.ToInt32(_dataBytes, _cursor);
                    _cursor += 4;
                    // A zero or negative length yields an empty string after consuming only the
                    // prefix, and a length larger than what remains moves the cursor to the end.
                    if (length > 0 && _dataBytes.Length - _cursor >= length)
                    {
                        byte[] buff = new byte[length];
                        System.Buffer.BlockCopy(_dataBytes, _cursor, buff, 0, length);
                        // Surrounding whitespace is trimmed from the decoded text.
                        buffer = UTF8Encoding.UTF8.GetString(buff, 0, length).Trim();
                        _cursor += length;
                    }
                    else if (length > 0)
                    {
                        _cursor = _dataBytes.Length;
                    }
                }
                else
                {
                    _cursor += rest;
                }
            }
            // A single hyphen is read back as an empty string, so it and a zero length give the
            // same result.
            if (buffer == "-")
            {
                buffer = string.Empty;
            }
            return buffer;
        }

        /// <summary>
        /// Получить булево значение.
        /// </summary>
        public bool GetBool()
        {
            bool bresult = false;
            if (_dataBytes.Length > _cursor)
            {
                int rest = _dataBytes.Length - _cursor;
                if (rest >= 1)
                {
                    // Any non-zero octet reads as true.
                    bresult = BitConverter.ToBoolean(_dataBytes, _cursor);
                    _cursor += 1;
                }
                else
                {
                    _cursor += rest;
                }
            }
            return bresult;
        }
    }
}
