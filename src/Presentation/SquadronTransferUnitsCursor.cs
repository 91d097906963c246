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
			// Clearing and redrawing the whole area wipes the previous hover highlight before the
			// new tile is coloured.
			DisplayPositionsDebug(false);
			DisplayPositionsDebug(true);
            // Reset on every move so a merge target never outlives the tile it was found on.
            TargetGUID = SimulationEntityGUID.Zero;
            SquadronActionFailureFlags squadronActionFailureFlags;
            // Only a listed tile with no failure flags gets the blue highlight and can supply a
            // merge target.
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
			// Only the first squadron action is read; the list is assumed non-empty while this
			// cursor is active.
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[0];
			UnityEngine.Color color = new UnityEngine.Color(0f, 1f, 1f, 0.5f);
			UnityEngine.Color color2 = new UnityEngine.Color(1f, 0f, 0f, 0.5f);
			for (int num = squadronActionInfo.ValidTargetsCount - 1; num >= 0; num--)
			{
				WorldPosition worldPosition = new WorldPosition(squadronActionInfo.ValidPositions[num]);
				// Zero flags mean the tile is usable (cyan); any flag marks it red.
				bool flag = squadronActionInfo.TargetsFailureFlags[num] == (SquadronActionFailureFlags)0;
				terrainDebuggingService.SetHexagonColor(debugLayerID, worldPosition.ToHexagonOffsetCoords(), flag ? color : color2);
			}
		}

        protected override bool IsTargetAtPosition(int tileIndex, out SquadronActionFailureFlags squadronActionFailureFlags)
		{
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[0];
			for (int num = squadronActionInfo.ValidTargetsCount - 1; num >= 0; num--)
			{
				if (squadronActionInfo.ValidPositions[num] == tileIndex)
				{
					squadronActionFailureFlags = squadronActionInfo.TargetsFailureFlags[num];
					return true;
				}
			}
			// A tile absent from the valid list reports RestrictedUsage so callers never see zero
			// flags for it.
			squadronActionFailureFlags = SquadronActionFailureFlags.RestrictedUsage;
			return false;
		}

		/// <summary>
		/// Merging takes priority over splitting; a plain move is the fallback.
		/// </summary>
		protected override Order CreateOrder()
		{
			if (TargetGUID.IsValid)
			{
				// Copies only the first SelectedUnitCount entries, so any unused tail of
				// SelectedUnits stays out of the order.
				SimulationEntityGUID[] array = new SimulationEntityGUID[SelectedUnitCount];
                Array.Copy(SelectedUnits, array, SelectedUnitCount);
				return new OrderFlyToAndMerge(EntityGUID, worldPosition, TargetGUID, array);
			}
			// A split needs a strict subset: with 3 units, selecting 1 or 2 splits, while 0 or 3
			// moves the whole squadron.
			if (this.SelectedUnitCount > 0 && this.SelectedUnitCount < this.UnitCount)
			{
				SimulationEntityGUID[] array2 = new SimulationEntityGUID[SelectedUnitCount];
                Array.Copy(SelectedUnits, array2, SelectedUnitCount);
				return new OrderSplitAndFlyTo(EntityGUID, worldPosition, array2);
			}
			return new OrderFlyTo(EntityGUID, worldPosition);
		}
	}
}
