/*
 * Builds random odd candidates of exactly the requested bit size and repeats until TestPrime
 * accepts one, so the run time depends on how soon a prime is drawn.
 */
using System;
using System.Security.Cryptography;

namespace RSACrypt.Math.Prime
{
    [System.Runtime.InteropServices.ComVisible(false)]
	class PrimeNumberGenerator
	{
		private RNGCryptoServiceProvider rng;
		private TestPrime testprime;

		public PrimeNumberGenerator()
        {
			rng = new RNGCryptoServiceProvider();
			testprime = new TestPrime();
        }

		public IntBig GetPrime(int bitsize, int round)
		{
			if (bitsize < 8 || round < 1)
			{
				throw new ArgumentException("GetPrime(int bitsize, int round)");
			}

			IntBig rndNum = null;
			
			do
			{
				int count = bitsize / 8;
			
				if (bitsize % 8 > 0) count++;
			
				byte[] rand = new byte[count];
			
				rng.GetBytes(rand);

				// For a bitsize of 12, count is 2 and restbit is 4. The shift keeps 4 random bits
				// in rand[0], and bitenable = 8 sets the highest of them.
				int restbit = rand.Length * 8 - bitsize;

				rand[0] = (byte)(rand[0] >> restbit);

				int bitenable = (int)System.Math.Pow(2, (8 - restbit - 1));

				rand[0] = (byte)(rand[0] | bitenable);
				// Setting the lowest bit makes every candidate odd.
				rand[rand.Length - 1] |= 1;

				rndNum = IntBig.Parse(rand);
			} while (!testprime.Test(rndNum, round));

			return rndNum;
		}
	}
}
