namespace RSACrypt.Common
{
    using System.Runtime.InteropServices;
    using RSACrypt.Math;

    /// <summary>
    /// The RSA primitive: data raised to the exponent modulo the modulus.
    /// </summary>
    [ComVisible(false)]
    class Rsa
    {
        /// <summary>
        /// The result is left-padded with zeros to the byte length of the modulus.
        /// </summary>
        public byte[] Encrypt(byte[] data, byte[] exponent, byte[] modulus)
        {
            return Power(data, exponent, modulus);
        }

        public byte[] Decrypt(byte[] data, byte[] exponent, byte[] modulus)
        {
            return Power(data, exponent, modulus);
        }

        private static byte[] Power(byte[] data, byte[] exponent, byte[] modulus)
        {
            byte[] value = Algebra.Modolus(IntBig.Parse(data), IntBig.Parse(exponent), IntBig.Parse(modulus)).GetBytes();
            byte[] result = new byte[modulus.Length];
            System.Array.Copy(value, 0, result, result.Length - value.Length, value.Length);
            return result;
        }
    }
}
