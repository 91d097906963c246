// Stand-in for the game's data PresentationPawnDescription.
namespace Cyrotor.Mercury.Data.UI
{
	public struct PresentationPawnDescription
	{
		public struct WheelInfo
		{
		}

		public float AudioCutOffDistance;
		public string AudioEntityName;
		public UnityEngine.Vector3 Center;
		public dynamic IdleAudioEvent;
		public dynamic RotationTransformInfos;
		public UnityEngine.Vector3 SphereColliderCenter;
		public float SphereColliderRadius;
		public dynamic WheelInfos;
	}
}
