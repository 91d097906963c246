// Stand-in for the framework's network peer identifier.
using System;
using System.Globalization;

namespace Cyrotor.Framework.Networking
{
	[Serializable]
	public struct NetworkIdentifier : IEquatable<NetworkIdentifier>, IComparable<NetworkIdentifier>
	{
		public static readonly NetworkIdentifier Zero = default(NetworkIdentifier);

		public const int Length = 8;

		public NetworkIdentifier(ulong value)
		{
			this.Value = value;
		}

		public ulong Value { get; }

		public bool IsValid
		{
			get
			{
				return this.Value != 0UL;
			}
		}

		public static bool TryParse(string text, ref NetworkIdentifier networkIdentifier)
		{
			if (string.IsNullOrEmpty(text))
			{
				return false;
			}
			ulong value;
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? ulong.TryParse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value) : ulong.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
			{
				networkIdentifier = new NetworkIdentifier(value);
				return true;
			}
			return false;
		}

		public static bool TryParse(ReadOnlySpan<char> text, out NetworkIdentifier networkIdentifier)
		{
			networkIdentifier = default(NetworkIdentifier);
			return NetworkIdentifier.TryParse(text.ToString(), ref networkIdentifier);
		}

		public static explicit operator ulong(NetworkIdentifier identifier)
		{
			return identifier.Value;
		}

		public static implicit operator NetworkIdentifier(ulong value)
		{
			return new NetworkIdentifier(value);
		}

		public static bool operator ==(NetworkIdentifier left, NetworkIdentifier right)
		{
			return left.Value == right.Value;
		}

		public static bool operator !=(NetworkIdentifier left, NetworkIdentifier right)
		{
			return left.Value != right.Value;
		}

		public bool Equals(NetworkIdentifier other)
		{
			return this.Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is NetworkIdentifier other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}

		public int CompareTo(NetworkIdentifier other)
		{
			return this.Value.CompareTo(other.Value);
		}

		public override string ToString()
		{
			return "0x" + this.Value.ToString("X16", CultureInfo.InvariantCulture);
		}
	}
}
