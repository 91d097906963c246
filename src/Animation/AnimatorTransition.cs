/*
 * Serializable transition to a destination state and state machine, each given by index and by
 * name, with an array of conditions. It also holds an exit time, a blend duration and a
 * destination offset, plus flags for exit time, fixed duration, self-transition and next-state
 * checking.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct AnimatorTransition
	{
		public int DestinationStateIndex;

		public string DestinationStateName;

		public int DestinationStateMachineIndex;

		public string DestinationStateMachineName;

		public AnimatorCondition[] Conditions;

		public bool HasExitTime;

		public float ExitTime;

		public bool HasFixedDuration;

		public float BlendDuration;

		public float DestinationStateOffset;

		public bool CanTransitionToSelf;

		public bool AllowCheckNextStateTransition;
	}
}
