/*
 * Shared limits on exponent and key byte lengths, the error messages used when key, data,
 * signature or hash handling fails, and an exception that carries such a message and, optionally,
 * the exception that caused it.
 */
using System;

namespace RSACrypt.Crypto
{
    [System.Runtime.InteropServices.ComVisible(false)]
	class Constant
	{
		public const int MINEXPONENTBYTELENGTH = 1;
		/// <summary>
		/// The key limits of 32 and 512 bytes are 256 and 4096 bits.
		/// </summary>
		public const int MINKEYBYTELENGTH = 32;
		public const int MAXKEYBYTELENGTH = 512;
        public const string errorkey = "Wrong format of the key.";
        public const string errordata = "Wrong format of the data.";
		public const string errorencrypt = "Error encrypt data.";
        public const string errorkeysize = "Wrong long key.";
        public const string errorimpotkey = "Error import key.";
        public const string errorexportkey = "Error export key.";
        public const string errorhash = "OID (Object identifier) is unknown";
        public const string errorsignature = "Wrong format of the signature.";
		public const string formatererrordata = "message too long";
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	class CryptoException : Exception
	{
        public CryptoException(string message) : base(message) 
		{
		}

        public CryptoException(string message, Exception innerexception) : base(message, innerexception)
		{
		}
	}
}
