// Stand-in for ScottGarland's BigInteger class: an immutable big integer; the framework's
// System.Numerics.BigInteger does the arithmetic.
using N = System.Numerics.BigInteger;

namespace ScottGarland
{
	public class BigInteger
	{
		readonly N m_Value;

		public static readonly BigInteger Zero = new BigInteger(0L);

		public BigInteger() { m_Value = N.Zero; }
		public BigInteger(long number) { m_Value = number; }
		public BigInteger(string digits) { m_Value = N.Parse(digits.Trim(), System.Globalization.CultureInfo.InvariantCulture); }
		BigInteger(N value) { m_Value = value; }

		public static int ToInt32(BigInteger a) { return (int)a.m_Value; }
		public static long ToInt64(BigInteger a) { return (long)a.m_Value; }

		public static implicit operator BigInteger(int value) { return new BigInteger((long)value); }
		public static implicit operator BigInteger(long value) { return new BigInteger(value); }

		public static BigInteger operator +(BigInteger a, BigInteger b) { return new BigInteger(a.m_Value + b.m_Value); }
		public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.m_Value - b.m_Value); }
		public static BigInteger operator *(BigInteger a, BigInteger b) { return new BigInteger(a.m_Value * b.m_Value); }
		public static BigInteger operator /(BigInteger a, BigInteger b) { return new BigInteger(N.Divide(a.m_Value, b.m_Value)); }
		public static BigInteger operator -(BigInteger a) { return new BigInteger(-a.m_Value); }

		public static bool operator ==(BigInteger a, BigInteger b)
		{
			if (ReferenceEquals(a, b)) return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
			return a.m_Value == b.m_Value;
		}
		public static bool operator !=(BigInteger a, BigInteger b) { return !(a == b); }
		public static bool operator <(BigInteger a, BigInteger b) { return a.m_Value < b.m_Value; }
		public static bool operator >(BigInteger a, BigInteger b) { return a.m_Value > b.m_Value; }
		public static bool operator <=(BigInteger a, BigInteger b) { return a.m_Value <= b.m_Value; }
		public static bool operator >=(BigInteger a, BigInteger b) { return a.m_Value >= b.m_Value; }

		public int CompareTo(BigInteger b) { return m_Value.CompareTo(b.m_Value); }
		public override bool Equals(object obj) { BigInteger b = obj as BigInteger; return !ReferenceEquals(b, null) && b.m_Value == m_Value; }
		public override int GetHashCode() { return m_Value.GetHashCode(); }
		public override string ToString() { return m_Value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
	}
}
