namespace RSACrypt.Crypto.Formater
{
    using System.Security.Cryptography;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;

    /// <summary>
    /// Base for OAEP formatting. It holds the hash algorithm, the hash length in octets and the
    /// label (Salt). SHA-1 is used unless CreateHashAlgorithm is overridden.
    /// </summary>
    [ComVisible(false)]
    class BaseFormater
    {
        /// <summary>
        /// Длина хэша.
        /// </summary>
        protected int hashlength;

        #region Поля.
        /// <summary>
        /// Длина хэша.
        /// </summary>
        public int Hashlength
        {
            get { return hashlength; }
        }

        /// <summary>
        /// Соль.
        /// </summary>
        public byte[] Salt
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Инициализировать базовый класс форматирования.
        /// </summary>
        public BaseFormater()
        {
            // Order matters: hashalgorithm must exist before GetOktetLength reads HashSize.
            // CreateHashAlgorithm is virtual and runs from this constructor, so an override runs
            // before any derived constructor body.
            hashalgorithm = CreateHashAlgorithm();
            // The default label is empty, so GetHash(Salt) hashes zero bytes.
            Salt = new byte[0];
            hashlength = GetOktetLength();
        }

        /// <summary>
        /// Затереть данные в памяти.
        /// </summary>
        public virtual void Clear()
        {
            for (int n = 0; n < Salt.Length; n++)
            {
                Salt[n] = 0;
            }
            // After Clear the instance is not reusable: Salt is null, so a second Clear fails on
            // Salt.Length.
            Salt = null;
            hashalgorithm.Clear();
        }

        #region Генерация Хэша, Маскирование, Конкатинация.
        /// <summary>
        /// Хэш.
        /// </summary>
        protected HashAlgorithm hashalgorithm;

        /// <summary>
        /// Метод, выделения памяти под хэш.
        /// </summary>
        protected virtual HashAlgorithm CreateHashAlgorithm()
        {
            return new SHA1Managed();
        }

        /// <summary>
        /// Метод, возвращающий длину хэша в октетах.
        /// </summary>
        protected int GetOktetLength()
        {
            // HashSize is in bits. For SHA-1 this gives 160 / 8 = 20 octets.
            return hashalgorithm.HashSize / 8;
        }

        /// <summary>
        /// Выполнить операцию Xor.
        /// </summary>
        protected byte[] Bitwise(byte[] a, byte[] b)
        {
            // A length mismatch throws a plain Exception, not FormaterException, so callers that
            // wrap only FormaterException let it through unchanged.
            if(a.Length == b.Length)
            {
                byte[] buffer = new byte[a.Length];
                for (int n = 0; n < a.Length; n++)
                {
                    buffer[n] = (byte)(a[n] ^ b[n]);
                }
                return buffer;
            }
            throw new System.Exception();
        }

        /// <summary>
        /// Объединить два массива.
        /// </summary>
        protected byte[] Concatenation(byte[] a, byte[] b)
        {
            if (a != null && b != null)
            {
                byte[] buffer = new byte[a.Length + b.Length];
                System.Array.Copy(a, buffer, a.Length);
                System.Array.Copy(b, 0, buffer, a.Length, b.Length);
                return buffer;
            }
            throw new System.Exception();
        }

        /// <summary>
        /// Получить хэш для указанной последовательности октетов.
        /// </summary>
        protected byte[] GetHash(byte[] data)
        {
            return hashalgorithm.ComputeHash(data);
        }

        /// <summary>
        /// Генерация маски.
        /// </summary>
        protected byte[] MGF(byte[] data, int length)
        {
            // The mask is Hash(data || counter) for counter = 0, 1, ..., trimmed to length. The
            // loop runs length / hashlength + 1 times, which always yields at least length bytes.
            // For example, length 107 with a 20-byte hash runs 6 times, giving 120 bytes trimmed
            // to 107.
            int counter = 0;
            byte[] integer = new byte[4];
            List<byte> generationdata = new List<byte>();
            do
            {
                //Закодировать число в октетную строку.
                ItoOSP(counter, integer);
                //Концатенация (data + integer).
                byte[] databuffer = Concatenation(data, integer);
                //Добавить вычисленный хэш.
                generationdata.AddRange(GetHash(databuffer));
            } while (counter++ < length / hashlength);
            //Удалить лишние данные.
            generationdata.RemoveRange(length, generationdata.Count - length);
            return generationdata.ToArray();
        }

        /// <summary>
        /// Закодировать положительное целое число в октетную строку.
        /// </summary>
        protected void ItoOSP(int i, byte[] sp)
        {
            // Big-endian, 4 octets. Counter 1 encodes as 00 00 00 01.
            sp[0] = (byte)(i >> 24);
            sp[1] = (byte)(i >> 16);
            sp[2] = (byte)(i >> 8);
            sp[3] = (byte)i;
        }
        #endregion

        #region Генерация случайной последовательности.
        /// <summary>
        /// Получить массив байтов.
        /// </summary>
        protected virtual byte[] GetRandomBytes()
        {
            // The OAEP seed is exactly one hash length long.
            byte[] buffer = new byte[hashlength];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            return buffer;
        }
        #endregion
    }
}
