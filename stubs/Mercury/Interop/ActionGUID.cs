// Stand-in for the game's interop type ActionGUID: the identifier of one army action.
using System;

namespace Cyrotor.Mercury.Interop
{
	public struct ActionGUID : IEquatable<ActionGUID>
	{
		public ulong Value;

		public ActionGUID(ulong value)
		{
			this.Value = value;
		}

		public bool Equals(ActionGUID other)
		{
			return this.Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ActionGUID other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}

		public override string ToString()
		{
			return this.Value.ToString();
		}

		public static bool operator ==(ActionGUID left, ActionGUID right)
		{
			return left.Value == right.Value;
		}

		public static bool operator !=(ActionGUID left, ActionGUID right)
		{
			return left.Value != right.Value;
		}
	}
}
