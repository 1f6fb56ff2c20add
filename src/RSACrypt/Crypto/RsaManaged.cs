namespace RSACrypt.Crypto
{
    using System;
    using System.Xml.Linq;
    using System.Security.Cryptography;
    using RSACrypt.Common;
    using RSACrypt.Crypto.Formater;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Xml;
    using RSACrypt.Math;

    /// <summary>
    /// Класс поддерживающий работу алгоритма RSA.
    /// </summary>
    [ComVisible(false)]
    class RsaManaged
    {
        /// <summary>
        /// Минимальная длина ключа.
        /// </summary>
        public const int KEYMINSIZE = 384;

        /// <summary>
        /// Максимальная длина ключа.
        /// </summary>
        public const int KEYMAXSIZE = 16384;

        /// <summary>
        /// Шаг длины ключа.
        /// </summary>
        public const int KEYSKIPSIZE = 16;

        /// <summary>
        /// Длина ключа по умолчанию.
        /// </summary>
        public const int DEFAULTKEYSIZE = 1024;

        /// <summary>
        /// Ссылка на класс имитирующий работу алгоритма RSA.
        /// </summary>
        private Rsa rsa;

        /// <summary>
        /// Длина ключей.
        /// </summary>
        private int keysize;

        /// <summary>
        /// Признак публичного ключа.
        /// </summary>
        private bool publiconly;

        /// <summary>
        /// Параметры ключа.
        /// </summary>
        private RSAParameters rsaparameters;

        /// <summary>
        /// Длина ключа.
        /// </summary>
        public int KeySize
        {
            get { return keysize; }
        }

        /// <summary>
        /// Признак наличия в ключе только открытой части.
        /// </summary>
        public bool PublicOnly
        {
            get { return publiconly; }
        }

        /// <summary>
        /// Возвращает минимально возможное значение длины ключа.
        /// </summary>
        public int KeyMinSize
        {
            get { return KEYMINSIZE; }
        }

        /// <summary>
        /// Возвращает максимально возможное значение длины ключа.
        /// </summary>
        public int KeyMaxSize
        {
            get { return KEYMAXSIZE; }
        }

        /// <summary>
        /// Возвращает шаг длины ключа.
        /// </summary>
        public int KeySkipSize
        {
            get { return KEYSKIPSIZE; }
        }

        /// <summary>
        /// Возвращает длину ключа по умолчанию.
        /// </summary>
        public int DefaultKeySize
        {
            get { return DEFAULTKEYSIZE; }
        }

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RsaManaged()
        {
            // 1024 bits unless another size is given; it is checked by the same rule as in
            // SetKeySize.
            SetKeySize(DEFAULTKEYSIZE);
            rsa = new Rsa();
        }

        /// <summary>
        /// Конструктор общего назначения.
        /// </summary>
        /// <param name="keybitsize">Длина ключа. Нельзя задавать значения не из KeySkipSize.</param>
        public RsaManaged(int keybitsize)
        {
            SetKeySize(keybitsize);
            rsa = new Rsa();
        }

        /// <summary>
        /// Установка "надёжной" длины ключа.
        /// </summary>
        private void SetKeySize(int keybitsize)
        {
            //Проверка на корректность.
            if (keybitsize < KEYMINSIZE || keybitsize > KEYMAXSIZE || keybitsize % KEYSKIPSIZE != 0)
            {
                throw new CryptoException("Wrong long key.");
            }
            keysize = keybitsize;
        }

        /// <summary>
        /// Метод генерации ключей.
        /// </summary>
        public void GenerateKey()
        {
            //Вычислить приватный ключ.
            RsaGenerateKey generate = new RsaGenerateKey();
            rsaparameters = generate.Generate(keysize);
            // A generated key always has its private part.
            publiconly = false;
        }

        /// <summary>
        /// Метод затирающий открытый и закрытый ключ.
        /// </summary>
        public void Clear()
        {
            // Arrays are zeroed before being dropped. They are private clones, so arrays returned
            // by ExportParameters keep their values.
            if (rsaparameters.Q != null) ClearArray(rsaparameters.Q);
            if (rsaparameters.P != null) ClearArray(rsaparameters.P);
            if (rsaparameters.D != null) ClearArray(rsaparameters.D);
            if (rsaparameters.DQ != null) ClearArray(rsaparameters.DQ);
            if (rsaparameters.DP != null) ClearArray(rsaparameters.DP);
            if (rsaparameters.InverseQ != null) ClearArray(rsaparameters.InverseQ);
            if (rsaparameters.Exponent != null) ClearArray(rsaparameters.Exponent);
            if (rsaparameters.Modulus != null) ClearArray(rsaparameters.Modulus);
            //Перевести ключ в невалидный вид.
            rsaparameters.Q = null;
            rsaparameters.P = null;
            rsaparameters.D = null;
            rsaparameters.DQ = null;
            rsaparameters.DP = null;
            rsaparameters.InverseQ = null;
            rsaparameters.Exponent = null;
            rsaparameters.Modulus = null;
        }

        /// <summary>
        /// Метод затирающий массив байтов.
        /// </summary>
        private void ClearArray(byte[] array)
        {
            if (array != null)
            {
                Array.Clear(array, 0, array.Length);
            }
        }

        /// <summary>
        /// Установить массив.
        /// </summary>
        private byte[] SetArray(byte[] array)
        {
            if (array != null)
            {

                // Clones so the caller cannot change the stored key and Clear zeroes only this
                // copy.
                return array.Clone() as byte[];
            }
            return null;
        }

        /// <summary>
        /// Расшифровка.
        /// </summary>
        /// <param name="data">Зашифрованный массив байтов.</param>
        /// <param name="oaep">Использовать дополнения заполнения RSAES-OEAP. True RSAES-OEAP, false RSAES-PKCS1v1_5.</param>
        public byte[] Decrypt(byte[] data, bool oaep)
        {
            // The RSA private operation runs first and the padding is removed afterwards. Only
            // formatter errors are rewrapped as CryptoException.
            data = rsa.Decrypt(data, rsaparameters.D, rsaparameters.Modulus);
            try
            {
                if (oaep)
                {
                    //Использовать дополнение заполнения RSAES-OAEP.
                    RSAESOAEPFormater formater = new RSAESOAEPFormater();
                    // keysize lets the formatter restore a leading zero lost by the integer
                    // conversion.
                    data = formater.Decode(data, keysize);
                }
                else
                {
                    //Использовать дополнение заполнения RSAES-PKCS1v1_5.
                    RSAESPKCSFormater formater = new RSAESPKCSFormater();
                    data = formater.Decode(data, keysize);
                }
            }
            catch (FormaterException fe)
            {
                throw new CryptoException(fe.Message, fe);
            }
            return data;
        }

        /// <summary>
        /// Зашифровать данные.
        /// </summary>
        /// <param name="data">Шифруемые данные.</param>
        /// <param name="oaep">Использовать дополнения заполнения RSAES-OEAP. True RSAES-OEAP, false RSAES-PKCS1v1_5.</param>
        /// <returns>Зашифрованные данные.</returns>
        public byte[] Encrypt(byte[] data, bool oaep)
        {
            try
            {
                if (oaep)
                {
                    //Добавить дополнения заполнения RSAES-OAEP.
                    RSAESOAEPFormater formater = new RSAESOAEPFormater();
                    data = formater.Encode(data, keysize);
                }
                else
                {
                    //Добавить дополнения заполнения RSAES-PKCS1v1_5.
                    RSAESPKCSFormater formater = new RSAESPKCSFormater();
                    data = formater.Encode(data, keysize);
                }
            }
            catch (FormaterException fe)
            {
                throw new CryptoException(fe.Message, fe);
            }
            // Padding is applied before the public-key operation; a too-long message fails in the
            // formatter.
            return rsa.Encrypt(data, rsaparameters.Exponent, rsaparameters.Modulus);
        }

        /// <summary>
        /// Получить максимальный размер блока данных для шифрования.
        /// </summary>
        /// <returns>Максимальный размер блока данных в байтах.</returns>
        public int GetMaxEncriptedDataSize()
        {
            // Every ciphertext block is one modulus length: 128 bytes for a 1024-bit key.
            return keysize / 8;
        }

        /// <summary>
        /// Получить максимальный размер блока данных для дешифрования без учёта дополнений заполнения.
        /// </summary>
        public int GetMaxDecriptedDataSize(bool oaep)
        {
            int maxsize = 0;
            if (oaep)
            {
                maxsize = keysize / 8;
                RSAESOAEPFormater formater = new RSAESOAEPFormater();
                // OAEP with SHA-1 on 1024 bits allows 128 - 2 - 40 = 86 bytes. PKCS#1 v1.5 allows
                // 128 - 11 = 117.
                maxsize = maxsize - 2 - 2 * formater.Hashlength;
            }
            else
            {
                maxsize = keysize / 8;
                maxsize = maxsize - 11;
            }
            return maxsize;
        }

        /// <summary>
        /// Экспортировать параметры ключа.
        /// </summary>
        public RSAParameters ExportParameters(bool includeprivatekey)
        {
            RSAParameters rsaparameters;
            rsaparameters = new RSAParameters();
            // Needs a loaded key. With includeprivatekey on a public-only key, P.Clone fails on
            // null.
            rsaparameters.Exponent = this.rsaparameters.Exponent.Clone() as byte[];
            rsaparameters.Modulus = this.rsaparameters.Modulus.Clone() as byte[];
            if (includeprivatekey)
            {
                rsaparameters.P = this.rsaparameters.P.Clone() as byte[];
                rsaparameters.Q = this.rsaparameters.Q.Clone() as byte[];
                rsaparameters.D = this.rsaparameters.D.Clone() as byte[];
                rsaparameters.DP = this.rsaparameters.DP.Clone() as byte[];
                rsaparameters.DQ = this.rsaparameters.DQ.Clone() as byte[];
                rsaparameters.InverseQ = this.rsaparameters.InverseQ.Clone() as byte[];
            }
            return rsaparameters;
        }

        /// <summary>
        /// Конвертировать ключ из данных.
        /// </summary>
        private byte[] ConvertKey(string data, string name)
        {
            byte[] key = null;
            using (StringReader sr = new StringReader(data))
            {
                using (XmlReader reader = XmlReader.Create(sr))
                {
                    //Cчитываем указанный элемент.
                    if (reader.ReadToFollowing(name))
                    {
                        //Считываем строку.
                        key = Convert.FromBase64String(reader.ReadElementContentAsString());
                    }
                }
            }
            // Returns null when the element is absent. Invalid Base64 throws FormatException.
            return key;
        }

        /// <summary>
        /// Передать пару ключей.
        /// </summary>
        /// <param name="rsaparameters">Пара ключей.</param>
        public void ImportParameters(RSAParameters rsaparameters)
        {
            publiconly = false;
            if (rsaparameters.Modulus == null || rsaparameters.Exponent == null)
            {
                throw new CryptoException("Error import key.");
            }

            //Проверяем на то, что нам передали открытый ключ.
            if (rsaparameters.Q == null || rsaparameters.P == null ||
                rsaparameters.DQ == null || rsaparameters.DP == null ||
                rsaparameters.InverseQ == null)
            {
                publiconly = true;
            }

            #region Затираем старый ключ.
            // The old key is zeroed only after Modulus and Exponent have been checked.
            Clear();
            #endregion

            #region Клонируем параметры в наш ключ.
            this.rsaparameters.P = SetArray(rsaparameters.P);
            this.rsaparameters.Q = SetArray(rsaparameters.Q);
            this.rsaparameters.D = SetArray(rsaparameters.D);
            this.rsaparameters.DP = SetArray(rsaparameters.DP);
            this.rsaparameters.DQ = SetArray(rsaparameters.DQ);
            this.rsaparameters.InverseQ = SetArray(rsaparameters.InverseQ);
            this.rsaparameters.Exponent = SetArray(rsaparameters.Exponent);
            this.rsaparameters.Modulus = SetArray(rsaparameters.Modulus);
            #endregion

            #region Вычисляем размер ключа.
            // Size comes from the modulus byte length: 128 bytes gives 1024 bits.
            keysize = this.rsaparameters.Modulus.Length * 8;
            #endregion
        }

        /// <summary>
        /// Импорт ключей из строки в формате .NET XML.
        /// </summary>
        /// <param name="xmlkey">Ключи в формете XML.</param>
        public void FromXmlString(string xmlkey)
        {
           //Ключ.
           RSAParameters rsaparameters = new RSAParameters();
            //Загружаем строку в документ.
            XDocument doc = XDocument.Parse(xmlkey);
            if (doc != null)
            {
                //Используем этот узел как корневой.
                XElement rootelement = doc.Element("RSAKeyValue");
                //Получаем параметры.
                rsaparameters.Modulus = GetByteParametersKey(rootelement, "Modulus");
                rsaparameters.Exponent = GetByteParametersKey(rootelement, "Exponent");
                rsaparameters.P = GetByteParametersKey(rootelement, "P");
                rsaparameters.Q = GetByteParametersKey(rootelement, "Q");
                rsaparameters.D = GetByteParametersKey(rootelement, "D");
                rsaparameters.DP = GetByteParametersKey(rootelement, "DP");
                rsaparameters.DQ = GetByteParametersKey(rootelement, "DQ");
                rsaparameters.InverseQ = GetByteParametersKey(rootelement, "InverseQ");
            }
            ImportParameters(rsaparameters);
        }

        /// <summary>
        /// Получить параметры ключей.
        /// </summary>
        /// <param name="rootellement">Корневой элемент.</param>
        /// <param name="namechildellement">Имя искомого ключа.</param>
        /// <returns>Искомый ключ.</returns>
        private byte[] GetByteParametersKey(XElement rootellement, string namechildellement)
        {
            // An absent element yields null, which leaves ImportParameters to decide between a
            // full and a public-only key. Bad Base64 becomes CryptoException.
            byte[] returnkey = null;
            //Ищем указанный элемент.
            XElement childellement = rootellement.Element(namechildellement);
            if (childellement != null)
            {
                try
                {
                    returnkey = Convert.FromBase64String(childellement.Value);
                }
                catch (FormatException fe)
                {
                    throw new CryptoException("Error import key.", fe);
                }
            }
            return returnkey;
        }

        /// <summary>
        /// Экспорт ключа в строку в формате .NET XML.
        /// </summary>
        /// <param name="includeprivatekey">Включить в строку закрытый ключ.</param>
        public string ToXmlString(bool includeprivatekey)
        {
            //Составляем текст в виде XML.
            XDocument doc = new XDocument();
            // Element names follow the .NET RSAKeyValue XML layout, so FromXmlString reads back
            // what this writes.
            XElement rootelement = new XElement("RSAKeyValue");
            doc.Add(rootelement);
            //Добавляем открытую часть ключа.
            AddXmlKeyElement(rootelement, "Modulus", rsaparameters.Modulus);
            AddXmlKeyElement(rootelement, "Exponent", rsaparameters.Exponent);
            //Добавляем закрытую часть ключа.
            if (includeprivatekey)
            {
                AddXmlKeyElement(rootelement, "P", rsaparameters.P);
                AddXmlKeyElement(rootelement, "Q", rsaparameters.Q);
                AddXmlKeyElement(rootelement, "D", rsaparameters.D);
                AddXmlKeyElement(rootelement, "DP", rsaparameters.DP);
                AddXmlKeyElement(rootelement, "DQ", rsaparameters.DQ);
                AddXmlKeyElement(rootelement, "InverseQ", rsaparameters.InverseQ);
            }

            return doc.ToString();
        }

        /// <summary>
        /// Добавить в корневой элемент дочерний элемент.
        /// </summary>
        /// <param name="ellement">Корневой элемент.</param>
        /// <param name="ellementname">Имя дочернего элемента.</param>
        /// <param name="ellementvalue">Значение дочернего элемента.</param>
        private void AddXmlKeyElement(XElement ellement, string ellementname, byte[] ellementvalue)
        {
            // Null or empty parts are omitted. A public-only key exported with includeprivatekey
            // gives only Modulus and Exponent.
            if (ellementvalue != null && ellementvalue.Length != 0)
            {
                ellement.Add(new XElement(ellementname,
                    Convert.ToBase64String(ellementvalue)));
            }
        }

        /// <summary>
        /// Подписать данные.
        /// </summary>
        /// <param name="buffer">Массив хэшируемых данных.</param>
        /// <param name="offset">Отступ.</param>
        /// <param name="count">Количество хэшируемых байт.</param>
        /// <param name="hashobject">Хэш объект.</param>
        public byte[] SignData(byte[] buffer, int offset, int count, object hashobject)
        {
            try
            {
                // A hashobject that is not a HashAlgorithm becomes null, and ComputeHash then
                // throws outside the FormaterException handler.
                HashAlgorithm hash = hashobject as HashAlgorithm;
                byte[] hashdata = hash.ComputeHash(buffer, offset, count);
                // The DigestInfo prefix is chosen from the hash type, so the verifier must use the
                // same algorithm.
                return SignHash(hashdata, GetDigestInfo(hash));
            }
            catch (FormaterException fe)
            {
                throw new CryptoException(fe.Message, fe);
            }
        }

        /// <summary>
        /// Подписать хэш.
        /// </summary>
        /// <param name="hash">Массив байтов с хэшем.</param>
        /// <param name="digestinfo">Конкатенация ОИД хэша, по умолчанию SHA-1.</param>
        public byte[] SignHash(byte[] hash, byte[] digestinfo = null)
        {
            try
            {
                EMSAPKCS1v1_5Formater formater = new EMSAPKCS1v1_5Formater();
                // Signing is the private-key operation: the encoded block is raised to D.
                byte[] emptydata = formater.Encode(hash, digestinfo ?? DigestInfo.SHA1, keysize);
                return rsa.Encrypt(emptydata, rsaparameters.D, rsaparameters.Modulus);
            }
            catch (FormaterException fe)
            {
                throw new CryptoException(fe.Message, fe);
            }
        }

        /// <summary>
        /// Проверить данные на подлинность.
        /// </summary>
        /// <param name="buffer">Хэшируемые данные.</param>
        /// <param name="hashobject">Хэш объект.</param>
        /// <param name="signature">Подпись данных.</param>
        public bool VerifyData(byte[] buffer, object hashobject, byte[] signature)
        {
            try
            {
                HashAlgorithm hash = hashobject as HashAlgorithm;
                byte[] hashdata = hash.ComputeHash(buffer);
                return VerifyHash(hashdata, signature, GetDigestInfo(hash));
            }
            catch (FormaterException fe)
            {
                throw new CryptoException(fe.Message, fe);
            }
        }

        /// <summary>
        /// Проверить хэш.
        /// </summary>
        /// <param name="hash">Массив байтов.</param>
        /// <param name="signature">Подпись.</param>
        /// <param name="digestinfo">Конкатенация ОИД хэша, по умолчанию SHA-1.</param>
        public bool VerifyHash(byte[] hash, byte[] signature, byte[] digestinfo = null)
        {
            try
            {
                // Raising to the public exponent recovers the encoded block.
                byte[] decriptedata = rsa.Decrypt(signature, rsaparameters.Exponent, rsaparameters.Modulus);
                EMSAPKCS1v1_5Formater formater = new EMSAPKCS1v1_5Formater();
                byte[] enchashdata = formater.Decode(hash, digestinfo ?? DigestInfo.SHA1, decriptedata, keysize);
                // A hash mismatch returns false, but a malformed block throws CryptoException.
                if (hash.Length != enchashdata.Length)
                {
                    return false;
                }
                for (int n = 0; n < hash.Length; n++)
                {
                    if (hash[n] != enchashdata[n])
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (FormaterException fe)
            {
                throw new CryptoException(fe.Message, fe);
            }
        }

        /// <summary>
        /// Конкатенация ОИД для хэш объекта.
        /// </summary>
        private static byte[] GetDigestInfo(HashAlgorithm hash)
        {
            // Types are matched by base class. Anything not listed, including SHA1, gets the SHA-1
            // DigestInfo.
            if (hash is SHA256) return DigestInfo.SHA256;
            if (hash is SHA384) return DigestInfo.SHA384;
            if (hash is SHA512) return DigestInfo.SHA512;
            if (hash is MD5) return DigestInfo.MD5;
            return DigestInfo.SHA1;
        }
    }
}
