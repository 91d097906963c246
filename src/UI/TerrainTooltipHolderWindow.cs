/*
 * Keeps a single terrain tooltip bound to the tile under the cursor, or to a lower-left corner,
 * depending on anchoringMode. Cursor, hovered-entity and camera-layer events only mark the window
 * dirty. Refresh then unbinds the tooltip and runs a chain of checks that can leave it unbound:
 * presentation not started, tooltips disabled by the camera layer, narrative or religion-creation
 * windows or intrusives displayed, unexplored tile, marker box visible, placement cursors, battle
 * previews, or a battle-report cursor away from its battle. When the cursor is on its reported
 * battle, a reusable target is filled from the hovered battle unit and the battle-terrain tooltip
 * class is used. Three banner popups on the left are watched so the lower-left anchor can shift
 * when any of them is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
	public class TerrainTooltipHolderWindow : GameWindow
	{
		/// <summary>
		/// Chosen in the inspector. HoveredTile follows the highlighted tile, LowerLeft uses a
		/// fixed anchor that shifts when a left popup is shown.
		/// </summary>
		public enum AnchoringMode
		{
			HoveredTile,
			LowerLeft
		}

		/// <summary>
		/// Reused for every battle tooltip. It is filled or cleared on each refresh instead of
		/// being recreated.
		/// </summary>
		private class BattleTerrainTooltipTarget : ITitleProvider, IImageProvider
		{
			public string Title { get; set; }

			public UITexture Image { get; set; }

			public void Clear()
			{
				Title = string.Empty;
				Image = UITexture.None;
			}
		}

		/// <summary>
		/// Width kept free to the right of a hovered tile before the tooltip flips to its left
		/// side. AnchorTooltipOnHoveredTile applies the same 360 as a literal.
		/// </summary>
		private const float TooltipBoxSafeSize = 360f;

		[UnityEngine.SerializeField]
		private UITooltip tooltip;

		[UnityEngine.SerializeField]
		private UITransform tileAnchor;

		[UnityEngine.SerializeField]
		private UITransform lowerLeftAnchor;

		[UnityEngine.SerializeField]
		private UITransform lowerLeftAnchorShifted;

		[UnityEngine.SerializeField]
		private AnchoringMode anchoringMode;

		/// <summary>
		/// Filled in PostLoad with the technology, society and religion banner popups. Their
		/// VisibilityChange events are unsubscribed in PreUnload before the list is cleared.
		/// </summary>
		private List<GameWindow> leftWindows = new List<GameWindow>();

		private MercuryTooltipWindow tooltipWindow;

		private MouseMarkersWindow mouseMarkersWindow;

		private CameraGraphicService cameraGraphicService;

		[System.NonSerialized]
		private BattleTerrainTooltipTarget battleTerrainTooltipTarget = new BattleTerrainTooltipTarget();

		/// <summary>
		/// The cursor and camera controllers exist only once presentation has started, so their
		/// events are hooked here and unhooked in OnPresentationShuttingDown.
		/// </summary>
		public override System.Collections.IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CursorChange += PresentationCursorController_CursorChange;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.PositionChanged += PresentationCursorController_PositionChanged;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.HoveredPresentationEntitiesChange += PresentationCursorController_HoveredPresentationEntitiesChange;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CameraLayerChanged += PresentationCameraController_CameraLayerChanged;
			tooltipWindow = WindowsUtils.GetWindow<MercuryTooltipWindow>();
			mouseMarkersWindow = WindowsUtils.GetWindow<MouseMarkersWindow>();
			cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>();
		}

		public override void OnPresentationShuttingDown()
		{
			tooltipWindow = null;
			cameraGraphicService = null;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CursorChange -= PresentationCursorController_CursorChange;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.PositionChanged -= PresentationCursorController_PositionChanged;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.HoveredPresentationEntitiesChange -= PresentationCursorController_HoveredPresentationEntitiesChange;
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CameraLayerChanged -= PresentationCameraController_CameraLayerChanged;
			base.OnPresentationShuttingDown();
		}

		public void ForceTooltipUnbind()
		{
			if (tooltip.IsBound)
			{
				tooltip.Unbind(true);
			}
		}

		protected override System.Collections.IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			leftWindows.Add(WindowsUtils.GetWindow<ControlBannerTechnologyPopup>());
			leftWindows.Add(WindowsUtils.GetWindow<ControlBannerSocietyPopup>());
			leftWindows.Add(WindowsUtils.GetWindow<ControlBannerReligionPopup>());
			int count = leftWindows.Count;
			for (int i = 0; i < count; i++)
			{
				leftWindows[i].VisibilityChange += LeftWindows_VisibilityChange;
			}
		}

		protected override void PreUnload()
		{
			int count = leftWindows.Count;
			for (int i = 0; i < count; i++)
			{
				leftWindows[i].VisibilityChange -= LeftWindows_VisibilityChange;
			}
			leftWindows.Clear();
			base.PreUnload();
		}

		protected override void Refresh()
		{
			base.Refresh();
			UpdateTerrainTooltip();
		}

		private void UpdateTerrainTooltip()
		{
			if (!Cyrotor.Mercury.Presentation.Presentation.HasBeenStarted)
			{
				return;
			}
			// Unbinding comes before every check, so each early return below leaves no stale
			// tooltip.
			if (tooltip.IsBound)
			{
				tooltip.Unbind(true);
			}
			if ((Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CameraLayerModifier.Flags & PresentationCameraController.CameraModifierFlags.DisableTooltips) == PresentationCameraController.CameraModifierFlags.DisableTooltips)
			{
				return;
			}
			if (WindowsUtils.GetWindow<NarrativeWindow>().Shown || WindowsUtils.GetWindow<CreateReligionWindow>().Shown || WindowsUtils.IntrusivesController.AnyIntrusiveDisplayed)
			{
				return;
			}
			WorldPosition currentHighlightedPosition = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
			if (!Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileExplored(currentHighlightedPosition))
			{
				return;
			}
			if (mouseMarkersWindow.IsBoxVisible)
			{
				return;
			}
			Cyrotor.Mercury.Presentation.Cursor currentCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor;
			if (currentCursor is SettlementPlacementCursor || currentCursor is DistrictPlacementCursor || currentCursor is EmpireWideConstructionPlacementCursor)
			{
				return;
			}
			if (currentCursor is BaseArmyCursor baseArmyCursor && baseArmyCursor.HasAnyBattlePreview)
			{
				return;
			}
			// With a battle-report cursor, the tooltip shows only on a tile whose battle has the
			// cursor's BattleGuid. Any other tile returns without a tooltip.
			BattleReportCursor battleReportCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
			PresentationBattle battleAt = Cyrotor.Mercury.Presentation.Presentation.PresentationBattleReportController.GetBattleAt(currentHighlightedPosition);
			if (battleReportCursor != null)
			{
				if (battleAt == null)
				{
					return;
				}
				if (battleAt.BattleGuid != battleReportCursor.BattleGuid)
				{
					return;
				}
			}
			// After the checks above, battleAt is non-null whenever battleReportCursor is set, so
			// this is true exactly when the cursor is a battle-report cursor.
			bool isReportedBattle = battleReportCursor != null && battleAt.BattleGuid == battleReportCursor.BattleGuid;
			if (isReportedBattle)
			{
				FillBattleTerrainTooltipTargetIFN(battleAt);
			}
			else
			{
				battleTerrainTooltipTarget.Clear();
			}
			BindTerrainTooltip(isReportedBattle);
		}

		/// <summary>
		/// Anchoring must happen before Bind so the tooltip opens at the new position. Terrain
		/// tooltips carry no target, while battle ones point at the shared
		/// battleTerrainTooltipTarget.
		/// </summary>
		private void BindTerrainTooltip(bool isBattle)
		{
			if (anchoringMode == AnchoringMode.HoveredTile)
			{
				AnchorTooltipOnHoveredTile();
			}
			else
			{
				AnchorTooltipOnBottomLeft();
			}
			tooltip.Bind(new UITooltipData
			{
				Message = string.Empty,
				Target = (isBattle ? battleTerrainTooltipTarget : null),
				Context = null,
				Class = (isBattle ? TooltipUtils.BattleTerrain : TooltipUtils.Terrain)
			});
		}

		private void AnchorTooltipOnHoveredTile()
		{
			tooltip.Anchor = tileAnchor;
			Rect tileRect = tileAnchor.Rect = PositioningUtils.Get2DBoundingBoxFromWorldPosition(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition, cameraGraphicService.Camera);
			// Puts the tooltip right of the tile only if the tile ends at least 360 units before
			// the tooltip window's right edge. With a width of 1920, an xMax of 1500 (< 1560) goes
			// right, and 1600 goes left.
			if (tileRect.xMax < tooltipWindow.UITransform.Width - 360f)
			{
				tooltip.AnchorMode = UITooltipAnchorMode.RightOutsideVertical;
			}
			else
			{
				tooltip.AnchorMode = UITooltipAnchorMode.LeftOutsideVertical;
			}
		}

		private void AnchorTooltipOnBottomLeft()
		{
			if (IsAnyLeftWindowVisible())
			{
				tooltip.Anchor = lowerLeftAnchorShifted;
			}
			else
			{
				tooltip.Anchor = lowerLeftAnchor;
			}
			tooltip.AnchorMode = UITooltipAnchorMode.RightOutsideHorizontal;
		}

		private bool IsAnyLeftWindowVisible()
		{
			int count = leftWindows.Count;
			for (int i = 0; i < count; i++)
			{
				if (leftWindows[i].Shown)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fills the target only when a battle unit stands on the highlighted tile and is among the
		/// hovered entities. Otherwise the target is cleared, so the tooltip shows the battle
		/// terrain alone. A missing UIMapper falls back to error text and a white image.
		/// </summary>
		private void FillBattleTerrainTooltipTargetIFN(PresentationBattle presentationBattle)
		{
			WorldPosition currentHighlightedPosition = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
			Cyrotor.Mercury.Presentation.PresentationBattleUnit unit = null;
			if (presentationBattle.Arena.TryGetUnitAt(currentHighlightedPosition, out unit) && Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.HoveredPresentationEntites.Contains(unit))
			{
				Cyrotor.UI.UIMapper uIMapper = Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper(((OdinDatatableElement)unit.Definition).Name);
				battleTerrainTooltipTarget.Title = uIMapper?.Title ?? Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText("Missing UIMapper");
				battleTerrainTooltipTarget.Image = uIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Tooltip) ?? UITexture.White;
			}
			else
			{
				battleTerrainTooltipTarget.Clear();
			}
		}

		private void PresentationCursorController_CursorChange(Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			Dirtyfy();
		}

		private void PresentationCursorController_PositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			Dirtyfy();
		}

		/// <summary>
		/// Only the battle tooltip depends on hovered entities, so other cursors ignore this event.
		/// </summary>
		private void PresentationCursorController_HoveredPresentationEntitiesChange(List<Cyrotor.Mercury.Presentation.PresentationEntity> presentationEntities)
		{
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor)
			{
				Dirtyfy();
			}
		}

		private void PresentationCameraController_CameraLayerChanged()
		{
			Dirtyfy();
		}

		/// <summary>
		/// Re-anchors without rebinding, so a bound lower-left tooltip moves as soon as a left
		/// popup opens or closes.
		/// </summary>
		private void LeftWindows_VisibilityChange(UIAbstractShowable leftWindow, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			if (anchoringMode == AnchoringMode.LowerLeft)
			{
				AnchorTooltipOnBottomLeft();
			}
		}
	}
}
