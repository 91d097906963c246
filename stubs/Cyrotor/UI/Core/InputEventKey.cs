// Stand-in for the key that the maker's UI input event carries.
using UnityEngine;

namespace Cyrotor.UI
{
	public struct InputEventKey : System.IEquatable<InputEventKey>
	{
		private readonly int value;

		public InputEventKey(int value)
		{
			this.value = value;
		}

		public static implicit operator InputEventKey(KeyCode keyCode)
		{
			return new InputEventKey((int)keyCode);
		}

		public static implicit operator InputEventKey(int value)
		{
			return new InputEventKey(value);
		}

		public static explicit operator KeyCode(InputEventKey key)
		{
			return (KeyCode)key.value;
		}

		public static explicit operator int(InputEventKey key)
		{
			return key.value;
		}

		public static bool operator ==(InputEventKey left, InputEventKey right)
		{
			return left.value == right.value;
		}

		public static bool operator !=(InputEventKey left, InputEventKey right)
		{
			return left.value != right.value;
		}

		public bool Equals(InputEventKey other)
		{
			return this.value == other.value;
		}

		public override bool Equals(object obj)
		{
			return obj is InputEventKey other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.value;
		}

		public override string ToString()
		{
			return ((KeyCode)this.value).ToString();
		}
	}
}
