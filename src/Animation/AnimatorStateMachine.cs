/*
 * Serializable state machine record: names, entry transitions, and a default state given both by
 * index and by name. Two pairs of a start index and a count locate its states and its sub-state
 * machines.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct AnimatorStateMachine
	{
		public string StateMachineName;

		public string GlobalStateMachineName;

		public AnimatorTransition[] EntryTransitions;

		public int StateStartIndex;

		public int StateCount;

		public int SubStateMachineStartIndex;

		public int SubStateMachineCount;

		public int DefaultStateIndex;

		public string DefaultStateName;
	}
}
