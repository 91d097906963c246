// Stand-in for the game's interop type RequestBombardPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBombardPreview : Request
	{
		public Cyrotor.Mercury.Interop.RequestBombardPreview.AntiAirDefenderSource[] AntiAirSources;

		public int AntiAirSourcesCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID AttackerCollectionGUID;

		public Cyrotor.FixedPoint AttackerCombatStrength;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] AttackerInvolvedUnitGUIDs;

		public Cyrotor.Mercury.Interop.UnitInfo[] AttackerInvolvedUnitInfos;

		public Cyrotor.Mercury.Simulation.Damage AttackerReceivedDamage;

		public int CenterTileIndex;

		public Cyrotor.Mercury.Interop.DamageActionType DamageActionType;

		public int DefenderEmpireIndex;

		public Cyrotor.Mercury.Interop.ArmyActionFailureFlags FailureFlags;

		public Cyrotor.Mercury.Interop.RequestBombardPreview.BombardResultPreview[] Results;

		public int ResultsCount;


		public struct BombardResultPreview
		{
			public Cyrotor.Mercury.Interop.BombardTargetEntityType BombardTargetEntityType;

			public Cyrotor.StaticString ConstructibleDefinitionName;

			public byte EmpireIndex;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

			public Cyrotor.Mercury.Interop.EntityNameInfo EntityNameInfo;

			public Cyrotor.Mercury.Simulation.Damage FortificationDamage;

			public Cyrotor.FixedPoint FortificationHitpoints;

			public float FortificationRatio;

			public bool HasFortification;

			public Cyrotor.Mercury.Simulation.Damage HealthDamage;

			public Cyrotor.FixedPoint HealthHitpoints;

			public float HealthRatio;

			public int TileIndex;

			public Cyrotor.FixedPoint TotalHitPoints;

			public Cyrotor.FixedPoint TotalMaximumDamage;

			public Cyrotor.FixedPoint TotalMinimumDamage;
		}
	}
}
