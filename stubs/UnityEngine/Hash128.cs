// Stand-in for the engine's Hash128.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Hash128 : IComparable<Hash128>, IEquatable<Hash128>
	{
		private ulong u64_0;
		private ulong u64_1;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			this.u64_0 = ((ulong)u32_1 << 32) | u32_0;
			this.u64_1 = ((ulong)u32_3 << 32) | u32_2;
		}

		public Hash128(ulong u64_0, ulong u64_1)
		{
			this.u64_0 = u64_0;
			this.u64_1 = u64_1;
		}

		public bool isValid => this.u64_0 != 0 || this.u64_1 != 0;

		public static Hash128 Parse(string hashString)
		{
			string hex = (hashString ?? string.Empty).PadRight(32, '0');
			ulong a = ulong.Parse(hex.Substring(0, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			ulong b = ulong.Parse(hex.Substring(16, 16), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return new Hash128(a, b);
		}

		public static Hash128 Compute(string data)
		{
			Hash128 hash = default(Hash128);
			hash.Append(data);
			return hash;
		}

		/// <summary>
		/// Characters are mixed by this stub's own formula, so the hashes differ from Unity's for
		/// the same data; Append(int) hashes the number's decimal text.
		/// </summary>
		public void Append(string data)
		{
			foreach (char c in data ?? string.Empty)
			{
				this.u64_0 = (this.u64_0 ^ c) * 1099511628211UL;
				this.u64_1 = (this.u64_1 + c + (this.u64_0 >> 7)) * 14029467366897019727UL;
			}
		}

		public void Append(int val)
		{
			this.Append(val.ToString(CultureInfo.InvariantCulture));
		}

		public override string ToString() => this.u64_0.ToString("x16") + this.u64_1.ToString("x16");
		public int CompareTo(Hash128 rhs) => this.u64_0 != rhs.u64_0 ? this.u64_0.CompareTo(rhs.u64_0) : this.u64_1.CompareTo(rhs.u64_1);
		public bool Equals(Hash128 obj) => this.u64_0 == obj.u64_0 && this.u64_1 == obj.u64_1;
		public override bool Equals(object obj) => obj is Hash128 other && this.Equals(other);
		public override int GetHashCode() => this.u64_0.GetHashCode() ^ this.u64_1.GetHashCode();
		public static bool operator ==(Hash128 hash1, Hash128 hash2) => hash1.Equals(hash2);
		public static bool operator !=(Hash128 hash1, Hash128 hash2) => !hash1.Equals(hash2);
		public static bool operator <(Hash128 x, Hash128 y) => x.CompareTo(y) < 0;
		public static bool operator >(Hash128 x, Hash128 y) => x.CompareTo(y) > 0;
	}
}
