/*
 * Pins every tile where the selected army can cut forest while an ArmyCutForestCursor is the
 * current cursor and the subset is activated. Data comes from the cut forest cursor snapshot,
 * whose changes mark the subset dirty. An entry shows when it has no failure flags and its tile
 * carries one of the current empire's exploration bits. Pins are placed at the tile's plain screen
 * position, with no line and no on-screen check.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Missions;
using Cyrotor.UI.Renderers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class AvailableCutForestPinsSubset : PinsSubset_Old<AvailableCutForestInfo>
	{
		public override bool AlwaysActivated => false;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Snapshots.ArmyCutForestCursorSnapshot.PresentationDataChanged += Dirtyfy;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.ArmyCutForestCursorSnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		public override bool IsReadyForActivation()
		{
			return Snapshots.ArmyCutForestCursorSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void RefreshPinPosition(Pin<AvailableCutForestInfo> pin, int index)
		{
			int tileIndex = pin.PresentationInfo.TileIndex;
			((AvailableCutForestPin)pin).UITransform.Position2D = Cyrotor.Mercury.UI.Helpers.PositioningUtils.ComputeScreenPosition(tileIndex, CameraGraphicService.Camera);
		}

		protected override bool PinMustBeShown(AvailableCutForestInfo info, int index)
		{
			// Any set failure bit hides the pin before the exploration map is read.
			if (info.FailureFlags != 0)
			{
				return false;
			}
			int exploredBits = Snapshots.GameSnapshot.PresentationData.VisibilityInfo.ExplorationMap[info.TileIndex];
			int explorationBits = Cyrotor.Mercury.UI.Utils.GameUtils.GetCurrentEmpireInfo().ExplorationBits;
			// The tile's exploration bits are masked with the empire's bits, e.g. tile 0b0101 with
			// empire 0b0100 gives 0b0100 and shows, while empire 0b0010 gives 0 and hides.
			if ((exploredBits & explorationBits) == 0)
			{
				return false;
			}
			return true;
		}

		protected override int ComputeRowIndex(AvailableCutForestInfo info, int index)
		{
			return WorldPosition.RowFromTileIndex(info.TileIndex);
		}

		protected override void Refresh()
		{
			// With no cut forest cursor, or while inactive, SetPresentationInfo is not called, so
			// the previously set infos stay in place.
			if (Activated && Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyCutForestCursor)
			{
				SetPresentationInfo(Snapshots.ArmyCutForestCursorSnapshot.PresentationData.AvailableCutForestInfo, true);
			}
		}
	}
}
