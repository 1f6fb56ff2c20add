namespace RSACrypt.Crypto.Formater
{
    using System;
    using System.Linq;
    using RSACrypt.Common;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Класс форматирования EMSA-PKCS1-v1_5.
    /// </summary>
    [ComVisible(false)]
    class EMSAPKCS1v1_5Formater
    {
        /// <summary>
        /// Закодировать строку битов RSA.
        /// </summary>
        /// <param name="hash">Закодированный хэш.</param>
        /// <param name="digestinfo">Конкатенация ОИД.</param>
        /// <param name="keybitsize">Длина ключа в битах.</param>
        public byte[] Encode(byte[] hash, byte[] digestinfo, int keybitsize)
        {
            // Bits are truncated to whole bytes, so a 1000-bit key gives 125.
            int keylen = keybitsize / 8;
            byte[] concatenation = new byte[digestinfo.Length + hash.Length];
            // The 11 octets are 0x00, 0x01, at least eight 0xFF and the 0x00 separator.
            if (keylen < concatenation.Length + 11)
            {
                //intended encoded message length too short
                throw new FormaterException("intended encoded message length too short");
            }
            Array.Copy(digestinfo, 0, concatenation, 0, digestinfo.Length);
            Array.Copy(hash, 0, concatenation, digestinfo.Length, hash.Length);
            // PS fills the rest. With keylen 128 and a 35-byte digestinfo+hash, PS is 128 - 35 - 3
            // = 90 bytes of 0xFF.
            byte[] buffer = new byte[keylen - concatenation.Length - 3];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0xFF;
            }
            byte[] encodedmessage = new byte[keylen];
            encodedmessage[0] = 0x00;
            encodedmessage[1] = 0x01;
            Array.Copy(buffer, 0, encodedmessage, 2, buffer.Length);
            encodedmessage[buffer.Length + 2] = 0;
            Array.Copy(concatenation, 0, encodedmessage, buffer.Length + 3, concatenation.Length);
            return encodedmessage;
        }

        /// <summary>
        /// Декодировать строку битов RSA.
        /// </summary>
        /// <param name="hash">Хэшируемые данные.</param>
        /// <param name="digestinfo">Ожидаемая конкатенация ОИД.</param>
        /// <param name="signature">Данные для проверки.</param>
        /// <param name="keybitsize">Длина ключа в битах.</param>
        public byte[] Decode(byte[] hash, byte[] digestinfo, byte[] signature, int keybitsize)
        {
            #region Приводим в соответствие длины рассчитанных данных и данных для проверки.
            // The integer from the RSA operation can lose its leading zero octet. It is put back
            // by shifting the data one position right.
            if (signature.Length < keybitsize / 8)
            {
                byte[] newbuffer = new byte[keybitsize / 8];
                newbuffer[0] = 0;
                Array.Copy(signature, 0, newbuffer, 1, signature.Length);
                signature = newbuffer;
            }
            #endregion

            #region Получаем данные подписи.
            //Проверить первые два октета.
            if (signature[0] != 0x00 || signature[1] != 0x01)
            {
                throw new FormaterException("Wrong format of the signature.");
            }
            //Проверить октеты последовательности PS только значениями 0xFF.
            int pslength = 2;
            for (; pslength < signature.Length; pslength++)
            {
                //Как только значение не равно 0xFF - цикл прерывается.
                if (signature[pslength] != 0xFF)
                {
                    break;
                }
            }
            //Длина последовательности PS меньше 8 байтов.
            if (pslength < 10)
            {
                throw new FormaterException("Wrong format of the signature.");
            }
            //Проверить синтаксис структуры РКС.
            if (pslength == signature.Length || signature[pslength] != 0x00)
            {
                throw new FormaterException("Wrong format of the signature.");
            }
            pslength++;
            //Получить ОИД.
            byte[] OID = new byte[signature.Length - pslength - hash.Length];
            Array.Copy(signature, pslength, OID, 0, OID.Length);
            if (!OID.SequenceEqual(digestinfo))
            {
                throw new FormaterException("Wrong format of the signature.");
            }

            //Получить хэш.
            pslength += OID.Length;
            byte[] ochash = new byte[signature.Length - pslength];
            Array.Copy(signature, pslength, ochash, 0, ochash.Length);
            if (ochash.Length != hash.Length)
            {
                throw new FormaterException("Wrong format of the signature.");
            }
            #endregion

            //Все ОК вернём.
            return ochash;
        }
    }
}
