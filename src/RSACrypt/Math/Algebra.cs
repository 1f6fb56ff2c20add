/*
 * Integer number theory on IntBig values used by prime generation and RSA key maths: greatest
 * common divisor, a sieve of small primes, two forms of modular inverse and square-and-multiply
 * modular exponentiation.
 */
using System;

namespace RSACrypt.Math
{
	[System.Runtime.InteropServices.ComVisible(false)]
	class Algebra
	{
		/// <summary>
		/// Signs are dropped first, so GCD(-12, 18) equals GCD(12, 18). Both zero is rejected
		/// because the divisor is undefined. For 12 and 18, the loop replaces the pair with 12 and
		/// 6, then 6 and 0, and returns 6.
		/// </summary>
		public static IntBig GCD(IntBig x, IntBig y)
		{
			if (x < 0)
			{
				x = (IntBig)0 - x;
			}

			if (y < 0)
			{
				y = (IntBig)0 - y;
			}

			if (x + y == 0)
			{
				throw new ArgumentException("Algebra.GCD");
			}

			IntBig part = y;

			while (x > 0)
			{
				part = x;
				x = y % x;
				y = part;
			}

			return part;
		}

		/// <summary>
		/// A sieve over 0..maxnumber-1 that returns the primes in ascending order, so 10 gives 2,
		/// 3, 5 and 7. A maxnumber of 2 or less gives an empty array.
		/// </summary>
		public static int[] Eratosfen(int maxnumber)
		{
			bool[] erastofanarray = new bool[maxnumber];

			for (int i = 0; i < erastofanarray.Length; i++)
			{
				erastofanarray[i] = true;
			}

			for (int i = 2; i * i < erastofanarray.Length; i++)
			{
				if (erastofanarray[i])
				{
					for (int j = 2 * i; j < erastofanarray.Length; j = j + i)
					{
						erastofanarray[j] = false;
					}
				}
			}

			System.Collections.Generic.List<int> collection = new System.Collections.Generic.List<int>();

			for (int i = 2; i < erastofanarray.Length; i++)
			{
				if (erastofanarray[i])
				{
					collection.Add(i);
				}
			}

			return collection.ToArray();
		}

		/// <summary>
		/// An iterative extended Euclid that keeps only the coefficient of a. For a = 3 and m = 7,
		/// y ends at -2 and is lifted to 5, since 3*5 mod 7 = 1.
		/// </summary>
		public static IntBig ModInverse(IntBig a, IntBig m)
		{
			IntBig m0 = m;
			IntBig y = 0, x = 1;

			while (a != 0)
			{
				IntBig q = m0 / a;
				IntBig remaind = m0 % a;

				m0 = a;
				a = remaind;

				IntBig AuxVar = x;
				x = y - x * q;
				y = AuxVar;
			}

			if (y < 0) y += m;

			return y;
		}

		/// <summary>
		/// Performs two division steps before the loop, then reduces each new coefficient into the
		/// range of n. For x = 3 and n = 7, partN is already 0, so New = 0 - 1*2 = -2, which maps
		/// to 5.
		/// </summary>
		public static IntBig ExtendedEuclid(IntBig x, IntBig n)
		{
			if (x == 1)
			{
				return x + n;
			}

			IntBig temp = 0;
			IntBig A = 1;
			IntBig temporary = n;
			IntBig partN = temporary % x;
			IntBig nc = temporary / x;
			temporary = x;
			x = partN;
			partN = temporary % x;
			IntBig quotient = temporary / x;
			temporary = x;
			x = partN;
			IntBig B = nc;
			nc = quotient;
			
			while (partN > 0)
			{
				partN = temporary % x;
				quotient = temporary / x;

				IntBig Q = temp - (A * B);

				if (Q < 0)
				{
					Q = n - ((IntBig)0 - Q % n);
				}
				else
				{
					Q = Q % n;
				}

				temp = A;
				
				A = Q;
				B = nc;
				nc = quotient;
				
				temporary = x;
				x = partN;
			}

			IntBig New = temp - (A * B);

			if (New < 0)
			{
				return n - ((IntBig)0 - New % n);
			}

			return New % n;
		}

		/// <summary>
		/// Computes x^y mod n bit by bit from the low end of y. For 3^5 mod 7, partN becomes 3 and
		/// then 3*4 mod 7 = 5. A y of 0 returns 1.
		/// </summary>
		internal static IntBig Modolus(IntBig x, IntBig y, IntBig n)
		{
			IntBig partN = 1;
			IntBig partX = x;
			IntBig partY = y;
			
			while (partY > 0)
			{
				if (partY % 2 > 0)
				{
					partN = partN * partX % n;
				}
				
				partY >>= 1;
				partX = partX * partX % n;
			}

			return partN;
		}
	}

    [System.Runtime.InteropServices.ComVisible(false)]
	class IntBigException : Exception
	{
		public IntBigException(string message) : base(message) { }
	}
}
