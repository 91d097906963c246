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

		public Cyrotor.Mercury.Interop.DamageActionType DamageActionType;

		public int DefenderEmpireIndex;

		public bool IsValid;

		public Cyrotor.Mercury.Interop.RequestBombardPreview.BombardResultPreview[] Results;

		public int ResultsCount;

		public void Synchronize(Cyrotor.Mercury.Interop.RequestBombardPreview arg0)
		{
			Cyrotor.Mercury.Interop.GameSnapshot.Data game = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			this.IsValid = arg0.AttackerCollectionGUID.IsValid && (arg0.FailureFlags & ~Cyrotor.Mercury.Interop.ArmyActionFailureFlags.EmpireAtWar).IsNone;
			this.AttackerCollectionGUID = arg0.AttackerCollectionGUID;
			this.AttackerCombatStrength = arg0.AttackerCombatStrength;
			this.AttackerInvolvedUnitGUIDs = arg0.AttackerInvolvedUnitGUIDs;
			this.AttackerInvolvedUnitInfos = arg0.AttackerInvolvedUnitInfos;
			this.AttackerInvolvedUnitInfosCount = arg0.AttackerInvolvedUnitInfos?.Length ?? 0;
			this.AttackerReceivedDamage = arg0.AttackerReceivedDamage;
			this.CenterTileIndex = arg0.CenterTileIndex;
			this.DamageActionType = arg0.DamageActionType;
			this.DefenderEmpireIndex = arg0.DefenderEmpireIndex;
			this.Results = arg0.Results;
			this.ResultsCount = arg0.ResultsCount;
			this.TargetingABattle = false;
			for (int index = 0; index < arg0.ResultsCount; index++)
			{
				this.TargetingABattle |= arg0.Results[index].BombardTargetEntityType == Cyrotor.Mercury.Interop.BombardTargetEntityType.MilitaryBattle;
			}

			this.AntiAirDefenderCombatStrength = Cyrotor.FixedPoint.Zero;
			for (int index = 0; index < arg0.AntiAirSourcesCount; index++)
			{
				this.AntiAirDefenderCombatStrength += arg0.AntiAirSources[index].AntiAirCombatStrength;
			}

			this.AttackerArmyInfoIndex = game.GetIndexForArmy(arg0.AttackerCollectionGUID);
			game.TryGetIndexForSquadron(arg0.AttackerCollectionGUID, out this.AttackerSquadronInfoIndex);
			this.AttackerEmpireIndex = this.AttackerArmyInfoIndex >= 0 ? game.ArmyInfo.Data[this.AttackerArmyInfoIndex].EmpireIndex : (this.AttackerSquadronInfoIndex >= 0 ? game.SquadronInfo.Data[this.AttackerSquadronInfoIndex].EmpireIndex : -1);
		}

		public bool TargetingABattle;
	}
}
