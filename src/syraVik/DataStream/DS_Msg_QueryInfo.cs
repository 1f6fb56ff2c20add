/*
 * Defines request and reply messages, each pairing a fixed message id and a state label with a few
 * fields. Sending calls GetBytes, which writes the fields with BytesWriter and hands the body to
 * Factory.CompletePacket. Receiving uses the byte[] constructor, which strips the id byte with
 * Factory.GetPacketBody and reads the same fields back with BytesReader. The field order in
 * GetBytes and in the parsing constructor must stay identical, and both sides must pass the same
 * AES key. GetCsvLines returns a header line followed by one value line.
 */
using System.Runtime.InteropServices;

namespace syraVik.DataStream
{
    [ComVisible(false)]
    public class DS_StringType : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.StringType; } }
        public override string RefState { get { return "STRINGTYPE"; } }

        public string Value { get; set; }

        public DS_StringType() { }

        /// <summary>
        /// Expects a packet whose length prefix is already removed, starting at the id byte; null
        /// or empty input makes GetPacketBody return null and leaves Value unset.
        /// </summary>
        public DS_StringType(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                var reader = new BytesReader(body);
                this.Value = reader.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            // SetData writes a null or empty Value as "-", so such a value comes back as "-" on
            // the other side.
            writer.SetData(Value);
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            // The first element is the CSV header and the second is the data row; QueryBase relies
            // on this layout to drop repeated headers.
            return new[] { "Value", Value };
        }
    }

    [ComVisible(false)]
    public class DS_Int32Type : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.Int32Type; } }
        public override string RefState { get { return "INT32TYPE"; } }

        public int Value { get; set; }

        public DS_Int32Type() { }

        public DS_Int32Type(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                var reader = new BytesReader(body);
                // Reads a 4-byte integer, matching the boxed int that SetData sends to SetInt32 in
                // GetBytes.
                this.Value = reader.GetInt32();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(Value);
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            return new[] { "Value", string.Format("{0}", Value) };
        }
    }

    [ComVisible(false)]
    class DS_Echo : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.Echo; } }
        public override string RefState { get { return "ECHO"; } }

        public DS_Echo() { }
        /// <summary>
        /// Echo carries no body, so the received bytes are ignored and no fields are read.
        /// </summary>
        public DS_Echo(byte[] value, byte[] AES_key = null) { }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            // With a null body the packet is only the length prefix holding 1 plus the id byte, 5
            // bytes in all.
            return Factory.CompletePacket(MsgID, null, AES_key);
        }
    }

    [ComVisible(false)]
    class DS_RSAKey : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.RSAKey; } }
        public override string RefState { get { return "RSAKEY"; } }

        public string PublicKey { get; set; }

        public DS_RSAKey() { }

        public DS_RSAKey(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                var reader = new BytesReader(body);
                this.PublicKey = reader.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(PublicKey);
            // A null PublicKey is sent as "-" by SetData.
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            // A null key becomes an empty string in the CSV row.
            return new[] { "PublicKey", PublicKey ?? "" };
        }
    }

    [ComVisible(false)]
    class DS_AESKey : QueryBase
    {
        /// <summary>
        /// RSA public key used only by GetBytes to encrypt AESKey; only the string constructor sets
        /// it.
        /// </summary>
        private string PublicRSACryptKey;
        public override byte MsgID { get { return (byte)Factory.MsgID.AESKey; } }
        public override string RefState { get { return "AESKEY"; } }

        public byte[] AESKey { get; set; }

        /// <summary>
        /// Constructor for sending: AESKey is assigned afterwards and then encrypted in GetBytes.
        /// </summary>
        public DS_AESKey(string publicRSACryptKey)
        {
            this.PublicRSACryptKey = publicRSACryptKey;
        }

        /// <summary>
        /// Constructor for receiving: the whole body, after optional AES decryption, is
        /// RSA-decrypted with the private key and stored as AESKey, with no BytesReader framing.
        /// </summary>
        public DS_AESKey(byte[] value, string PrivateRSACryptKey, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                this.AESKey = RSAManager.RsaDecryption(PrivateRSACryptKey, body);
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            // The RSA ciphertext becomes the body as it is, with no length field; CompletePacket
            // is called without an AES key, so the AES_key argument has no effect on this packet.
            var result = RSAManager.RsaEncryption(this.PublicRSACryptKey, AESKey);
            return Factory.CompletePacket(MsgID, result);
        }
    }

    [ComVisible(false)]
    class DS_Authenticate : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.Authenticate; } }
        public override string RefState { get { return "AUTHENTICATE"; } }

        public string Password { get; set; }

        public DS_Authenticate() { }

        public DS_Authenticate(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                var reader = new BytesReader(body);
                // The password travels as a length-prefixed UTF-8 string and is encrypted only
                // when an AES key is passed.
                this.Password = reader.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(Password);
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            return new[] { "Password", Password ?? "" };
        }
    }

    [ComVisible(false)]
    public class DS_AuthenticateResult : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.AuthenticateResult; } }
        /// <summary>
        /// Shares its state label with DS_Authenticate.
        /// </summary>
        public override string RefState { get { return "AUTHENTICATE"; } }

        public bool Complete { get; set; }
        public string Message { get; set; }

        public DS_AuthenticateResult() { }

        public DS_AuthenticateResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                var reader = new BytesReader(body);
                // Reads the bool before the string, the same order in which GetBytes writes them.
                this.Complete = reader.GetBool();
                this.Message = reader.GetString();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(Complete);
            writer.SetData(Message);
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            // Header and row are joined with commas; the bool prints as True or False.
            return new[] { "Complete,Message",  string.Format("{0},{1}", Complete, Message) };
        }
    }

    [ComVisible(false)]
    public class DS_AllowVMRunningResult : QueryBase
    {

        public override byte MsgID { get { return (byte)Factory.MsgID.AllowVMRunningResult; } }
        public override string RefState { get { return "ALLOWVMRUNNING"; } }

        public bool AllowVMRunning { get; set; }

        public DS_AllowVMRunningResult() { }

        public DS_AllowVMRunningResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                var reader = new BytesReader(body);
                // The body is a single bool, which BitConverter writes as one byte.
                this.AllowVMRunning = reader.GetBool();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(AllowVMRunning);
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            return new[] { "AllowVMRunning", string.Format("{0}", AllowVMRunning) };
        }
    }

    [ComVisible(false)]
    public class DS_AllowServerOSRunningResult : QueryBase
    {

        /// <summary>
        /// Uses the AllowServerOSRunning id, which has no Result suffix in the enum.
        /// </summary>
        public override byte MsgID { get { return (byte)Factory.MsgID.AllowServerOSRunning; } }
        public override string RefState { get { return "ALLOWSERVEROSRUNNING"; } }

        public bool AllowServerOSRunning { get; set; }

        public DS_AllowServerOSRunningResult() { }

        public DS_AllowServerOSRunningResult(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                var reader = new BytesReader(body);
                this.AllowServerOSRunning = reader.GetBool();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            writer.SetData(AllowServerOSRunning);
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key);
        }

        public override string[] GetCsvLines()
        {
            return new[] { "AllowServerOSRunning", string.Format("{0}", AllowServerOSRunning) };
        }
    }

    [ComVisible(false)]
    class DS_LimitationRequest : QueryBase
    {
        public override byte MsgID { get { return (byte)Factory.MsgID.LimitationRequest; } }
        public override string RefState { get { return "LIMITATIONREQUEST"; } }

        public bool IsXml { get; set; }

        public DS_LimitationRequest() { }

        public DS_LimitationRequest(byte[] value, byte[] AES_key = null)
        {
            var body = Factory.GetPacketBody(MsgID, value, AES_key);

            if (body != null)
            {
                var reader = new BytesReader(body);
                // Reads the one flag written by SetBool in GetBytes.
                this.IsXml = reader.GetBool();
            }
        }

        public override byte[] GetBytes(byte[] AES_key = null)
        {
            var writer = new BytesWriter();
            // SetBool writes the same bytes here that SetData would write for a bool.
            writer.SetBool(IsXml);
            return Factory.CompletePacket(MsgID, writer.GetBytes(), AES_key);
        }
    }
}
