/*
 * Draws on-screen pins for the battles listed by the battle report controller, placing each pin
 * from its battle's attacker and defender tiles. Changes to the battle collection, executed battle
 * actions, cursor swaps, local empire changes and a bound cursor's BattleReferenceChanged all lead
 * to Dirtyfy. Refresh hands the controller's current Battles list to the base class, which then
 * calls PinMustBeShown and RefreshPinPosition for the entries. Cursor position changes skip that
 * path and re-highlight the existing pins directly. Handlers attached in OnPresentationStarted are
 * detached in OnPresentationShuttingDown before the pin data is cleared.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class BattlePinsSubset : PinsSubset_Old<PresentationBattle>
	{
		[SerializeField]
		private float pinLineHeightFactor = 4500;

		[SerializeField]
		private float offsetFactor = 1500;

		/// <summary>
		/// Keeps the instance whose BattleReferenceChanged event was subscribed, so UnbindCursor
		/// detaches from that same object later.
		/// </summary>
		private BattleReportCursor battleReportCursor;

		public override IEnumerator OnPresentationStarted ()
		{
			// Base startup finishes before the controller handlers below are attached.
			yield return base.OnPresentationStarted ();

			Presentation.Presentation.PresentationBattleReportController.BattlesCollectionChanged += PresentationBattleReportController_BattleReportsCollectionChanged;
			Presentation.Presentation.PresentationBattleReportController.BattleActionExecuted += PresentationBattleReportController_BattleReportActionExecuted;
			Presentation.Presentation.PresentationCursorController.PositionChanged += PresentationCursorController_PositionChanged;
		}

		public override void OnPresentationShuttingDown ()
		{
			Presentation.Presentation.PresentationBattleReportController.BattlesCollectionChanged -= PresentationBattleReportController_BattleReportsCollectionChanged;
			Presentation.Presentation.PresentationBattleReportController.BattleActionExecuted -= PresentationBattleReportController_BattleReportActionExecuted;
			Presentation.Presentation.PresentationCursorController.PositionChanged -= PresentationCursorController_PositionChanged;

			// Handlers are removed first, so no controller event can trigger another refresh while
			// the pin data is set to null and the base shuts down.
			SetPresentationInfo(null, int.MaxValue);
			base.OnPresentationShuttingDown ();
		}

		public override void OnLocalEmpireChange (int localEmpireIndex)
		{
			base.OnLocalEmpireChange (localEmpireIndex);

			Dirtyfy ();
		}

		public override void OnCursorChange (Presentation.Cursor cursor)
		{
			base.OnCursorChange (cursor);

			// BindCursor tracks the new cursor's BattleReferenceChanged. Dirtyfy follows because
			// PinMustBeShown hides whichever battle the new cursor points at.
			BindCursor ();

			Dirtyfy ();
		}

		public override bool IsReadyForActivation ()
		{
			return true;
		}

		#region Overriding PinsSubset_Old
		protected override void Refresh ()
		{
			SetPresentationInfo (Presentation.Presentation.PresentationBattleReportController.Battles, int.MaxValue);
		}

		protected override bool PinMustBeShown (PresentationBattle presentationBattle, int index)
		{
			// A zero BattleGuid is treated as an empty entry and never gets a pin.
			if (presentationBattle == null || presentationBattle.BattleGuid == 0ul)
			{
				return false;
			}

			// The battle already open in a BattleReportCursor gets no pin of its own.
			var cursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
			if (cursor != null && cursor.BattleGuid == presentationBattle.BattleGuid)
			{
				return false;
			}

			// Hide battles preview
			if (!presentationBattle.IsDisplayed && !presentationBattle.IsPreviewDisplayed)
			{
				return false;
			}

			// Hide battle depending on battle state
			if (!presentationBattle.IsBattleStateValidForSelection)
			{
				return false;
			}

			Vector2 normalizedPosition = Vector2.zero;
			var distanceToCamera = 0f;
			// Fills normalizedPosition and distanceToCamera from the two tiles. RefreshPinPosition
			// makes the same call, so the visibility test and the placement agree.
			PositioningUtils.ComputeBattlePinPositionData (presentationBattle.AttackerPosition.ToTileIndex(), presentationBattle.DefenderPosition.ToTileIndex(), CameraGraphicService.Camera, ref normalizedPosition, ref distanceToCamera);

			Vector2 pinSize = defaultPinWidthAndHeightWithoutLine;
			// Adds the distance-scaled line height to the pin height, so the on-screen test covers
			// the pin plus the line that RefreshPinPosition gives PinLine.
			pinSize.y += pinLineHeightFactor / distanceToCamera;

			return PositioningUtils.IsPinInsideScreen (normalizedPosition, pinSize);
		}

		protected override void RefreshPinPosition (Pin<PresentationBattle> pin, int index)
		{
			// Hard cast: a pin that is not a BattlePin would throw InvalidCastException here.
			BattlePin battlePin = (BattlePin) pin;
			PresentationBattle presentationBattle = battlePin.PresentationInfo;

			Vector2 normalizedPosition = Vector2.zero;
			var distanceToCamera = 0f;
			PositioningUtils.ComputeBattlePinPositionData (presentationBattle.AttackerPosition.ToTileIndex(), presentationBattle.DefenderPosition.ToTileIndex(), CameraGraphicService.Camera, ref normalizedPosition, ref distanceToCamera);

			battlePin.PinLine.Height = pinLineHeightFactor / distanceToCamera;

			// Adds the same amount to x and subtracts it from y, moving the pin diagonally off the
			// battle point; at distance 150 both axes change by 1500 / 150 = 10.
			var offset = offsetFactor / distanceToCamera;
			normalizedPosition.x += offset;
			normalizedPosition.y -= offset;

			battlePin.UITransform.Position2D = normalizedPosition;
		}

		protected override int ComputeRowIndex (PresentationBattle info, int index)
		{
			// Integer average of the two rows, truncated: rows 10 and 13 give 23 / 2 = 11.
			return (info.AttackerPosition.Row + info.DefenderPosition.Row) / 2;
		}
		#endregion

		private void BindCursor (bool forceUnbind = false)
		{
			BattleReportCursor battleReportCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;

			// Unbinds when a cursor was bound but the new one is not a battle report cursor, or
			// when unbinding is forced.
			if ((battleReportCursor == null && this.battleReportCursor != null) || forceUnbind)
			{
				UnbindCursor ();
			}

			if (battleReportCursor == null)
			{
				return;
			}

			this.battleReportCursor = battleReportCursor;
			this.battleReportCursor.BattleReferenceChanged += BattleReportCursor_BattleReferenceChanged;
		}

		private void UnbindCursor ()
		{
			if (battleReportCursor != null)
			{
				battleReportCursor.BattleReferenceChanged -= BattleReportCursor_BattleReferenceChanged;
				battleReportCursor = null;
			}
		}

		private void PresentationBattleReportController_BattleReportsCollectionChanged ()
		{
			Dirtyfy();
		}

		private void PresentationBattleReportController_BattleReportActionExecuted (PresentationBattle presentationBattle)
		{
			Dirtyfy();
		}

		private void BattleReportCursor_BattleReferenceChanged (PresentationBattle presentationBattle)
		{
			Dirtyfy ();
		}

		private void PresentationCursorController_PositionChanged (WorldPosition newPosition, WorldPosition previousPosition)
		{
			// Looks up the battle at the cursor's new world position; a pin is highlighted only if
			// it is bound to that battle, and every other pin is unhighlighted.
			PresentationBattle battle = Cyrotor.Mercury.Presentation.Presentation.PresentationBattleReportController.GetBattleAt(newPosition);

			// Walks only the first pins.Count entries of pins.Data and skips entries that are not
			// BattlePin.
			int c = this.pins.Count;
			for (int i = 0; i < c; i++)
			{
				BattlePin pinOfMine = this.pins.Data[i] as BattlePin;
				
				if (pinOfMine != null)
				{
					pinOfMine.HighlightPin (pinOfMine.IsBoundTo (battle), false);
				}
			}
		}
	}
}
