// Stand-in for the terrain renderer's avatar depiction summary; it holds what is set.
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Terrain.Avatar
{
	public struct AvatarSummary
	{
		public AvatarTheater Theater;
		public Guid Body;
		public Guid Hair;
		public Guid Costume;
		public bool CostumeIsLarge;
		public Guid CostumeBodyMask;
		public Guid AnimatorOverrideController;
		public Guid BeardDecal;
		public string BeardMorph;
		public Guid BrowsDecal;
		public Guid ScalpDecal;
		public Guid MakeupDecal;
		public Guid FaceSkin;
		public Guid FaceScars;
		public Guid FaceAge;
		public TextureReduction.ReductionLevel ReductionLevel;
		public AvatarAnimationAttitude.Enum AnimationAttitude;
		public bool ApplyAnimationAttitude;
		public AvatarAnimationGesture.Enum AnimationGesture;
		public bool RepeatAnimationGesture;
		public float AnimationGestureDelay;
		public UnityEngine.Color HairColor;
		public UnityEngine.Color HairSecondaryColor;
		public UnityEngine.Color HairSpecularColor;
		public UnityEngine.Color HairSecondarySpecularColor;
		public UnityEngine.Color HairinessColor;
		public UnityEngine.Color HairinessSecondaryColor;
		public UnityEngine.Color HairinessSpecularColor;
		public UnityEngine.Color HairinessSecondarySpecularColor;
		public UnityEngine.Color CostumeColor;
		public UnityEngine.Color CostumeSpecularColor;
		public UnityEngine.Color EyeColor;
		public UnityEngine.Color SkinColor;
		public UnityEngine.Color SkinSpecularColor;
		public string[] FaceMorphNames;
		public float[] FaceMorphIntensities;
		public System.Collections.Generic.Dictionary<AvatarSubDepictionClass.Enum, Guid> SubDepictions;

		public void ChangeSubDepiction(AvatarSubDepictionClass.Enum subDepictionClass, Guid prefab)
		{
			if (this.SubDepictions == null)
			{
				this.SubDepictions = new System.Collections.Generic.Dictionary<AvatarSubDepictionClass.Enum, Guid>();
			}
			this.SubDepictions[subDepictionClass] = prefab;
		}

		public void ChangeBeardMorph(string morphName)
		{
			this.BeardMorph = morphName;
		}

		public void SetTheater(AvatarDepictionDirector director, string theaterName)
		{
			if (director != null && director.TheaterTable().TryGetValue(theaterName, out AvatarTheater theater))
			{
				this.Theater = theater;
			}
		}

		public void SetAnimationGesture(AvatarAnimationGesture.Enum gesture, bool repeat, float delay = 0f)
		{
			this.AnimationGesture = gesture;
			this.RepeatAnimationGesture = repeat;
			this.AnimationGestureDelay = delay;
		}

		public void ChangeFaceMorph(string morphName, DepictionMorph depictionMorph, float intensity)
		{
			int count = (int)DepictionMorph.Count;
			if (this.FaceMorphNames == null)
			{
				this.FaceMorphNames = new string[count];
				this.FaceMorphIntensities = new float[count];
			}
			int index = (int)depictionMorph;
			if (index >= 0 && index < count)
			{
				this.FaceMorphNames[index] = morphName;
				this.FaceMorphIntensities[index] = intensity;
			}
		}

		public void ChangeHairColor(UnityEngine.Color color, UnityEngine.Color secondaryColor, UnityEngine.Color specularColor, UnityEngine.Color secondarySpecularColor)
		{
			this.HairColor = color;
			this.HairSecondaryColor = secondaryColor;
			this.HairSpecularColor = specularColor;
			this.HairSecondarySpecularColor = secondarySpecularColor;
		}

		public void ChangeHairinessColor(UnityEngine.Color color, UnityEngine.Color secondaryColor, UnityEngine.Color specularColor, UnityEngine.Color secondarySpecularColor)
		{
			this.HairinessColor = color;
			this.HairinessSecondaryColor = secondaryColor;
			this.HairinessSpecularColor = specularColor;
			this.HairinessSecondarySpecularColor = secondarySpecularColor;
		}

		public void ChangeCostumeColor(UnityEngine.Color color, UnityEngine.Color specularColor)
		{
			this.CostumeColor = color;
			this.CostumeSpecularColor = specularColor;
		}

		public void ChangeEyeColor(UnityEngine.Color color)
		{
			this.EyeColor = color;
		}

		public void ChangeSkinColor(UnityEngine.Color color, UnityEngine.Color specularColor)
		{
			this.SkinColor = color;
			this.SkinSpecularColor = specularColor;
		}
	}
}
