/*
 * Army move cursor. Pointer moves request feedback with action 0 and the penultimate tile
 * candidate, except while a touch finger drags. A left click either sends the current action or,
 * when the army itself is targeted, cancels its movement and goes back.
 */
using Cyrotor.Framework;
using Cyrotor.Graphics.Tiles.Task;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class ArmyMoveCursor : BaseArmyCursor
	{
		public override void Back()
		{
			if (EntityGUID.IsValid)
			{
				Presentation.PresentationCursorController.ChangeToArmyCursor(EntityGUID);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			}
		}

		/// <summary>
		/// Left click validates when the target is not the army and the tile differs from the
		/// army's tile. If the army itself is targeted, it cancels and goes back. Feedback stops on
		/// every left click, even when no order was sent; other buttons go to the base class.
		/// </summary>
		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left)
			{
				if (CanSendOrder && !isMouseCovered)
				{
					if (LastArmyActionParam.TargetedEntityGuid != EntityGUID && base.worldPosition.ToTileIndex() != Cyrotor.Mercury.Interop.Snapshots.ArmyCursorSnapshot.PresentationData.TileIndex)
					{
						ValidateCurrentAction();
					}
					else if (LastArmyActionParam.TargetedEntityGuid == EntityGUID)
					{
						SendCancelArmyMovementOrder();
						Back();
					}
				}
				StopDynamicPathfindingFeedback();
			}
			else
			{
				base.OnClick(mouseButton);
			}
		}

		/// <summary>
		/// Same request as a pointer move, but without the CanSendOrder check.
		/// </summary>
		public override void RefreshPathfindingFeedback()
		{
			PathArmyAction actionToPerform = (PathArmyAction)0;
			AsyncRequestDynamicPathfindingFeedback(actionToPerform, penultimateTileIndexCandidate);
		}

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			// No feedback is requested while a touch finger is dragging.
			if (TouchService != null && TouchService.IsTouchActive && TouchService.IsFingerDragging)
			{
				return;
			}
			if (CanSendOrder)
			{
				PathArmyAction actionToPerform = (PathArmyAction)0;
				AsyncRequestDynamicPathfindingFeedback(actionToPerform, penultimateTileIndexCandidate);
			}
		}
	}
}
