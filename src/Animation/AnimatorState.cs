/*
 * Serializable animator state: a name, a tag and a global name, each with a hash field, a parent
 * state machine index and its transitions. It also has a clip index, a BlendTree struct stored
 * inline, an average motion duration and a looping flag.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct AnimatorState
	{
		public string StateName;

		public int StateNameHash;

		public string Tag;

		public int TagHash;

		public string GlobalStateName;

		public int GlobalStateNameHash;

		public int ParentStateMachineIndex;

		public AnimatorTransition[] Transitions;

		public int AnimationClipIndex;

		public BlendTree BlendTree;

		public float MotionAverageDuration;

		public bool MotionIsLooping;
	}
}
