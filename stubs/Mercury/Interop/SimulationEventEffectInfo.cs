// Stand-in for the game's interop type SimulationEventEffectInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SimulationEventEffectInfo
	{
		public System.Enum Action;

		public Cyrotor.StaticString CivicName;

		public Cyrotor.StaticString EntityName;

		public Cyrotor.Mercury.Interop.SimulationEventEffectInfo.EntityTypes EntityType;

		public enum EntityTypes
		{
			None = 0,
			Constructible = 1,
			Improvement = 2,
		}

		public System.Enum ExoticDiplomaticAbility;

		public bool HasLocalizationOverride;

		public Cyrotor.StaticString IdeologicalAxisDefinitionName;

		public int IdeologicalAxisDelta;

		public string Localization;

		public System.Type SimulationEventEffectDefinitionType;

		public int StatusDuration;

		public Cyrotor.StaticString StatusName;
	}
}
