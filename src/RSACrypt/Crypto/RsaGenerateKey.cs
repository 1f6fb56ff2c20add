namespace RSACrypt.Crypto
{
    using System;
    using RSACrypt.Math.Prime;
    using System.Runtime.InteropServices;
    using RSACrypt.Math;

    /// <summary>
    /// Builds RSA key parameters from two random primes of half the requested size, with public
    /// exponent 65537.
    /// </summary>
    [ComVisible(false)]
    class RsaGenerateKey
    {
        //Максимальнное значение серии проверки простоты числа на основе раунда Миллера-Рабина.
        private const int MILLERRABINROUND = 5;
        //Открытая экспонента ключа [65537].
        private const int PUBLICEXPONENT = 65537;

        private PrimeNumberGenerator primenumbergenerator;
        private TestPrime testprime;

        //Битовая длина ключа.
        private int keybitsize;

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public RsaGenerateKey()
        {
            primenumbergenerator = new PrimeNumberGenerator();
            testprime = new TestPrime();
        }

        /// <summary>
        /// Метод генерации ключей.
        /// </summary>
        public RSAParameters Generate(int bitsize)
        {
            keybitsize = bitsize;
            //Экспонента.
            IntBig e = PUBLICEXPONENT;
            //Сгенерировать простое число p.
            IntBig p = primenumbergenerator.GetPrime(bitsize / 2, MILLERRABINROUND);
            //Сгенерировать простое число q.
            IntBig q = primenumbergenerator.GetPrime(bitsize / 2, MILLERRABINROUND);
            //Вычислить приватный ключ.
            return CalculationKey(p, q, e);
        }

        /// <summary>
        /// Получить ключи.
        /// </summary>
        /// <param name="p">Число p ключа.</param>
        /// <param name="q">Число q ключа.</param>
        /// <param name="e">Экспонента.</param>
        private RSAParameters CalculationKey(IntBig p, IntBig q, IntBig e)
        {
            // Keeps p > q so that InverseQ = q^-1 mod p matches the CRT convention of
            // RSAParameters.
            if (q > p)
            {
                IntBig temp = p;
                p = q;
                q = temp;
            }
            //Модуль.
            IntBig n = p * q;
            //Функция Эйлера.
            IntBig M = ((p - 1) * (q - 1));
            //Экспонента должна быть взаимно проста с фи, иначе берутся новые p и q.
            IntBig g = Algebra.GCD(M, e);
            if (g != 1)
            {
                // Retries with fresh primes. keybitsize was stored so the retry uses the same
                // size.
                return Generate(keybitsize);
            }
            //(x,y) = ExtendEuclid(e, фи).
            IntBig d = Algebra.ExtendedEuclid(e, M);
            IntBig dp = d % (p - 1);
            IntBig dq = d % (q - 1);
            IntBig qinv = Algebra.ModInverse(q, p);

            RSAParameters rsaparams = new RSAParameters();
            rsaparams.P = p.GetBytes();
            rsaparams.Q = q.GetBytes();
            rsaparams.Exponent = e.GetBytes();
            rsaparams.Modulus = n.GetBytes();
            // Pads to fixed widths: D to modulus length, DP, DQ and InverseQ to half. For 1024
            // bits that is 128 and 64 bytes. Longer arrays are returned unchanged.
            rsaparams.D = NormalizeArrayLength(d.GetBytes(), keybitsize / 8);
            rsaparams.DP = NormalizeArrayLength(dp.GetBytes(), keybitsize / 16);
            rsaparams.DQ = NormalizeArrayLength(dq.GetBytes(), keybitsize / 16);
            rsaparams.InverseQ = NormalizeArrayLength(qinv.GetBytes(), keybitsize / 16);
            return rsaparams;
        }

        /// <summary>
        /// Статический метод, вызываемый для нормализации длины массива байтов.
        /// </summary>
        private static byte[] NormalizeArrayLength(byte[] array, int length)
        {
            if (array.Length < length)
            {
                byte[] newarray = new byte[length];
                // Copies to the right end, so the added zero octets lead, as big-endian values
                // require.
                Array.Copy(array, 0, newarray, length - array.Length, array.Length);
                return newarray;
            }
            return array;
        }
    }
}
