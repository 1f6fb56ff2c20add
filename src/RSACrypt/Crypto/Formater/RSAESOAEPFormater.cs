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
            if (Padding == null)
            {
                Padding = new byte[pslength];
                for (int n = 0; n < Padding.Length; n++)
                {
                    Padding[n] = 0;
                }
            }
            else
            {
                if (Padding.Length != pslength)
                {
                    throw new FormaterException(errordata);
                }
            }
            byte[] salt = GetHash(Salt);
            byte[] border = Concatenation(salt, Padding);
            border = Concatenation(border, Constructor);
            byte[] databuffer = Concatenation(border, data);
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
        public byte[] Decode(byte[] data)
        {
            if (data == null || data.Length < 2 * hashlength + 1)
            {
                throw new FormaterException(errorencrypt);
            }
            int kms = data.Length - hashlength;
            byte[] maskeedseed = new byte[hashlength];
            byte[] maskeeddb = new byte[kms];
            Array.Copy(data, maskeedseed, maskeedseed.Length);
            Array.Copy(data, maskeedseed.Length, maskeeddb, 0, maskeeddb.Length);
            byte[] seedmask = MGF(maskeeddb, hashlength);
            byte[] seed = Bitwise(maskeedseed, seedmask);
            byte[] dbmask = MGF(seed, kms);
            byte[] db = Bitwise(maskeeddb, dbmask);
            int index = hashlength;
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
                }
                if (correct)
                {
                    throw new FormaterException(errordata);
                }
            }
            else
            {
                index += Padding.Length;
                //Должен быть байт 0x01.
                if (db[index] != 0x01)
                {
                    throw new FormaterException(errordata);
                }
            }
            index++;

            byte[] buffer = new byte[db.Length - index];
            Array.Copy(db, index, buffer, 0, buffer.Length);
            return buffer;
        }
        #endregion
    }
}
