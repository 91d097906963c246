// Stand-in for the game's data PresentationPawnAbstractDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnAbstractDefinition : OdinDatatableElement, Cyrotor.Mercury.Data.Presentation.ICharacterPalette
	{
		public Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType AnimationCapabilityProfile;
		public dynamic AnimatorOverrideController;
		public dynamic Attachements;
		public dynamic Description;
		public bool HasRangeWeapon;
		public bool HaveAssetsBeenLoaded;
		public float MaxHeight;
		public Cyrotor.Framework.DatatableElementReference PresentationUnitDefinition;
		public dynamic Projectile;
		public Cyrotor.Mercury.Data.World.RLUDSFlag RLUDSRestriction;
		public dynamic SecondProjectile;
		public string name;

		public Cyrotor.Mercury.Data.World.PawnAnimationCapability GetAnimationCapabilitiesFromProfile()
		{
			return default;
		}

		public dynamic GetMaterialAudioSwitchHandle(bool arg0)
		{
			return default;
		}

		public bool Loaded { get; set; }

		public UnityEngine.Vector2Int PixelIndex { get; set; }

		public void AddToMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock materialPropertyBlock)
		{
		}

		public void UnsetMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock materialPropertyBlock)
		{
		}

		public bool IndividualIdleAltAnimation;
	}
}
