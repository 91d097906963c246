// Stand-in for the game's data PresentationPawnDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnDefinition : PresentationPawnAbstractDefinition
	{
		public enum SubPawnCompositionType
		{
			None = 0,
			WithFighters = 1,
			Mounted = 2,
			MountedWithCrew = 3,
			Chariot = 4,
			Static = 5,
			WithBending = 6,
			WithServants = 7,
		}

		public bool CanUsePreparedAttack;
		public string EquipmentTag;
		public bool ForceAllowUnitFacingStaticRotation;
		public bool ForceRangedMultiKill;
		public bool IgnoreProtectOnRangedAttack;
		public string MainhandTag;
		public string OffhandTag;
		public UnityEngine.Vector3 Offset;
		public int SlotRestriction;
		public Cyrotor.Mercury.Data.World.PresentationPawnDefinition.SubPawnCompositionType SubPawnComposition;
		public Cyrotor.Mercury.Data.World.SubPawnDefinitionWithOffset[] SubPawnDefinitions;
		public Cyrotor.Mercury.Data.Audio.UnitVoiceGender UnitVoiceGender;
		public Cyrotor.Wwise.Audio.AudioSwitchHandle WeaponAudioSwitchHandle;

		public uint AttachementContentHash()
		{
			return default;
		}
	}
}
