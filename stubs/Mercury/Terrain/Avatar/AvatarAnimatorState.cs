// Stand-in for the terrain renderer's avatar animator state; it raises its events when told a state is entered or left.
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarAnimatorState
	{
		public delegate void GestureStateEventHandler(AvatarAnimationAttitude.Enum attitude, AvatarAnimationGesture.Enum gesture);

		public delegate void AttitudeStateEventHandler(AvatarAnimationAttitude.Enum attitude);

		public AvatarAnimationAttitude.Enum ActiveAttitude { get; private set; }

		public event GestureStateEventHandler GestureStateEntered;

		public event GestureStateEventHandler GestureStateLeft;

		public event AttitudeStateEventHandler IdleStateEntered;

		public event AttitudeStateEventHandler TransitionStateEntered;

		public void EnterGestureState(AvatarAnimationAttitude.Enum attitude, AvatarAnimationGesture.Enum gesture)
		{
			this.ActiveAttitude = attitude;
			this.GestureStateEntered?.Invoke(attitude, gesture);
		}

		public void LeaveGestureState(AvatarAnimationAttitude.Enum attitude, AvatarAnimationGesture.Enum gesture)
		{
			this.GestureStateLeft?.Invoke(attitude, gesture);
		}

		public void EnterIdleState(AvatarAnimationAttitude.Enum attitude)
		{
			this.ActiveAttitude = attitude;
			this.IdleStateEntered?.Invoke(attitude);
		}

		public void EnterTransitionState(AvatarAnimationAttitude.Enum attitude)
		{
			this.TransitionStateEntered?.Invoke(attitude);
		}
	}
}
