// Stand-in for the deterministic fixed-point number (16 fractional bits).
namespace Cyrotor
{
	using System;

	public partial struct FixedPoint : IEquatable<FixedPoint>, IComparable<FixedPoint>
	{
		public const int FractionalBits = 16;

		public static readonly FixedPoint Zero = FixedPoint.FromRaw(0L);

		public static readonly FixedPoint One = FixedPoint.FromRaw(1L << FixedPoint.FractionalBits);

		public static readonly FixedPoint HalfOne = FixedPoint.FromRaw(1L << (FixedPoint.FractionalBits - 1));

		public static readonly FixedPoint PositiveOne = FixedPoint.One;

		public static readonly FixedPoint NegativeOne = FixedPoint.FromRaw(-(1L << FixedPoint.FractionalBits));

		public static readonly FixedPoint Epsilon = FixedPoint.FromRaw(1L);

		public static readonly FixedPoint MaxValue = FixedPoint.FromRaw(long.MaxValue);

		public static readonly FixedPoint MinValue = FixedPoint.FromRaw(long.MinValue);

		public long RawValue;

		public static FixedPoint FromRaw(long rawValue)
		{
			FixedPoint result;
			result.RawValue = rawValue;
			return result;
		}

		public static FixedPoint Abs(FixedPoint value)
		{
			return value.RawValue < 0L ? FixedPoint.FromRaw(-value.RawValue) : value;
		}

		public static FixedPoint Min(FixedPoint left, FixedPoint right)
		{
			return left.RawValue <= right.RawValue ? left : right;
		}

		public static FixedPoint Max(FixedPoint left, FixedPoint right)
		{
			return left.RawValue >= right.RawValue ? left : right;
		}

		public static FixedPoint Clamp(FixedPoint value, FixedPoint min, FixedPoint max)
		{
			return FixedPoint.Max(min, FixedPoint.Min(max, value));
		}

		public static FixedPoint Floor(FixedPoint value)
		{
			return FixedPoint.FromRaw(value.RawValue & ~((1L << FixedPoint.FractionalBits) - 1L));
		}

		public static FixedPoint Ceiling(FixedPoint value)
		{
			FixedPoint floor = FixedPoint.Floor(value);
			return floor.RawValue == value.RawValue ? floor : floor + FixedPoint.One;
		}

		public static FixedPoint Round(FixedPoint value)
		{
			return FixedPoint.Floor(value + FixedPoint.HalfOne);
		}

		public static int RoundToInt(FixedPoint value)
		{
			return (int)(FixedPoint.Round(value).RawValue >> FixedPoint.FractionalBits);
		}

		public static int FloorToInt(FixedPoint value)
		{
			return (int)(value.RawValue >> FixedPoint.FractionalBits);
		}

		public static int CeilToInt(FixedPoint value)
		{
			return (int)(FixedPoint.Ceiling(value).RawValue >> FixedPoint.FractionalBits);
		}

		public static implicit operator FixedPoint(int value)
		{
			return FixedPoint.FromRaw((long)value << FixedPoint.FractionalBits);
		}

		public static explicit operator FixedPoint(long value)
		{
			return FixedPoint.FromRaw(value << FixedPoint.FractionalBits);
		}

		public static implicit operator FixedPoint(float value)
		{
			return FixedPoint.FromRaw((long)Math.Round(value * (double)(1L << FixedPoint.FractionalBits)));
		}

		public static explicit operator FixedPoint(double value)
		{
			return FixedPoint.FromRaw((long)Math.Round(value * (1L << FixedPoint.FractionalBits)));
		}

		public static implicit operator float(FixedPoint value)
		{
			return (float)((double)value.RawValue / (1L << FixedPoint.FractionalBits));
		}

		public static implicit operator double(FixedPoint value)
		{
			return (double)value.RawValue / (1L << FixedPoint.FractionalBits);
		}

		public static explicit operator int(FixedPoint value)
		{
			return (int)(value.RawValue / (1L << FixedPoint.FractionalBits));
		}

		public static explicit operator long(FixedPoint value)
		{
			return value.RawValue / (1L << FixedPoint.FractionalBits);
		}

		public static FixedPoint operator +(FixedPoint left, FixedPoint right)
		{
			return FixedPoint.FromRaw(left.RawValue + right.RawValue);
		}

		public static FixedPoint operator ++(FixedPoint value)
		{
			return value + 1;
		}

		public static FixedPoint operator --(FixedPoint value)
		{
			return value - 1;
		}

		public static FixedPoint operator -(FixedPoint left, FixedPoint right)
		{
			return FixedPoint.FromRaw(left.RawValue - right.RawValue);
		}

		public static FixedPoint operator -(FixedPoint value)
		{
			return FixedPoint.FromRaw(-value.RawValue);
		}

		public static FixedPoint operator *(FixedPoint left, FixedPoint right)
		{
			return FixedPoint.FromRaw((long)(((Int128)left.RawValue * right.RawValue) >> FixedPoint.FractionalBits));
		}

		public static FixedPoint operator /(FixedPoint left, FixedPoint right)
		{
			return FixedPoint.FromRaw((long)(((Int128)left.RawValue << FixedPoint.FractionalBits) / right.RawValue));
		}

		public static FixedPoint operator %(FixedPoint left, FixedPoint right)
		{
			return FixedPoint.FromRaw(left.RawValue % right.RawValue);
		}

		public static bool operator ==(FixedPoint left, FixedPoint right)
		{
			return left.RawValue == right.RawValue;
		}

		public static bool operator !=(FixedPoint left, FixedPoint right)
		{
			return left.RawValue != right.RawValue;
		}

		public static bool operator <(FixedPoint left, FixedPoint right)
		{
			return left.RawValue < right.RawValue;
		}

		public static bool operator >(FixedPoint left, FixedPoint right)
		{
			return left.RawValue > right.RawValue;
		}

		public static bool operator <=(FixedPoint left, FixedPoint right)
		{
			return left.RawValue <= right.RawValue;
		}

		public static bool operator >=(FixedPoint left, FixedPoint right)
		{
			return left.RawValue >= right.RawValue;
		}

		public int CompareTo(FixedPoint other)
		{
			return this.RawValue.CompareTo(other.RawValue);
		}

		public bool Equals(FixedPoint other)
		{
			return this.RawValue == other.RawValue;
		}

		public override bool Equals(object obj)
		{
			return obj is FixedPoint other && this.RawValue == other.RawValue;
		}

		public override int GetHashCode()
		{
			return this.RawValue.GetHashCode();
		}

		public override string ToString()
		{
			return ((double)this).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public string ToString(string format)
		{
			return ((double)this).ToString(format, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
