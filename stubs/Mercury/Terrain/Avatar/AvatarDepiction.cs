// Stand-in for the game's terrain renderer AvatarDepiction.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarDepiction
	{
		public UnityEngine.Color AlbedoSkinColor;
		public AvatarAnimatorState AnimatorState = new AvatarAnimatorState();
		public AvatarSummary Asked;
		public event System.Action BlendOutMarkerReached;
		public UnityEngine.Transform BodyAnchorTransform;
		public UnityEngine.Color HairMainColor = UnityEngine.Color.white;
		public UnityEngine.Color HairSecondaryColor = UnityEngine.Color.white;

		public void DisableRenderFullScreen()
		{
		}

		public void Dispose()
		{
		}

		public void ForceAnimationAttitude(Cyrotor.Mercury.Terrain.Avatar.AvatarAnimationAttitude.Enum arg0)
		{
		}

		public float GetDiplomacyResponseDelay()
		{
			return default;
		}

		public void LipsyncPlay(object lipSyncData)
		{
		}

		public void LipsyncStop(bool arg0)
		{
		}

		public void Render(int arg0, int arg1, out UnityEngine.RenderTexture arg2, out UnityEngine.Rect arg3)
		{
			arg2 = default;
			arg3 = default;
		}

		public void RenderFullScreen(bool visibilityUpdated, bool opaque)
		{
		}

		public void SetAnimationGesture(Cyrotor.Mercury.Data.Simulation.AvatarAnimationGesture.Enum arg0, bool arg1)
		{
		}

		public void SetAnimationGestureChoice(int arg0)
		{
		}

		public void SetAnimationGestureDesiredState(int arg0)
		{
		}

		public void SetAnimationIdleTransition(bool arg0)
		{
		}

		public void SetAnimationInCustomization(bool arg0)
		{
		}

		public void SetAnimationTriggerOut()
		{
		}

		public void SetAnimationTriggerSelection(int arg0)
		{
		}

		public void SetPositionInScreen(UnityEngine.Vector2 arg0, UnityEngine.Vector2 arg1, float arg2)
		{
		}
	}
}
