// Stand-in for the framework's input action handle: a value whose unset form (UID 0) means no action.
using System.Collections.Generic;

namespace Cyrotor.Framework.Input
{
	public struct ActionID
	{
		private static uint nextUID;

		private static readonly Dictionary<uint, float> values = new Dictionary<uint, float>();

		private static readonly Dictionary<uint, ActionState> states = new Dictionary<uint, ActionState>();

		public ActionID(StaticString name)
		{
			this.Name = name;
			this.UID = ++ActionID.nextUID;
		}

		public StaticString Name { get; }

		public uint UID { get; }

		public float Value
		{
			readonly get
			{
				return ActionID.values.TryGetValue(this.UID, out float value) ? value : 0f;
			}
			set
			{
				ActionID.values[this.UID] = value;
			}
		}

		public ActionState State
		{
			readonly get
			{
				return ActionID.states.TryGetValue(this.UID, out ActionState state) ? state : default(ActionState);
			}
			set
			{
				ActionID.states[this.UID] = value;
			}
		}

		public void ResetValue()
		{
			this.Value = 0f;
		}

		public override string ToString()
		{
			return this.Name?.ToString() ?? string.Empty;
		}
	}
}
