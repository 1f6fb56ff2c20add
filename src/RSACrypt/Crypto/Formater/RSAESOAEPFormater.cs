/*
 * Adds OAEP-style padding to a message before RSA encryption and removes it after decryption,
 * using the hash, mask generator, XOR and random seed from BaseFormater. Encode checks the size
 * and builds a block one octet shorter than the key. Decode accepts that block, or a key-length
 * block that starts with a zero octet. Salt and Padding must be set alike on both sides, since the
 * hash of Salt is checked on decode and a non-null Padding fixes the padding length.
 */
namespace RSACrypt.Crypto.Formater
{
    using System;
    using RSACrypt.Common;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Класс форматирования RSAES-OAEP.
    /// </summary>
    [ComVisible(false)]
    class RSAESOAEPFormater : BaseFormater
    {
        /// <summary>
        /// Ошибка данных.
        /// </summary>
        private const string errordata = "message too long";
        /// <summary>
        /// Ошибка шифрования.
        /// </summary>
        public const string errorencrypt = "Error encrypt data.";

        #region Поля.
        /// <summary>
        /// Дополнение.
        /// </summary>
        public byte[] Padding
        {
            get;
            set;
        }
        #endregion

        #region Кодирование, Декодирование.
        /// <summary>
        /// Закодировать данные.
        /// </summary>
        /// <param name="data">Кодируемые данные.</param>
        /// <param name="keybitsize">Битовая длина.</param>
        public byte[] Encode(byte[] data, int keybitsize)
        {
            int keylen = keybitsize / 8;
            // With SHA-1 (hashlength 20) and a 1024-bit key, keylen is 128, so at most 128 - 2 -
            // 40 = 86 octets fit.
            if (data.Length > keylen - 2 - 2 * hashlength)
            {
                throw new FormaterException(errordata);
            }
            return EMEOAEPEncode(data, keylen - 1);
        }

        /// <summary>
        /// метод кодирования данных.
        /// </summary>
        public byte[] EMEOAEPEncode(byte[] data, int emLen)
        {
            byte[] Constructor = new byte[] { 0x01 };
            if (data.Length > emLen - 2 * hashlength - 1 || emLen < 2 * hashlength + 1)
            {
                throw new FormaterException(errordata);
            }
            //Σ zero length message and Σ zero length parameter string.
            int pslength = emLen - data.Length - 2 * hashlength - 1;
            // A null Padding becomes pslength zero octets, and a supplied one must match that
            // length exactly. Example: emLen 127, 10 data octets and SHA-1 give 127 - 10 - 40 - 1
            // = 76.
            byte[] padding = Padding;
            if (padding == null)
            {
                padding = new byte[pslength];
                for (int n = 0; n < padding.Length; n++)
                {
                    padding[n] = 0;
                }
            }
            else
            {
                if (padding.Length != pslength)
                {
                    throw new FormaterException(errordata);
                }
            }
            // The data block is hash(Salt), then the padding, then 0x01, then the data. In the
            // example that is 20 + 76 + 1 + 10 = 107 octets, equal to emLen - hashlength, which is
            // the length the mask must have for Bitwise.
            byte[] salt = GetHash(Salt);
            byte[] border = Concatenation(salt, padding);
            border = Concatenation(border, Constructor);
            byte[] databuffer = Concatenation(border, data);
            // A random seed masks the data block, and the masked block then masks the seed. The
            // result, maskedSeed followed by maskedDB, is emLen octets long.
            byte[] rndbuffer = GetRandomBytes();
            byte[] generation = MGF(rndbuffer, emLen - hashlength);
            byte[] maskeddb = Bitwise(databuffer, generation);
            byte[] masked = MGF(maskeddb, hashlength);
            byte[] maskedseed = Bitwise(rndbuffer, masked);
            return Concatenation(maskedseed, maskeddb);
        }

        /// <summary>
        /// Декодиовать данные.
        /// </summary>
        /// <param name="data">Декодируемые данные.</param>
        /// <param name="keybitsize">Битовая длина.</param>
        public byte[] Decode(byte[] data, int keybitsize)
        {
            #region Отбрасываем старший нулевой октет блока длины ключа, как в EMEOAEPEncode (keylen - 1).
            // Only a block of exactly keylen octets that starts with zero loses its first octet;
            // any other input is used as it stands.
            int emlen = keybitsize / 8 - 1;
            if (data != null && data.Length == emlen + 1 && data[0] == 0)
            {
                byte[] emdata = new byte[emlen];
                Array.Copy(data, 1, emdata, 0, emlen);
                data = emdata;
            }
            #endregion

            if (data == null || data.Length < 2 * hashlength + 1)
            {
                throw new FormaterException(errorencrypt);
            }
            int kms = data.Length - hashlength;
            byte[] maskeedseed = new byte[hashlength];
            byte[] maskeeddb = new byte[kms];
            Array.Copy(data, maskeedseed, maskeedseed.Length);
            Array.Copy(data, maskeedseed.Length, maskeeddb, 0, maskeeddb.Length);
            // The masks are undone in reverse order: the seed mask comes from maskedDB, then the
            // DB mask comes from the recovered seed.
            byte[] seedmask = MGF(maskeeddb, hashlength);
            byte[] seed = Bitwise(maskeedseed, seedmask);
            byte[] dbmask = MGF(seed, kms);
            byte[] db = Bitwise(maskeeddb, dbmask);
            byte[] salt = GetHash(Salt);
            for (int n = 0; n < hashlength; n++)
            {
                if (db[n] != salt[n])
                {
                    throw new FormaterException(errordata);
                }
            }
            int index = hashlength;
            // Without Padding, only zero octets may come before the first 0x01. Another value
            // first, or no 0x01 at all, throws; otherwise index stops on the marker.
            if (Padding == null)
            {
                bool correct = true;
                for (; index < db.Length; index++)
                {
                    if (db[index] == 1)
                    {
                        correct = false;
                        break;
                    }
                    //До байта 0x01 допустимы только нули.
                    if (db[index] != 0)
                    {
                        break;
                    }
                }
                if (correct)
                {
                    throw new FormaterException(errordata);
                }
            }
            else
            {
                // With Padding set, that many octets are skipped without being read, and the next
                // octet must be 0x01.
                index += Padding.Length;
                //Должен быть байт 0x01.
                if (db[index] != 0x01)
                {
                    throw new FormaterException(errordata);
                }
            }
            // Everything after the 0x01 marker is the message, which is empty when the marker is
            // the last octet.
            index++;

            byte[] buffer = new byte[db.Length - index];
            Array.Copy(db, index, buffer, 0, buffer.Length);
            return buffer;
        }
        #endregion
    }
}
