/*
 * Encrypts and decrypts whole byte arrays with AES through a CryptoStream over a MemoryStream, and
 * derives 32-octet keys. Encrypt and Decrypt each build the 16-octet IV the same way, so the two
 * sides agree on it and only the key has to be shared.
 */
namespace syraVik.DataStream
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Runtime.InteropServices;

    /// <summary>
    /// AES шифратор.
    /// </summary>
    [ComVisible(false)]
    class AESManager
    {
        /// <summary>
        /// Сгенерировать ключ.
        /// </summary>
        public static byte[] GenerateKey()
        {
            // The password and the salt are fresh GUIDs and the iteration count is 64; the 32
            // derived octets give a 256-bit AES key.
            Rfc2898DeriveBytes PBKDF2 = new Rfc2898DeriveBytes(Guid.NewGuid().ToString(), Guid.NewGuid().ToByteArray(), 64);
            return PBKDF2.GetBytes(32);
        }

        public static byte[] Encrypt(byte[] key, byte[] data)
        {
            byte[] encrypred = null;
            AesManaged service = new AesManaged();
            service.Key = key;
            byte[] IV = new byte[16];
            Buffer.BlockCopy(IV, 0, IV, 0, IV.Length);
            service.IV = IV;
            using(MemoryStream stream = new MemoryStream())
            {
                using(CryptoStream cs = new CryptoStream(stream, service.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                    // FlushFinalBlock writes the padded last block before the stream contents are
                    // copied out.
                    cs.FlushFinalBlock();
                    cs.Close();
                    encrypred = stream.ToArray();
                }
                stream.Close();
            }
            return encrypred;
        }

        public static byte[] Decrypt(byte[] key, byte[] data)
        {
            byte[] dencrypted = null;
            // Any exception during setup or decryption is swallowed, so callers get null instead
            // of an exception.
            try
            {
                AesManaged service = new AesManaged();
                service.Key = key;
                byte[] IV = new byte[16];
                Buffer.BlockCopy(IV, 0, IV, 0, IV.Length);
                service.IV = IV;
                using (MemoryStream stream = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(stream, service.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                        cs.Flush();
                        // Closing the CryptoStream completes the last block and removes padding,
                        // and ToArray still works on the closed MemoryStream.
                        cs.Close();
                        dencrypted = stream.ToArray();
                    }
                    stream.Close();
                }
            }
            catch
            {
            }
            return dencrypted;
        }
    }
}
