/*
 * Base for placement cursors that keep their ghost in step with a placement snapshot of evaluation
 * type T. Position changes are forwarded to the snapshot, and when the snapshot publishes new data
 * the ghost is moved and drawn as enabled or blocked.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public abstract class ConstructiblePlacementCursor<T> : BaseConstructiblePlacementCursor where T : BasePlacementEvaluation, new()
	{
		protected abstract ConstructiblePlacementCursorSnapshot<T> PlacementCursorSnapshot { get; }

		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			this.PlacementCursorSnapshot.UpdateDistrictPosition(newPosition);
		}

		/// <summary>
		/// Nothing is refreshed while the snapshot's position equals the current one, validity
		/// included. A position counts as valid when the evaluation's CurrentPositionIndex is 0 or
		/// more, and the first refresh enables the ghost component so the ghost is shown.
		/// </summary>
		protected virtual void OnPresentationDataChanged()
		{
			ConstructiblePlacementCursorSnapshot<T>.Data presentationData = this.PlacementCursorSnapshot.PresentationData;
			if (this.currentPosition == presentationData.CurrentConstructiblePosition)
			{
				return;
			}
			this.isCurrentPositionValid = (presentationData.PlacementEvaluation.CurrentPositionIndex >= 0);
			this.currentPosition = presentationData.CurrentConstructiblePosition;
			this.mouseGhostLevelBuildComponent.WorldPosition = this.currentPosition;
			this.mouseGhostLevelBuildComponent.SetChannel(0, ref this.ghostRequest, this.isCurrentPositionValid ? HgFxAnchorComponent.RenderModeEnum.Enabled : HgFxAnchorComponent.RenderModeEnum.GhostBlocked, true);
			if (!this.mouseGhostLevelBuildComponent.enabled)
			{
				this.mouseGhostLevelBuildComponent.enabled = true;
			}
		}
	}
}
