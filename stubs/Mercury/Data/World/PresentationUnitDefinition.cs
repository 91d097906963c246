// Stand-in for the game's data PresentationUnitDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PresentationUnitDefinition : OdinDatatableElement
	{
		public struct FormationRestriction
		{
			public int Row;
			public int Column;
			public Cyrotor.Mercury.Data.World.FormationSlotRestriction Restriction;
		}

		public class PawnDefinitionsPerVisualAffinity
		{
			public Cyrotor.StaticString VisualAffinityName;
			public Cyrotor.Mercury.Data.World.PresentationPawnDefinition[] PresentationPawns;
		}

		public class MountDefinitionsPerVisualAffinity
		{
			public Cyrotor.StaticString VisualAffinityName;
			public Cyrotor.Mercury.Data.World.PresentationSecondaryPawnDefinition[] PresentationMounts;
		}

		public Cyrotor.Mercury.Data.PresentationUnitChoreographyType ChoreographyOverride;
		public float CoordinationMasterValue;
		public Cyrotor.Mercury.Data.World.CoordinationValues CoordinationValues;
		public int FacingAngleOffset;
		public Cyrotor.Mercury.Data.FormationBehaviourDefinition FormationBehaviour;
		public float MinDistanceBetweenFormationDummies;
		public MountDefinitionsPerVisualAffinity[] MountDefinitionsPerVisualAffinities;
		public PawnDefinitionsPerVisualAffinity[] PawnDefinitionsPerVisualAffinities;
		public Cyrotor.Framework.DatatableElementReference PresentationFormationDefinition;
		public FormationRestriction[] RestrictionPerSlot;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference StealthRevealAudioEvent;
		public Cyrotor.Framework.DatatableElementReference UnitDefinitionReference;
		public Cyrotor.Mercury.Data.World.UnitSpecification UnitSpecification;
		public Cyrotor.Mercury.Data.Audio.UnitVoiceProvider UnitVoiceProvider;
	}
}
