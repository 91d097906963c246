/*
 * Draws pins for battle previews from the battle preview controller. A pin appears only for
 * attacks launched by the local empire whose preview is in the Delay, Loading or Preview status.
 * Visibility changes reported by the controller go through Dirtyfy, while cursor and local empire
 * changes reload the preview list at once through SetPresentationInfo, the same call Refresh
 * makes. Placement follows the battle pins: screen position and camera distance come from the
 * attacker and defender tiles, and the line height and vertical offset shrink with distance.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class BattlePreviewPinsSubset : PinsSubset_Old<PresentationBattlePreview>
	{
		[SerializeField]
		private float pinLineHeightFactor = 4500;

		[SerializeField]
		private float yOffsetFactor = 1500;

		public override IEnumerator OnPresentationStarted ()
		{
			yield return base.OnPresentationStarted ();

			Presentation.Presentation.PresentationBattlePreviewController.OnBattlePreviewVisibilityChanged += PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged;
		}

		public override void OnPresentationShuttingDown ()
		{
			Presentation.Presentation.PresentationBattlePreviewController.OnBattlePreviewVisibilityChanged -= PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged;

			SetPresentationInfo(null, int.MaxValue);
			base.OnPresentationShuttingDown ();
		}

		public override void OnLocalEmpireChange (int localEmpireIndex)
		{
			base.OnLocalEmpireChange (localEmpireIndex);

			// The attacker filter in PinMustBeShown depends on the local empire, so the preview
			// list goes back through the base class right away.
			SetPresentationInfo(Presentation.Presentation.PresentationBattlePreviewController.BattlePreviews, int.MaxValue);
		}

		public override void OnCursorChange (Presentation.Cursor cursor)
		{
			base.OnCursorChange (cursor);

			SetPresentationInfo (Presentation.Presentation.PresentationBattlePreviewController.BattlePreviews, int.MaxValue);
		}

		public override bool IsReadyForActivation ()
		{
			return true;
		}

		#region Overriding PinsSubset_Old
		protected override bool PinMustBeShown (PresentationBattlePreview presentationBattlePreview, int index)
		{
			// A preview needs valid attacker and defender GUIDs before its position can be
			// computed.
			if (presentationBattlePreview == null || !presentationBattlePreview.AttackerGUID.IsValid || !presentationBattlePreview.DefenderGUID.IsValid)
			{
				return false;
			}

			// Hide battles preview
			if (presentationBattlePreview.CurrentStatus != PresentationBattlePreview.Status.Delay &&
			    presentationBattlePreview.CurrentStatus != PresentationBattlePreview.Status.Loading &&
			    presentationBattlePreview.CurrentStatus != PresentationBattlePreview.Status.Preview)
			{
				return false;
			}

			// Hide Prewiew if the attack is from another enemy
			if (presentationBattlePreview.AttackerEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				return false;
			}

			Vector2 normalizedPosition = Vector2.zero;
			var distanceToCamera = 0f;
			PositioningUtils.ComputeBattlePinPositionData(presentationBattlePreview.AttackerPosition.ToTileIndex(), presentationBattlePreview.DefenderPosition.ToTileIndex(), CameraGraphicService.Camera, ref normalizedPosition, ref distanceToCamera);

			Vector2 pinSize = defaultPinWidthAndHeightWithoutLine;
			// Adds the scaled line height, so the screen test covers the whole pin as
			// RefreshPinPosition will draw it.
			pinSize.y += pinLineHeightFactor / distanceToCamera;

			return PositioningUtils.IsPinInsideScreen (normalizedPosition, pinSize);
		}

		protected override void RefreshPinPosition (Pin<PresentationBattlePreview> pin, int index)
		{	
			// Hard cast: a pin that is not a BattlePreviewPin would throw InvalidCastException
			// here.
			BattlePreviewPin battlePreviewPin = (BattlePreviewPin) pin;
			PresentationBattlePreview presentationBattlePreview = battlePreviewPin.PresentationInfo;

			Vector2 normalizedPosition = Vector2.zero;
			var distanceToCamera = 0f;
			PositioningUtils.ComputeBattlePinPositionData(presentationBattlePreview.AttackerPosition.ToTileIndex(), presentationBattlePreview.DefenderPosition.ToTileIndex(), CameraGraphicService.Camera, ref normalizedPosition, ref distanceToCamera);

			normalizedPosition.y -= yOffsetFactor / distanceToCamera;

			battlePreviewPin.PinLine.Height = pinLineHeightFactor / distanceToCamera;
			battlePreviewPin.UITransform.Position2D = normalizedPosition;
		}

		protected override int ComputeRowIndex (PresentationBattlePreview info, int index)
		{
			// Truncated integer average of the two rows; rows 4 and 7 give 11 / 2 = 5.
			return (info.AttackerPosition.Row + info.DefenderPosition.Row) / 2;
		}

		protected override void Refresh ()
		{
			SetPresentationInfo (Presentation.Presentation.PresentationBattlePreviewController.BattlePreviews, int.MaxValue);
		}
		#endregion

		private void PresentationBattlePreviewController_OnBattlePreviewVisibilityChanged(PresentationBattlePreview presentationBattlePreview, bool shown)
		{
			// Ignores both the preview and the shown flag, so any visibility change leads to a
			// full re-evaluation.
			Dirtyfy();
		}
	}
}
