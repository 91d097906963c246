/*
 * Shows a pin for every army steal-territory action in the expansionist snapshot, independent of
 * the current cursor. An entry is pinned when its army GUID is valid, its tile is explored, and
 * the pin with its distance-scaled line fits on screen. Both the game snapshot and the
 * expansionist snapshot mark the subset dirty, and activation waits until both have been
 * refreshed. RefreshPinPosition recomputes screen position and line height from each pin's tile.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Missions;
using Cyrotor.UI.Renderers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class AffinityStealTerritoryPinSubset : PinsSubset_Old<ArmyStealTerritoryActionInfo>
	{
		[SerializeField]
		private float pinLineHeightFactor = 3500f;

		public override bool IsReadyForActivation()
		{
			// Both snapshots must have been refreshed once, since the filter reads game visibility
			// and Refresh reads the expansionist data.
			return Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted && Snapshots.ExpansionistStealTerritorySnapshot.HasBeenRefreshedSinceStarted;
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Snapshots.ExpansionistStealTerritorySnapshot.PresentationDataChanged += Dirtyfy;
			// Handlers are removed in the reverse order they were added, after which the base
			// shutdown runs.
			Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged += Dirtyfy;
		}

		public override void OnPresentationShuttingDown()
		{
			Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged -= Dirtyfy;
			Snapshots.ExpansionistStealTerritorySnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		protected override int ComputeRowIndex(ArmyStealTerritoryActionInfo info, int index)
		{
			return WorldPosition.RowFromTileIndex(info.TileIndex);
		}

		protected override bool PinMustBeShown(ArmyStealTerritoryActionInfo info, int index)
		{
			int tileIndex = info.TileIndex;
			SimulationEntityGUID armyGuid = info.ArmyGuid;
			// Entries without a valid army are skipped before any tile or camera work.
			if (!armyGuid.IsValid)
			{
				return false;
			}
			// The negative index check short-circuits, so IsTileExplored only ever sees a
			// non-negative tile index.
			if (tileIndex < 0 || !Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileExplored(tileIndex))
			{
				return false;
			}
			Vector2 position = Vector2.zero;
			Vector3 pivotPos = Vector3.zero;
			float pivotToCameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(tileIndex, CameraGraphicService.Camera, ref pivotPos, ref pivotToCameraDistance, ref position);
			float lineHeight = pinLineHeightFactor / pivotToCameraDistance;
			Vector2 widthAndHeight = defaultPinWidthAndHeightWithoutLine;
			// Adds the line to the default pin height so a pin whose line would leave the screen
			// is rejected, e.g. 60 + 3500 / 500 = 67.
			widthAndHeight.y += lineHeight;
			return PositioningUtils.IsPinInsideScreen(position, widthAndHeight);
		}

		protected override void Refresh()
		{
			SetPresentationInfo(Snapshots.ExpansionistStealTerritorySnapshot.PresentationData.ArmyStealTerritoryActionsInfos, true);
		}

		protected override void RefreshPinPosition(Pin<ArmyStealTerritoryActionInfo> pin, int index)
		{
			AffinityStealTerritoryPin affinityStealTerritoryPin = (AffinityStealTerritoryPin)pin;
			Vector2 position = Vector2.zero;
			Vector3 pivotPos = Vector3.zero;
			float pivotToCameraDistance = 0f;
			// Reads the tile through PresentationInfoRef, and the line height uses the same
			// formula as the visibility check so both stay consistent.
			PositioningUtils.ComputePinPositionData(affinityStealTerritoryPin.PresentationInfoRef.TileIndex, CameraGraphicService.Camera, ref pivotPos, ref pivotToCameraDistance, ref position);
			affinityStealTerritoryPin.PinLine.Height = pinLineHeightFactor / pivotToCameraDistance;
			affinityStealTerritoryPin.UITransform.Position2D = position;
		}
	}
}
