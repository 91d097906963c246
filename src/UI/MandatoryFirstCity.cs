/*
 * Detects a local city that lacks the FirstCity flag and has nothing under construction, and on
 * activation selects such a city. RefreshData first rules out nomadic empires, era 0 or below, and
 * empires with zero cities or settlements. It then scans settlements and returns true at the first
 * matching city that is not inside an ongoing battle. Activate repeats the city test without the
 * battle check and selects the first match. Any game-snapshot change triggers Refresh.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryFirstCity : Mandatory
	{
		public override int Priority => 81;

		public override void Activate()
		{
			GameSnapshot.Data gameSnapshotData = Snapshots.GameSnapshot.PresentationData;
			byte localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int settlementCount = gameSnapshotData.SettlementInfo.Length;

			// With no battle filter here, the city picked can be one that RefreshData skipped, for
			// example a city in battle that sits earlier in the array.
			for (int i = 0; i < settlementCount; i++)
			{
				ref SettlementInfo settlementInfo = ref gameSnapshotData.SettlementInfo.Data[i];

				if (settlementInfo.SettlementStatus == Data.Simulation.SettlementStatuses.City &&
					settlementInfo.EmpireIndex == localEmpireIndex &&
					(settlementInfo.CityFlags & CityFlags.FirstCity) == CityFlags.None &&
					StaticString.IsNullOrEmpty(settlementInfo.CurrentConstructionInfo.ConstructibleDefinitionName))
				{
					Select(settlementInfo);
					break;
				}
			}
		}

		protected override void RegisterSnapshot()
		{
			Snapshots.GameSnapshot.PresentationDataChanged += Refresh;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= Refresh;
		}

		protected sealed override bool RefreshData()
		{
			GameSnapshot.Data gameSnapshotData = Snapshots.GameSnapshot.PresentationData;
			byte localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			ref EmpireInfo localEmpireInfo = ref gameSnapshotData.EmpireInfo[localEmpireIndex];
			// Not shown for nomadic empires, during era 0 or earlier, when the empire has no cities,
			// or when it has no settlements.
			if (localEmpireInfo.IsNomadic || localEmpireInfo.EraIndex <= 0 || localEmpireInfo.CityCount == FixedPoint.Zero || localEmpireInfo.SettlementCount == FixedPoint.Zero)
			{
				return false;
			}

			int settlementCount = gameSnapshotData.SettlementInfo.Length;

			for (int i = 0; i < settlementCount; i++)
			{
				ref SettlementInfo settlementInfo = ref gameSnapshotData.SettlementInfo.Data[i];

				if (settlementInfo.EmpireIndex == localEmpireIndex &&
					settlementInfo.SettlementStatus == Data.Simulation.SettlementStatuses.City &&
					(settlementInfo.CityFlags & CityFlags.FirstCity) == CityFlags.None &&
					StaticString.IsNullOrEmpty(settlementInfo.CurrentConstructionInfo.ConstructibleDefinitionName))
				{
					WorldPosition settlementPosition = new WorldPosition(settlementInfo.TileIndex);

					bool isSettlementInBattle = false;

					int battleCount = Presentation.Presentation.PresentationBattleReportController.Battles.Count;
					for (int j = 0; j < battleCount; j++)
					{
						PresentationBattle battle = Presentation.Presentation.PresentationBattleReportController.Battles[j];

						// A battle counts as ongoing unless its state is ResultAcknowledge,
						// Finished or Destroyed, and it only matters if its arena contains the
						// city's tile.
						if (battle.CurrentBattleState != PresentationBattleStatus.ResultAcknowledge &&
							battle.CurrentBattleState != PresentationBattleStatus.Finished &&
							battle.CurrentBattleState != PresentationBattleStatus.Destroyed &&
							battle.Arena.Contains(settlementPosition))
						{
							isSettlementInBattle = true;
							break;
						}
					}

					// A city inside an ongoing battle is skipped, and the scan goes on to the next
					// settlement.
					if (!isSettlementInBattle)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Centres the camera on the settlement's tile, then switches to the settlement cursor for
		/// its GUID.
		/// </summary>
		private void Select(SettlementInfo settlement)
		{
			WorldPosition worldPosition = new WorldPosition(settlement.TileIndex);

			Presentation.Presentation.PresentationCameraController.CenterCameraAt(worldPosition);
			Presentation.Presentation.PresentationCursorController.ChangeToSettlementCursor((SimulationEntityGUID)settlement.SimulationEntityGUID);
		}
	}
}
