/*
 * Tests primality in two stages. Cheap trial division uses the primes below 2000, and only the
 * candidates that pass go on to the Miller-Rabin rounds.
 */
namespace RSACrypt.Math.Prime
{
    [System.Runtime.InteropServices.ComVisible(false)]
	class TestPrime
	{
		private const int ERASTOFANARRAY = 2000;
		private MillerRabin millerrabin;
		private int[] primearray;

		internal TestPrime()
		{
			millerrabin = new MillerRabin();
			primearray = Algebra.Eratosfen(ERASTOFANARRAY);
		}

		internal bool Test(IntBig n, int round)
		{
			bool istrue = TravialPrimeTest(n);
			
			if (istrue)
			{
				istrue = millerrabin.TestMillerRabin(n, round);
			}

			return istrue;
		}

		private bool TravialPrimeTest(IntBig n)
		{
			for (int i = 0; i < primearray.Length; i++)
			{
                // A divisor from the primes below 2000 rejects n, unless it is n itself.
                if (n % primearray[i] == 0)
				{
                    return n == primearray[i];
				}
			}

			// No prime below 2000 divides n, so only Miller-Rabin can still reject it.
			return true;
		}
	}
}
