// Stand-in for the terrain renderer's avatar summary.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public struct AvatarSummary
	{
		public Cyrotor.Mercury.Terrain.Avatar.AvatarAnimationAttitude.Enum AnimationAttitude;
		public Cyrotor.Framework.Guid AnimatorOverrideController;
		public bool ApplyAnimationAttitude;
		public Cyrotor.Framework.Guid BeardDecal;
		public string BeardMorph;
		public Cyrotor.Framework.Guid Body;
		public Cyrotor.Framework.Guid BrowsDecal;
		public Cyrotor.Framework.Guid Costume;
		public Cyrotor.Framework.Guid CostumeBodyMask;
		public bool CostumeIsLarge;
		public Cyrotor.Framework.Guid FaceAge;
		public Cyrotor.Framework.Guid FaceScars;
		public Cyrotor.Framework.Guid FaceSkin;
		public Cyrotor.Framework.Guid Hair;
		public Cyrotor.Framework.Guid MakeupDecal;
		public object ReductionLevel;
		public Cyrotor.Framework.Guid ScalpDecal;
		public dynamic Theater;

		public void ChangeCostumeColor(UnityEngine.Color arg0, UnityEngine.Color arg1)
		{
		}

		public void ChangeEyeColor(UnityEngine.Color arg0)
		{
		}

		public void ChangeFaceMorph(string arg0, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph arg1, float arg2)
		{
		}

		public void ChangeHairColor(UnityEngine.Color arg0, UnityEngine.Color arg1, UnityEngine.Color arg2, UnityEngine.Color arg3)
		{
		}

		public void ChangeHairinessColor(UnityEngine.Color arg0, UnityEngine.Color arg1, UnityEngine.Color arg2, UnityEngine.Color arg3)
		{
		}

		public void ChangeSkinColor(UnityEngine.Color arg0, UnityEngine.Color arg1)
		{
		}

		public void SetAnimationGesture(Cyrotor.Mercury.Data.Simulation.AvatarAnimationGesture.Enum arg0, bool arg1, float arg2)
		{
		}

		public void SetTheater(Cyrotor.Mercury.Terrain.Avatar.AvatarDepictionDirector arg0, string arg1)
		{
		}
	}
}
