// Stand-in for the framework's interned string wrapper.
using System;
using System.Collections.Concurrent;

namespace Cyrotor
{
	[Serializable]
	public sealed class StaticString : IEquatable<StaticString>, IComparable<StaticString>, IComparable
	{
		private static readonly ConcurrentDictionary<string, string> interned = new ConcurrentDictionary<string, string>();

		public static readonly StaticString Empty = new StaticString(string.Empty);

		private readonly string value;

		public StaticString(string value)
		{
			value = value ?? string.Empty;
			this.value = StaticString.interned.GetOrAdd(value, value);
		}

		public int Handle
		{
			get
			{
				return this.value.GetHashCode();
			}
		}

		public int Length
		{
			get
			{
				return this.value.Length;
			}
		}

		public static bool IsNullOrEmpty(StaticString value)
		{
			return object.ReferenceEquals(value, null) || value.value.Length == 0;
		}

		public static implicit operator StaticString(string value)
		{
			return value == null ? null : new StaticString(value);
		}

		public static implicit operator string(StaticString value)
		{
			return object.ReferenceEquals(value, null) ? null : value.value;
		}

		public static bool operator ==(StaticString left, StaticString right)
		{
			if (object.ReferenceEquals(left, right))
			{
				return true;
			}
			if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
			{
				return false;
			}
			return string.Equals(left.value, right.value, StringComparison.Ordinal);
		}

		public static bool operator !=(StaticString left, StaticString right)
		{
			return !(left == right);
		}

		public static bool operator ==(StaticString left, int right)
		{
			return !object.ReferenceEquals(left, null) && left.Handle == right;
		}

		public static bool operator !=(StaticString left, int right)
		{
			return !(left == right);
		}

		public bool Equals(StaticString other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			if (obj is StaticString other)
			{
				return this == other;
			}
			if (obj is string text)
			{
				return string.Equals(this.value, text, StringComparison.Ordinal);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return this.value.GetHashCode();
		}

		public int CompareTo(StaticString other)
		{
			return string.CompareOrdinal(this.value, other?.value);
		}

		public int CompareTo(ref StaticString other)
		{
			return this.CompareTo(other);
		}

		public int CompareTo(object obj)
		{
			return this.CompareTo(obj as StaticString);
		}

		public override string ToString()
		{
			return this.value;
		}
	}
}
