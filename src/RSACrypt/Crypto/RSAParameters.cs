/*
 * Holds the components of an RSA key as raw byte arrays, marked so XML serialization uses an
 * RSAKeyValue root element.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace RSACrypt.Crypto
{
    [ComVisible(false)]
    [XmlRoot("RSAKeyValue")]
    struct RSAParameters
    {
        public byte[] P;
        public byte[] Q;
        public byte[] D;
        public byte[] DP;
        public byte[] DQ;
        public byte[] Exponent;
        public byte[] InverseQ;
        public byte[] Modulus;
    }
}
