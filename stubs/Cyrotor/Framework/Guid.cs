// Stand-in for the framework's asset identifier.
using System;

namespace Cyrotor.Framework
{
	[Serializable]
	public struct Guid : IEquatable<Guid>, IComparable<Guid>
	{
		public static readonly Guid Null = default(Guid);

		public const int Length = 32;

		private readonly System.Guid value;

		public Guid(string text)
		{
			this.value = string.IsNullOrEmpty(text) ? System.Guid.Empty : System.Guid.Parse(text);
		}

		public Guid(System.Guid value)
		{
			this.value = value;
		}

		public bool IsNull
		{
			get
			{
				return this.value == System.Guid.Empty;
			}
		}

		public bool IsValid
		{
			get
			{
				return !this.IsNull;
			}
		}

		public static Guid NewGuid()
		{
			return new Guid(System.Guid.NewGuid());
		}

		public static bool operator ==(Guid left, Guid right)
		{
			return left.value == right.value;
		}

		public static bool operator !=(Guid left, Guid right)
		{
			return left.value != right.value;
		}

		public bool Equals(Guid other)
		{
			return this.value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is Guid other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}

		public int CompareTo(Guid other)
		{
			return this.value.CompareTo(other.value);
		}

		public override string ToString()
		{
			return this.value.ToString("N");
		}
	}
}
