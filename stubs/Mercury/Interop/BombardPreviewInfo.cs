// Stand-in for the game's interop type BombardPreviewInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardPreviewInfo
	{
		public Cyrotor.FixedPoint AntiAirDefenderCombatStrength;

		public int AttackerArmyInfoIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID AttackerCollectionGUID;

		public Cyrotor.FixedPoint AttackerCombatStrength;

		public int AttackerEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] AttackerInvolvedUnitGUIDs;

		public Cyrotor.Mercury.Interop.UnitInfo[] AttackerInvolvedUnitInfos;

		public int AttackerInvolvedUnitInfosCount;

		public Cyrotor.Mercury.Simulation.Damage AttackerReceivedDamage;

		public int AttackerSquadronInfoIndex;

		public int CenterTileIndex;

		public System.Enum DamageActionType;

		public int DefenderEmpireIndex;

		public bool IsValid;

		public Cyrotor.Mercury.Interop.RequestBombardPreview.BombardResultPreview[] Results;

		public int ResultsCount;

		public void Synchronize(Cyrotor.Mercury.Interop.RequestBombardPreview arg0)
		{
		}

		public bool TargetingABattle;
	}
}
