// Stand-in for the game's data PresentationPawnAbstractDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnAbstractDefinition : OdinDatatableElement, Cyrotor.Mercury.Data.Presentation.ICharacterPalette
	{
		public Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType AnimationCapabilityProfile;
		public Cyrotor.Framework.Asset.AssetReference<UnityEngine.AnimatorOverrideController> AnimatorOverrideController;
		public Cyrotor.Mercury.Data.World.PresentationPawnAttachement[] Attachements;
		public Cyrotor.Framework.Asset.AssetReference<Cyrotor.Mercury.Data.World.PresentationPawnDescription> Description;
		public bool HasRangeWeapon;
		public bool HaveAssetsBeenLoaded;
		public float MaxHeight;
		public Cyrotor.Framework.DatatableElementReference PresentationUnitDefinition;
		public Cyrotor.Framework.Asset.AssetReference<Cyrotor.Mercury.Data.World.ProjectileAsset> Projectile;
		public Cyrotor.Mercury.Data.World.RLUDSFlag RLUDSRestriction;
		public Cyrotor.Framework.Asset.AssetReference<Cyrotor.Mercury.Data.World.ProjectileAsset> SecondProjectile;
		public string name;

		public Cyrotor.Mercury.Data.World.PawnAnimationCapability GetAnimationCapabilitiesFromProfile()
		{
			PawnAnimationCapability capabilities = PawnAnimationCapability.Idle | PawnAnimationCapability.Turn | PawnAnimationCapability.Move | PawnAnimationCapability.Hit | PawnAnimationCapability.Death | PawnAnimationCapability.Protect;
			Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType profile = this.AnimationCapabilityProfile;
			if ((profile & (Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.Ranged | Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.BigPawnRanged | Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.RangedWithDual | Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.RangedWithMelee)) != 0)
			{
				capabilities |= PawnAnimationCapability.RangedMagicalAttack | PawnAnimationCapability.SimpleAttack;
			}

			if ((profile & (Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.Ranged | Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.BigPawnRanged)) == 0)
			{
				capabilities |= PawnAnimationCapability.MeleeAttack;
			}

			if ((profile & (Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.Cavalry | Cyrotor.Mercury.Data.PawnAnimationCapabilityProfileType.Chariot)) != 0)
			{
				capabilities |= PawnAnimationCapability.Charge;
			}

			return capabilities;
		}

		public struct MaterialAudioSwitchResult
		{
			public Cyrotor.Wwise.Audio.AudioSwitchHandle AudioSwitchHandle;
		}

		public MaterialAudioSwitchResult GetMaterialAudioSwitchHandle(bool arg0)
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
