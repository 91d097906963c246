// Stand-in for the game's data PresentationPawnDescription.
namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnDescription : UnityEngine.ScriptableObject
	{
		public struct RotationTransformInfo
		{
			public string BoneName;
			public UnityEngine.Vector3 Position;
			public UnityEngine.Vector3 EulerAngles;
			public bool InverseDirection;
			public UnityEngine.Vector2 ForbiddenZone;
		}

		public struct WheelInfo
		{
			public string BoneName;
			public UnityEngine.Vector3 Position;
			public float WheelTurnsPerUnit;
		}

		public float AudioCutOffDistance;
		public string AudioEntityName;
		public UnityEngine.Vector3 Center;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference IdleAudioEvent;
		public Cyrotor.Mercury.Data.World.PresentationPawnDescription.RotationTransformInfo[] RotationTransformInfos;
		public UnityEngine.Vector3 SphereColliderCenter;
		public float SphereColliderRadius;
		public Cyrotor.Mercury.Data.World.PresentationPawnDescription.WheelInfo[] WheelInfos;

		public Cyrotor.Framework.Asset.GameObjectReference Template;
	}
}
