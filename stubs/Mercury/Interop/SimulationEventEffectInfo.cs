// Stand-in for the game's interop type SimulationEventEffectInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SimulationEventEffectInfo
	{
		public object Action;

		public object CivicName;

		public object EntityName;

		public object EntityType;

		public static object EntityTypes;

		public object ExoticDiplomaticAbility;

		public bool HasLocalizationOverride;

		public object IdeologicalAxisDefinitionName;

		public int IdeologicalAxisDelta;

		public object Localization;

		public System.Type SimulationEventEffectDefinitionType;

		public int StatusDuration;

		public object StatusName;

	}
}
