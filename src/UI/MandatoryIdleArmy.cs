/*
 * Supplies the army-specific parts of the idle-entity mandatory: the army array from the game
 * snapshot, the idle test and the selection step. Refresh runs on every game-snapshot change.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryIdleArmy : MandatoryIdleEntityInfo<ArmyInfo>
	{
		public override int Priority => 40;

		protected override void RegisterSnapshot()
		{
			Snapshots.GameSnapshot.PresentationDataChanged += Refresh;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= Refresh;
		}

		protected override ref ArrayWithFrame<ArmyInfo> FindEntityArray()
		{
			return ref Snapshots.GameSnapshot.PresentationData.ArmyInfo;
		}

		protected override bool IsIdle(ref ArmyInfo entityInfo)
		{
			// No army counts as idle while the current empire is not human-controlled; otherwise
			// the military-force helper decides.
			if (!Utils.GameUtils.GetCurrentEmpireInfo().IsControlledByHuman)
				return false;

			return Utils.GameUtils.MilitaryForce.IsEligibleToIdleSelection(ref entityInfo);
		}

		protected override void Select(SimulationEntityGUID guid)
		{
			// A negative index means the GUID is not found in the army array, and then nothing
			// happens.
			int index = Snapshots.GameSnapshot.PresentationData.GetIndexForArmy((ulong)guid);
			if (index >= 0)
			{
				ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[index];

				WorldPosition worldPosition = new WorldPosition(armyInfo.TileIndex);

				// Centres the camera on the army's tile, then puts the army cursor on it.
				Presentation.Presentation.PresentationCameraController.CenterCameraAt(worldPosition);
				Presentation.Presentation.PresentationCursorController.ChangeToArmyCursor((SimulationEntityGUID)armyInfo.SimulationEntityGUID);
			}
		}
	}
}
