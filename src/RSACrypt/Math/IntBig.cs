using System;
using System.Numerics;

namespace RSACrypt.Math
{
	/// <summary>
	/// Arbitrary-size integer used by the key generation. The arithmetic is done by BigInteger;
	/// division and remainder truncate toward zero, as for C# integers.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	class IntBig : IComparable<IntBig>
	{
		private readonly BigInteger value;

		private IntBig(BigInteger value)
		{
			this.value = value;
		}

		/// <summary>
		/// Length of the magnitude in 32-bit words, at least 1.
		/// </summary>
		public int DataLength
		{
			get { return System.Math.Max(1, (GetBytes().Length + 3) / 4); }
		}

		/// <summary>
		/// Reads big-endian unsigned bytes.
		/// </summary>
		public static IntBig Parse(byte[] data)
		{
			byte[] little = new byte[data.Length + 1];
			for (int i = 0; i < data.Length; i++)
			{
				little[i] = data[data.Length - 1 - i];
			}
			return new IntBig(new BigInteger(little));
		}

		/// <summary>
		/// Writes the magnitude as big-endian unsigned bytes, without leading zero bytes.
		/// </summary>
		public byte[] GetBytes()
		{
			byte[] little = BigInteger.Abs(value).ToByteArray();
			int length = little.Length;
			while (length > 1 && little[length - 1] == 0)
			{
				length--;
			}
			byte[] result = new byte[length];
			for (int i = 0; i < length; i++)
			{
				result[i] = little[length - 1 - i];
			}
			return result;
		}

		public static implicit operator IntBig(int value) { return new IntBig(value); }

		public static IntBig operator +(IntBig x, IntBig y) { return new IntBig(x.value + y.value); }
		public static IntBig operator -(IntBig x, IntBig y) { return new IntBig(x.value - y.value); }
		public static IntBig operator *(IntBig x, IntBig y) { return new IntBig(x.value * y.value); }
		public static IntBig operator /(IntBig x, IntBig y) { return new IntBig(BigInteger.Divide(x.value, y.value)); }
		public static IntBig operator %(IntBig x, IntBig y) { return new IntBig(BigInteger.Remainder(x.value, y.value)); }
		public static IntBig operator >>(IntBig x, int shift) { return new IntBig(x.value >> shift); }

		public static bool operator <(IntBig x, IntBig y) { return x.value < y.value; }
		public static bool operator >(IntBig x, IntBig y) { return x.value > y.value; }
		public static bool operator <=(IntBig x, IntBig y) { return x.value <= y.value; }
		public static bool operator >=(IntBig x, IntBig y) { return x.value >= y.value; }

		public static bool operator ==(IntBig x, IntBig y)
		{
			if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
			{
				return ReferenceEquals(x, y);
			}
			return x.value == y.value;
		}

		public static bool operator !=(IntBig x, IntBig y) { return !(x == y); }

		public int CompareTo(IntBig other) { return value.CompareTo(other.value); }

		public override bool Equals(object obj) { return obj is IntBig && this == (IntBig)obj; }

		public override int GetHashCode() { return value.GetHashCode(); }

		public override string ToString() { return value.ToString(); }
	}
}
