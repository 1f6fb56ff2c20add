/*
 * Builds and strips PKCS #1 v1.5 encryption blocks of the form 0x00 0x02 PS 0x00 message, one key
 * length long, where PS is random non-zero octets from GetRngCryptoNonZeroArray. Decode reverses
 * Encode and returns the octets after the zero separator.
 */
namespace RSACrypt.Crypto.Formater
{
    using System;
    using RSACrypt.Common;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;

    /// <summary>
    /// Класс форматирования RSAES-PKCS1-v1_5.
    /// </summary>
    [ComVisible(false)]
    class RSAESPKCSFormater
    {
        /// <summary>
        /// Метод кодирования данных.
        /// </summary>
        public byte[] Encode(byte[] message, int keybitsize)
        {
            int enckeysize = keybitsize / 8;
            int messagelength = message.Length;
            // Eleven octets go to the two header octets, the separator and at least eight PS
            // octets, so a 1024-bit key (128 octets) takes up to 117 message octets.
            if (messagelength > enckeysize - 11)
            {
                throw new FormaterException("message too long");
            }
            // With 128 octets and a 20-octet message, PS is 128 - 20 - 3 = 105 octets, and the
            // block is 2 + 105 + 1 + 20 = 128.
            byte[] PS = GetRngCryptoNonZeroArray(enckeysize - messagelength - 3);
            if(PS.Length < 8)
            {
                throw new FormaterException("PS.Length < 8");
            }
            byte[] encodedmessage = new byte[enckeysize];
            encodedmessage[0] = 0;
            encodedmessage[1] = 2;
            Array.Copy(PS, 0, encodedmessage, 2, PS.Length);
            encodedmessage[PS.Length + 2] = 0;
            Array.Copy(message, 0, encodedmessage, PS.Length + 3, message.Length);
            return encodedmessage;
        }

        /// <summary>
        /// Метод декодирования данных.
        /// </summary>
        public byte[] Decode(byte[] message, int keybitsize)
        {
            byte[] data = null;
            #region Корректируем размер сообщения.
            // The copy starts at offset 1, which restores one leading zero octet to a short input.
            if (message.Length < keybitsize / 8)
            {
                byte[] tempmessage = new byte[keybitsize / 8];
                tempmessage[0] = 0;
                Array.Copy(message, 0, tempmessage, 1, message.Length);
                message = tempmessage;
            }
            #endregion

            if (message.Length < 11)
            {
                throw new FormaterException("Wrong format of the data.");
            }
            if (message[0] != 0x00 || message[1] != 0x02)
            {
                throw new FormaterException("Wrong format of the data.");
            }
            // The search starts at position 10, so the separator can appear no earlier, and index
            // ends one past it. For example, a zero at position 115 of 128 gives index 116 and 12
            // data octets.
            int index = 11;
            //Минимальное значения PS = 8, в сумме с тремя другими октетами получим начиная с 11
            for (int n = 10; n < message.Length; n++)
            {
                if (message[n] == 0)
                {
                    break;
                }
                index++;
            }
            //Нет нулевого разделителя после PS.
            if (index > message.Length)
            {
                // This is reached when no zero octet exists, because every octet from 10 on then
                // counts and index becomes message.Length + 1.
                throw new FormaterException("Wrong format of the data.");
            }
            //Данные.
            data = new byte[message.Length - index];
            Array.Copy(message, index, data, 0, data.Length);
            return data;
        }

        /// <summary>
        /// Метод генерирует массив ненулевых байтов.
        /// </summary>
        private byte[] GetRngCryptoNonZeroArray(int length)
        {
            byte[] buffer = new byte[length];
            byte[] single = new byte[1];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
                for (int n = 0; n < buffer.Length; n++)
                {
                    // Each zero from the bulk fill is replaced by drawing single octets until a
                    // non-zero one appears, so no PS octet is zero.
                    if (buffer[n] == 0)
                    {
                        do
                        {
                            rng.GetBytes(single);
                        } while (single[0] == 0);
                        buffer[n] = single[0];
                    }
                }
            }
            return buffer;
        }
    }
}
