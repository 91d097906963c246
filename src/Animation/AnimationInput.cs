/*
 * Carries one animator's playback data as public fields. It holds the controller and override
 * indices, a speed and a parameter value array. For the current state, for a transition's
 * destination state, and as copies of both from the previous frame, it holds the state index,
 * time, loop count and duration, beside the transition time and transition duration.
 */
namespace Cyrotor.Mercury.Animation
{
	public struct AnimationInput
	{
		public string InputName;

		public int AnimatorControllerIndex;

		public int AnimatorControllerOverrideIndex;

		public float Speed;

		/// <summary>
		/// Assigning the struct copies its fields, but every copy shares this one array.
		/// </summary>
		public float[] ParameterValues;

		public int CurrentStateIndex;

		public float CurrentStateTime;

		public int CurrentStateLoopCount;

		public float CurrentStateDuration;

		public int CurrentDurationNextUpdateFrame;

		public float TransitionTime;

		public float TransitionDuration;

		public bool AllowCheckNextStateTransition;

		public int DestinationStateIndex;

		public float DestinationStateTime;

		public int DestinationStateLoopCount;

		public float DestinationStateDuration;

		public int DestinationDurationNextUpdateFrame;

		public int PreviousFrameCurrentStateIndex;

		public float PreviousFrameCurrentStateTime;

		public int PreviousFrameCurrentStateLoopCount;

		public float PreviousFrameCurrentStateDuration;

		public int PreviousFrameDestinationStateIndex;

		public float PreviousFrameDestinationStateTime;

		public int PreviousFrameDestinationStateLoopCount;

		public float PreviousFrameDestinationStateDuration;

		internal int PoolAllocationIndex;
	}
}
