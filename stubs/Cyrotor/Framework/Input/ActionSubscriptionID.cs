// Stand-in for the framework's input action subscription handle.
using System;

namespace Cyrotor.Framework.Input
{
	public struct ActionSubscriptionID : IEquatable<ActionSubscriptionID>
	{
		public static readonly ActionSubscriptionID Zero = default(ActionSubscriptionID);

		private static int next;

		public ActionSubscriptionID(int value)
		{
			this.Value = value;
		}

		public int Value { get; }

		public uint UID
		{
			get
			{
				return (uint)this.Value;
			}
		}

		public bool IsValid
		{
			get
			{
				return this.Value != 0;
			}
		}

		public void Unsubscribe()
		{
			if (this.Value != 0)
			{
				Services.GetService<IActionMappingService>()?.Unsubscribe(this);
			}
		}

		public static ActionSubscriptionID NewID()
		{
			return new ActionSubscriptionID(System.Threading.Interlocked.Increment(ref ActionSubscriptionID.next));
		}

		public static bool operator ==(ActionSubscriptionID left, ActionSubscriptionID right)
		{
			return left.Value == right.Value;
		}

		public static bool operator !=(ActionSubscriptionID left, ActionSubscriptionID right)
		{
			return left.Value != right.Value;
		}

		public bool Equals(ActionSubscriptionID other)
		{
			return this.Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ActionSubscriptionID other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return this.Value;
		}

		public override string ToString()
		{
			return this.Value.ToString();
		}
	}
}
