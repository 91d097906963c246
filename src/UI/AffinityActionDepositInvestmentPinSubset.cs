/*
 * Shows a single pin over the highlighted resource deposit while a resource deposit investment
 * cursor is active. The pin appears only when the investment has no failure flags, yields a gain,
 * is available, and concerns a resource the current empire can see. Refresh hands the snapshot's
 * deposit infos to the base class. PinMustBeShown filters them and also rejects pins that would
 * fall off screen, line included. RefreshPinPosition places each surviving pin and stretches its
 * line by the same distance formula. Cursor changes and snapshot changes both mark the subset
 * dirty.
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
using Cursor = Cyrotor.Mercury.Presentation.Cursor;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	[Serializable]
	public class AffinityActionDepositInvestmentPinSubset : PinsSubset_Old<ResourceDepositInvestmentInfo>
	{
		[SerializeField]
		private float pinLineHeightFactor = 3500f;

		/// <summary>
		/// Visibility depends on the highlighted tile and cursor type, which can change while the
		/// camera stays still.
		/// </summary>
		protected override bool RefreshEvenIfCameraNotMoving => true;

		public override bool IsReadyForActivation()
		{
			return Snapshots.ResourceDepositInvestmentCursorSnapshot.HasBeenRefreshedSinceStarted;
		}

		public override void OnCursorChange(Cursor cursor)
		{
			base.OnCursorChange(cursor);
			// The first filter in PinMustBeShown is the cursor type, so any cursor swap must
			// re-run the filtering.
			Dirtyfy();
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// Subscribes after the base start completes and unsubscribes before the base shutdown,
			// mirroring the order.
			Snapshots.ResourceDepositInvestmentCursorSnapshot.PresentationDataChanged += Dirtyfy;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.ResourceDepositInvestmentCursorSnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		protected override int ComputeRowIndex(ResourceDepositInvestmentInfo info, int index)
		{
			return WorldPosition.RowFromTileIndex(info.TileIndex);
		}

		protected override bool PinMustBeShown(ResourceDepositInvestmentInfo info, int index)
		{
			int tileIndex = info.TileIndex;
			// Checks run cheapest first; each one rejects, and the screen projection runs only for
			// a tile that passed all of them.
			if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ResourceDepositeInvestmentCursor))
			{
				return false;
			}
			// A negative tile index short-circuits before IsTileExplored is called.
			if (tileIndex < 0 || !Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileExplored(tileIndex))
			{
				return false;
			}
			// Only the tile under the highlighted cursor position can pass, so at most the
			// deposits on that one tile show.
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex() != tileIndex)
			{
				return false;
			}
			// Any set bit in either failure mask hides the pin.
			if (info.FailureFlags != 0 || info.AffinityFailureFlags != 0)
			{
				return false;
			}
			if (info.InvestmentType == ResourceDepositInvestmentOutcomeType.NoGain || info.InvestmentType == ResourceDepositInvestmentOutcomeType.NotAvailableYet)
			{
				return false;
			}
			// Taken by ref from the current empire's table, indexed by the resource type's integer
			// value.
			ref ResourceInfo resourceInfo = ref GameUtils.GetCurrentEmpireInfo().ResourceInfo[(int)info.ResourceType];
			if (!GameUtils.Resources.IsResourceVisible(ref resourceInfo))
			{
				return false;
			}
			Vector2 position = Vector2.zero;
			Vector3 pivotPos = Vector3.zero;
			float pivotToCameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(tileIndex, CameraGraphicService.Camera, ref pivotPos, ref pivotToCameraDistance, ref position);
			Vector2 widthAndHeight = defaultPinWidthAndHeightWithoutLine;
			// The on-screen test uses the default pin size plus the line, e.g. height 60 at
			// distance 500 becomes 60 + 7 = 67.
			widthAndHeight.y += pinLineHeightFactor / pivotToCameraDistance;
			return PositioningUtils.IsPinInsideScreen(position, widthAndHeight);
		}

		protected override void Refresh()
		{
			SetPresentationInfo(Snapshots.ResourceDepositInvestmentCursorSnapshot.PresentationData.DepositsInfos, int.MaxValue);
		}

		protected override void RefreshPinPosition(Pin<ResourceDepositInvestmentInfo> pin, int index)
		{
			AffinityActionDepositInvestmentPin affinityActionDepositInvestmentPin = (AffinityActionDepositInvestmentPin)pin;
			Vector2 position = Vector2.zero;
			Vector3 pivotPos = Vector3.zero;
			float pivotToCameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(affinityActionDepositInvestmentPin.PresentationInfo.TileIndex, CameraGraphicService.Camera, ref pivotPos, ref pivotToCameraDistance, ref position);
			// Uses the same factor-over-distance formula as PinMustBeShown, so the drawn line
			// matches the size that passed the screen test.
			affinityActionDepositInvestmentPin.PinLine.Height = pinLineHeightFactor / pivotToCameraDistance;
			affinityActionDepositInvestmentPin.UITransform.Position2D = position;
		}
	}
}
