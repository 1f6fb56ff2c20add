/*
 * Probabilistic Miller-Rabin test. Each round draws a random base in (1, n) that is coprime with
 * n, and Witness checks it. One witness proves n composite, and surviving every round reports n as
 * probably prime.
 */
using System;
using System.Security.Cryptography;
using RSACrypt.Math;

namespace RSACrypt.Math.Prime
{
    [System.Runtime.InteropServices.ComVisible(false)]
	class MillerRabin
	{
		private RNGCryptoServiceProvider rng;
		private Random random;

		public MillerRabin()
        {
			rng = new RNGCryptoServiceProvider();
			random = new Random();
        }

		public bool TestMillerRabin(IntBig n, int round)
		{
			for (int i = 0; i < round; i++)
			{
				IntBig Number = Random(n);
				if (Witness(Number, n))
				{
					return false;
				}
			}

			return true;
		}

		private IntBig Random(IntBig n)
		{
			IntBig Number = null;
			int MaxByteCountMinus1 = n.DataLength * 4;

			do
			{
				// Random.Next excludes its upper bound, so the length runs from 1 to
				// n.DataLength*4 - 1 bytes.
				byte[] Rand = new byte[random.Next(1, MaxByteCountMinus1)];
				rng.GetBytes(Rand);
				Number = IntBig.Parse(Rand);
			} while (Number <= 1 || Number >= n || Algebra.GCD(Number, n) != 1);

			return Number;
		}

		private bool Witness(IntBig a, IntBig n)
		{
			int k = 0;
			IntBig Number1 = n - 1;
			IntBig m = Number1;

			// Splits n-1 into 2^k*m with m odd. For n = 13, m goes 6 then 3, and k = 2.
			do
			{
				k++;
				m = m / 2;
			} while ((m % 2) == 0);

			IntBig b0 = Algebra.Modolus(a, m, n);

			for (int i = 0; i < k; i++)
			{
				IntBig b1 = b0 * b0 % n;
				
				if (b1 == 1)
				{
					// A square root of 1 other than 1 or n-1 proves n composite.
					if (b0 != 1 && b0 != Number1)
					{
						return true;
					}
				}
			
				b0 = b1;
			}

			// This is the final Fermat check of a^(n-1) mod n.
			if (Algebra.Modolus(a, Number1, n) != 1)
			{
				return true;
			}

			return false;
		}
	}
}
