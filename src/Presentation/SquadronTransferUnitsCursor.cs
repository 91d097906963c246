/*
 * Lets the player aim a squadron transfer: each hovered tile is checked against the targets of the
 * first squadron action in the cursor snapshot, and a squadron found on a usable tile is stored as
 * TargetGUID. CreateOrder then turns TargetGUID and the unit selection into a merge, split or
 * plain flight order.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
	public class SquadronTransferUnitsCursor : BaseSquadronTransportCursor
	{
        public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			DisplayPositionsDebug(false);
			DisplayPositionsDebug(true);
            // Cleared on every move so a squadron found at an earlier position is never kept as
            // the target.
            TargetGUID = SimulationEntityGUID.Zero;
            SquadronActionFailureFlags squadronActionFailureFlags;
            // Only a listed tile with no failure flags counts; a listed tile with flags, or an
            // unlisted one, leaves TargetGUID at Zero.
            if (IsTargetAtPosition(newPosition.ToTileIndex(), out squadronActionFailureFlags) && squadronActionFailureFlags == (SquadronActionFailureFlags)0)
            {
                terrainDebuggingService.SetHexagonColor(debugLayerID, newPosition.ToHexagonOffsetCoords(), new UnityEngine.Color(0f, 0f, 1f, 0.5f));
                PresentationEntity squadronAtPosition = Presentation.PresentationEntityFactoryController.GetSquadronAtPosition(newPosition);
                if (squadronAtPosition != null)
                {
                    TargetGUID = squadronAtPosition.SimulationEntityGuid;
                }
            }
			base.OnPositionChanged(newPosition, oldPosition);
		}

		protected override void ActivateCursor(SimulationEntityGUID squadronGuid)
		{
			base.ActivateCursor(squadronGuid);
			DisplayPositionsDebug(true);
		}

		protected override void DisplayPossiblePositions()
		{
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[0];
			UnityEngine.Color validTargetColor = new UnityEngine.Color(0f, 1f, 1f, 0.5f);
			UnityEngine.Color invalidTargetColor = new UnityEngine.Color(1f, 0f, 0f, 0.5f);
			// The list holds both usable and failing targets; each is tinted cyan when its flags
			// are zero and red otherwise.
			for (int targetIndex = squadronActionInfo.ValidTargetsCount - 1; targetIndex >= 0; targetIndex--)
			{
				WorldPosition worldPosition = new WorldPosition(squadronActionInfo.ValidPositions[targetIndex]);
				bool isValidTarget = squadronActionInfo.TargetsFailureFlags[targetIndex] == (SquadronActionFailureFlags)0;
				terrainDebuggingService.SetHexagonColor(debugLayerID, worldPosition.ToHexagonOffsetCoords(), isValidTarget ? validTargetColor : invalidTargetColor);
			}
		}

        protected override bool IsTargetAtPosition(int tileIndex, out SquadronActionFailureFlags squadronActionFailureFlags)
		{
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[0];
			// Searched from the last entry down, so if a tile appears twice the flags of the later
			// entry win.
			for (int targetIndex = squadronActionInfo.ValidTargetsCount - 1; targetIndex >= 0; targetIndex--)
			{
				if (squadronActionInfo.ValidPositions[targetIndex] == tileIndex)
				{
					squadronActionFailureFlags = squadronActionInfo.TargetsFailureFlags[targetIndex];
					return true;
				}
			}
			// Unlisted tiles report RestrictedUsage, so a caller that only tests the flags still
			// sees a failure.
			squadronActionFailureFlags = SquadronActionFailureFlags.RestrictedUsage;
			return false;
		}

		protected override Order CreateOrder()
		{
			// Merge takes priority over splitting and passes a copy of the first SelectedUnitCount
			// entries, which is empty when nothing is selected.
			if (TargetGUID.IsValid)
			{
				SimulationEntityGUID[] selectedUnitGuids = new SimulationEntityGUID[SelectedUnitCount];
                Array.Copy(SelectedUnits, selectedUnitGuids, SelectedUnitCount);
				return new OrderFlyToAndMerge(EntityGUID, worldPosition, TargetGUID, selectedUnitGuids);
			}
			// A split needs a partial selection: with 5 units, selecting 2 splits them off, while
			// selecting 0 or all 5 moves the whole squadron.
			if (this.SelectedUnitCount > 0 && this.SelectedUnitCount < this.UnitCount)
			{
				SimulationEntityGUID[] selectedUnitGuids = new SimulationEntityGUID[SelectedUnitCount];
                Array.Copy(SelectedUnits, selectedUnitGuids, SelectedUnitCount);
				return new OrderSplitAndFlyTo(EntityGUID, worldPosition, selectedUnitGuids);
			}
			return new OrderFlyTo(EntityGUID, worldPosition);
		}
	}
}
