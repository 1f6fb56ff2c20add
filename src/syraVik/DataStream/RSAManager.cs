/*
 * Creates 2048-bit RSA key pairs on a background thread and does block-wise RSA encryption and
 * decryption of byte arrays with keys given as XML strings. GenerateKey starts RsaGenerateKey
 * through a delegate's BeginInvoke. The finished key pair is delivered through the
 * GenerateKeyComplete event rather than returned, so callers must subscribe before calling it. The
 * static encrypt and decrypt helpers split data into blocks sized by the key, process each block
 * and concatenate the results. On a failure they return the bytes produced so far, which is empty
 * if the key cannot be loaded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    internal class RSAManager
    {
        #region Async Key Generate

        public delegate void GenerateKeyThreadDelegate();
        public void GenerateKeyThread()
        {
            GenerateKeyThreadDelegate worker = new GenerateKeyThreadDelegate(GenerateKeyThreadStart);

            AsyncCallback cb = new AsyncCallback(GenerateKeyThreadDone);

            // The delegate itself is passed as state so the callback can call EndInvoke on it.
            // EndInvoke finishes the asynchronous call and rethrows any exception from the worker.
            worker.BeginInvoke(cb, worker);          
        }

        private void GenerateKeyThreadDone(IAsyncResult result)
        {
            GenerateKeyThreadDelegate worker =(GenerateKeyThreadDelegate)result.AsyncState;
            worker.EndInvoke(result);
        }

        private void GenerateKeyThreadStart()
        {
            RSAKeys keys = this.RsaGenerateKey();           
            
            // The event is raised on the worker thread, not on the thread that called GenerateKey.
            this.OnGenerateKeyComplete(keys);
        }

        #endregion

        public RSAManager()
        {
        }

        #region EventHandler

        public delegate void GenerateKeyCompleteHandler(object sender, RSAKeys keys);
        public event GenerateKeyCompleteHandler GenerateKeyComplete;
        private void OnGenerateKeyComplete(RSAKeys keys)
        {
            // Handlers run synchronously on the worker; with none attached, the generated keys are
            // dropped.
            if (this.GenerateKeyComplete != null)
            {
                this.GenerateKeyComplete(this, keys);
            }
        }

        #endregion

        public void GenerateKey()
        {
            this.GenerateKeyThread();
        }

        private RSAKeys RsaGenerateKey()
        {
            RSAKeys keys = null;
            try
            {
                RSACrypt.Crypto.RsaManaged rsaManaged = new RSACrypt.Crypto.RsaManaged(2048);
                rsaManaged.GenerateKey();

                // ToXmlString(false) is stored as the public key and ToXmlString(true) as the
                // private key.
                keys = new RSAKeys(rsaManaged.ToXmlString(false), rsaManaged.ToXmlString(true));
            }
            catch (RSACrypt.Crypto.CryptoException ex)
            {
                Console.WriteLine(ex.Message);
            }

            // If generation throws a CryptoException, subscribers receive an RSAKeys with both
            // strings empty instead of null.
            if (keys == null) keys = new RSAKeys();
            
            return keys;
        }

        public static byte[] RsaEncryption(string key, byte[] data)
        {
            List<byte> lstb = new List<byte>();

            RSACrypt.Crypto.RsaManaged rsaManaged = new RSACrypt.Crypto.RsaManaged();
            try
            {
                rsaManaged.FromXmlString(key);
            }
            catch 
            {
                return lstb.ToArray();
            }

            // Each plaintext block is at most this size. With a limit of 200, 500 bytes are
            // encrypted as blocks of 200, 200 and 100, and their ciphertexts are appended in
            // order.
            int bms = rsaManaged.GetMaxDecriptedDataSize(false);

            int i = 0;
            int count = data.Length;

            while ( i < count )
            {
                byte[] cdata = new byte[((count - i) > bms ? bms : (count - i))];
                Buffer.BlockCopy(data, i, cdata, 0, cdata.Length);

                // Encript calculated data
                try
                {
                    lstb.AddRange(rsaManaged.Encrypt(cdata, false));
                }
                catch 
                {
                    // A failing block ends the loop and returns only the ciphertext of earlier
                    // blocks.
                    return lstb.ToArray();
                }              

                i += cdata.Length;
            }
            return lstb.ToArray();
        }

        public static byte[] RsaDecryption(string key, byte[] data)
        {
            List<byte> lstb = new List<byte>();

            RSACrypt.Crypto.RsaManaged rsaManaged = new RSACrypt.Crypto.RsaManaged();
            try
            {
                rsaManaged.FromXmlString(key);
            }
            catch
            {
                return lstb.ToArray();
            }

            // Ciphertext is read in blocks of this size, so 512 bytes with a block size of 256
            // decrypt as two blocks whose plaintexts are appended.
            int bms = rsaManaged.GetMaxEncriptedDataSize();

            int count = data.Length;
            int i = 0;
            while (i < count)
            {
                byte[] cdata = new byte[(count < bms ? count : bms)];

                // Decript calculated data
                try
                {
                    Buffer.BlockCopy(data, i, cdata, 0, cdata.Length);
                    lstb.AddRange(rsaManaged.Decrypt(cdata, false));
                }
                catch 
                {
                    // Any exception in copying or decrypting a block returns the plaintext
                    // recovered from earlier blocks.
                    return lstb.ToArray();
                }

                i += cdata.Length;
            }
            
            return lstb.ToArray();
        }

        #region Support Class RSAKeys

        /// <summary>
        /// Holds the key pair as two read-only XML strings. The parameterless form gives empty
        /// strings, which RsaGenerateKey uses to report failed generation.
        /// </summary>
        public class RSAKeys
        {
            private string _publicKey;
            private string _privateKey;

            public string PublicKey { get { return _publicKey; } }
            public string PrivateKey { get { return _privateKey; } }

            public RSAKeys() 
            {
                this._publicKey = String.Empty;
                this._privateKey = String.Empty;
            }

            public RSAKeys(string publicKey, string privateKey) 
            {
                this._publicKey = publicKey;
                this._privateKey = privateKey;
            }
        }

        #endregion
    }
}
