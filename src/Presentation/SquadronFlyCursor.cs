/*
 * Handles the squadron move cursor: each hover repaints the position overlay, tints the hovered
 * tile blue when it is a listed position with no failure flags, and records any squadron on that
 * tile as TargetGUID. CreateOrder then turns TargetGUID and the unit selection into one of three
 * orders: fly and merge into the target, split the selected units off and fly, or fly the whole
 * squadron. TargetGUID is cleared on every hover, so a target found on an earlier tile cannot turn
 * a later plain move into a merge.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class SquadronFlyCursor : BaseSquadronTransportCursor
	{
		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			// The off/on pair redraws the position overlay, so the hovered tile is tinted below on
			// a fresh overlay.
			this.DisplayPositionsDebug(false);
			this.DisplayPositionsDebug(true);
			base.TargetGUID = SimulationEntityGUID.Zero;
			SquadronActionFailureFlags squadronActionFailureFlags;
			// IsTargetAtPosition returns true for any listed tile, so the flags check is what
			// keeps flagged tiles from being highlighted or targeted.
			if (this.IsTargetAtPosition(newPosition.ToTileIndex(), out squadronActionFailureFlags) && squadronActionFailureFlags == SquadronActionFailureFlags.None)
			{
				Color color = new Color(0f, 0f, 1f, 0.5f);
				this.terrainDebuggingService.SetHexagonColor(this.debugLayerID, newPosition.ToHexagonOffsetCoords(), color);
				PresentationEntity squadronAtPosition = Presentation.PresentationEntityFactoryController.GetSquadronAtPosition(newPosition);
				if (squadronAtPosition != null)
				{
					// A valid TargetGUID here makes CreateOrder build OrderFlyToAndMerge.
					base.TargetGUID = (SimulationEntityGUID)squadronAtPosition.SimulationEntityGuid;
				}
			}
			// The base call comes last, after TargetGUID has been settled for this tile.
			base.OnPositionChanged(newPosition, oldPosition);
		}

		protected override void ActivateCursor(SimulationEntityGUID squadronGuid)
		{
			base.ActivateCursor(squadronGuid);
			this.DisplayPositionsDebug(true);
		}

		protected override void DisplayPossiblePositions()
		{
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[1];
			Color validColor = new Color(0f, 1f, 1f, 0.5f);
			Color invalidColor = new Color(1f, 0f, 0f, 0.5f);
			// ValidPositions and TargetsFailureFlags are parallel arrays read at the same index;
			// only the first ValidTargetsCount entries count.
			for (int i = squadronActionInfo.ValidTargetsCount - 1; i >= 0; i--)
			{
				WorldPosition worldPosition = new WorldPosition(squadronActionInfo.ValidPositions[i]);
				bool isValid = squadronActionInfo.TargetsFailureFlags[i] == SquadronActionFailureFlags.None;
				this.terrainDebuggingService.SetHexagonColor(this.debugLayerID, worldPosition.ToHexagonOffsetCoords(), isValid ? validColor : invalidColor);
			}
		}

		/// <summary>
		/// Any listed tile returns true with its own flags, even non-None ones; an unlisted tile
		/// returns false with NoTargets.
		/// </summary>
		protected override bool IsTargetAtPosition(int tileIndex, out SquadronActionFailureFlags squadronActionFailureFlags)
		{
			SquadronActionInfo squadronActionInfo = Snapshots.SquadronCursorSnapshot.PresentationData.SquadronActions[1];
			for (int i = squadronActionInfo.ValidTargetsCount - 1; i >= 0; i--)
			{
				if (squadronActionInfo.ValidPositions[i] == tileIndex)
				{
					squadronActionFailureFlags = squadronActionInfo.TargetsFailureFlags[i];
					return true;
				}
			}
			squadronActionFailureFlags = SquadronActionFailureFlags.NoTargets;
			return false;
		}

		protected override Order CreateOrder()
		{
			// A merge target takes precedence over a split, whatever is selected.
			if (base.TargetGUID.IsValid)
			{
				SimulationEntityGUID[] unitsToMerge = new SimulationEntityGUID[base.SelectedUnitCount];
				Array.Copy(base.SelectedUnits, unitsToMerge, base.SelectedUnitCount);
				return new OrderFlyToAndMerge(this.EntityGUID, this.worldPosition, base.TargetGUID, unitsToMerge);
			}
			// Splitting needs a partial selection: with 2 of 5 units selected the 2 are split off,
			// while 0 or 5 selected falls through to a plain OrderFlyTo.
			if (base.SelectedUnitCount > 0 && base.SelectedUnitCount < base.UnitCount)
			{
				// Only the first SelectedUnitCount entries of SelectedUnits are copied into the
				// order.
				SimulationEntityGUID[] unitsToSplit = new SimulationEntityGUID[base.SelectedUnitCount];
				Array.Copy(base.SelectedUnits, unitsToSplit, base.SelectedUnitCount);
				return new OrderSplitAndFlyTo(this.EntityGUID, this.worldPosition, unitsToSplit);
			}
			return new OrderFlyTo(this.EntityGUID, this.worldPosition);
		}
	}
}
