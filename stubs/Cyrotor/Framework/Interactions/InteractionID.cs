// Stand-in for the framework's interaction subscription handle.
using System;

namespace Cyrotor.Framework.Interactions
{
	public struct InteractionID : IEquatable<InteractionID>
	{
		public static readonly InteractionID Zero = default(InteractionID);

		private static int next;

		public InteractionID(int value)
		{
			this.Value = value;
		}

		public int Value { get; }

		public bool IsValid
		{
			get
			{
				return this.Value != 0;
			}
		}

		public void SendMessage(Message message)
		{
			Services.GetService<IInteractionService>()?.PostMessage(ref message);
		}

		public static InteractionID NewID()
		{
			return new InteractionID(System.Threading.Interlocked.Increment(ref InteractionID.next));
		}

		public static bool operator ==(InteractionID left, InteractionID right)
		{
			return left.Value == right.Value;
		}

		public static bool operator !=(InteractionID left, InteractionID right)
		{
			return left.Value != right.Value;
		}

		public bool Equals(InteractionID other)
		{
			return this.Value == other.Value;
		}

		public override bool Equals(object obj)
		{
			return obj is InteractionID other && this.Equals(other);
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
