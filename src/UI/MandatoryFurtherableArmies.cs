/*
 * Counts the local empire's armies that have a go-to action which can be carried further, puts
 * that count in the description, and on activation hands off to the end-turn window's army-moving
 * routine. RefreshData returns false with a zero count whenever the empire cannot end the turn.
 * Game-snapshot changes trigger Refresh only when the army array's frame differs from the one
 * cached at the last full count.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Localization;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryFurtherableArmies : Mandatory
	{
		private int lastArmyInfoFrame = -1;
		private int numberOfFurtherableArmies;

		public override int Priority => 5;

		public override void Activate()
		{
			WindowsUtils
				.GetWindow<EndTurnWindow>()
				.InitiateArmyMovingRoutine();
		}

		public override string GetDescription()
		{
			if (this.MandatoryUIMapper == null)
			{
				return base.GetDescription();
			}

			// The count fills the mapper's localized description; for example, 3 furtherable
			// armies passes 3 as the argument.
			return Utils.TextUtils.Localize(this.MandatoryUIMapper.Description, this.numberOfFurtherableArmies);
		}

		protected override bool RefreshData()
		{
			GameSnapshot.Data gameSnapshotData = Snapshots.GameSnapshot.PresentationData;
			int localEmpireIndex = gameSnapshotData.LocalEmpireInfo.EmpireIndex;

			// The frame is not cached on this path, so lastArmyInfoFrame keeps the value from the
			// last full count.
			if (!gameSnapshotData.LocalEmpireInfo.CanEndTurn)
			{
				this.numberOfFurtherableArmies = 0;
				return false;
			}

			// Units
			ref ArrayWithFrame<ArmyInfo> armyInfo = ref gameSnapshotData.ArmyInfo;
			int numberOfArmies = armyInfo.Length;
			this.lastArmyInfoFrame = armyInfo.Frame;

			this.numberOfFurtherableArmies = 0;

			for (int i = 0; i < numberOfArmies; i++)
			{
				ref ArmyInfo unit = ref armyInfo.Data[i];

				// Entries whose GUID is SimulationEntityGUID.Zero are skipped. Every other entry
				// must belong to the local empire and have a go-to action that can be continued.
				if ((SimulationEntityGUID)unit.SimulationEntityGUID != SimulationEntityGUID.Zero &&
					unit.EmpireIndex == localEmpireIndex && unit.HasGoToAction && unit.CanFurtherGoToAction)
				{
					this.numberOfFurtherableArmies += 1;
				}
			}

			return (this.numberOfFurtherableArmies > 0);
		}

		protected override void RegisterSnapshot()
		{
			// Reset so a frame cached during an earlier registration cannot suppress the first
			// refresh after registering.
			lastArmyInfoFrame = -1;
			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			if (lastArmyInfoFrame != Snapshots.GameSnapshot.PresentationData.ArmyInfo.Frame)
			{
				Refresh();
			}
		}
	}
}
