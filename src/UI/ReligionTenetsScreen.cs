/*
 * Drives the religion tenets screen, which keeps five child groups in step over the religion
 * snapshots: current tenets, tier list, tier selector, tenet selection panel and a list of
 * religions grouped by tier. Showing starts the religion UI snapshot and waits for its first
 * refresh. Each later data change marks the window dirty, and Refresh then runs every group's
 * Refresh. Tier changes come from the selector, mouse scroll or a vertical axis and all go through
 * SelectTier. A picked tenet fills the selection panel, and confirming it posts an
 * OrderChooseNextTenet to the sandbox.
 */
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ReligionTenetsScreen : GameWindow, IUIInputDeviceDependent // SCREEN
	{
		[UnityEngine.SerializeField]
		private ReligionTenetsScreen_CurrentTenetsGroup currentTenetsGroup;

		[UnityEngine.SerializeField]
		private ReligionTenetsScreen_SelectionGroup selectionGroup;
		
		[UnityEngine.SerializeField]
		private ReligionTenetsScreen_TiersGroup tiersGroup;

		[UnityEngine.SerializeField]
		private ReligionTenetsScreen_TierSelector tierSelector;
		
		[UnityEngine.SerializeField]
		private ReligionTenetsScreen_ReligionsList religionsList;
		
		[UnityEngine.SerializeField]
		private UIControl backgroundControl;
		
		[UnityEngine.SerializeField]
		private UIButton closeButton;
		
		/// <summary>
		/// Used with lastScrollTime to throttle tier steps driven by the 2D axis; mouse scroll is
		/// not throttled.
		/// </summary>
		[UnityEngine.SerializeField]
		private float scrollsPerSecond = 1;
		/// <summary>
		/// Time of the last tier step applied from the axis; updated only when a step is actually
		/// taken.
		/// </summary>
		private DateTime lastScrollTime = DateTime.MinValue;


		/// <summary>
		/// Reservations run one after another, each finishing before the next begins.
		/// </summary>
		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();

			yield return currentTenetsGroup.DoReserveItems();

			yield return tiersGroup.DoReserveItems();
			yield return tierSelector.DoReserveItems();
			yield return religionsList.DoReserveItems();
		}

		public override void OnPresentationShuttingDown()
		{
			this.tierSelector.ReleaseItems();
			this.tiersGroup.ReleaseItems();
			this.currentTenetsGroup.ReleaseItems();
			
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);

			// Hide the window if A) there is no local religion or B) the local religion is being transformed
			if (Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex < 0 ||
			    Snapshots.ReligionSnapshot.PresentationData.Local.IsInReformation)
			{
				WindowsUtils.HideWindow(this, true);
			}
		}

		public void OnInputDeviceChanged()
		{
			UpdateTenetTierBlibsInteractionBasedOnInputDevice();
		}

		protected override void Load()
		{
			this.closeButton.LoadIfNecessary();
			this.selectionGroup.LoadIfNecessary();
			
			this.tiersGroup.LoadIfNecessary();
			this.tierSelector.LoadIfNecessary();
			
			this.backgroundControl.LoadIfNecessary();
			
			base.Load();

			// TierSelected is a single assigned callback rather than an event, so Unload clears it
			// by setting null; every handler attached here is detached there.
			this.tierSelector.TierSelected = TierSelector_TierSelected;
			this.selectionGroup.ConfirmButton.LeftClick += SelectionGroup_ConfirmButton_LeftClick;
			this.selectionGroup.CancelButton.LeftClick += SelectionGroup_CancelButton_LeftClick;

			this.backgroundControl.MouseScroll += BackgroundControl_MouseScroll;
			this.backgroundControl.AxisUpdate2D += BackgroundControl_AxisUpdate2D;

			this.closeButton.LeftClick += CloseButton_LeftClick;
		}

		protected override void Unload()
		{
			this.tierSelector.TierSelected = null;
			
			this.closeButton.LeftClick -= CloseButton_LeftClick;
			this.backgroundControl.MouseScroll -= BackgroundControl_MouseScroll;
			this.backgroundControl.AxisUpdate2D -= BackgroundControl_AxisUpdate2D;

			this.selectionGroup.ConfirmButton.LeftClick -= SelectionGroup_ConfirmButton_LeftClick;
			this.selectionGroup.CancelButton.LeftClick -= SelectionGroup_CancelButton_LeftClick;
			
			base.Unload();
		}

		protected override void OnPreShow()
		{
			base.OnPreShow();
			
			// IsReadyForShowing holds the window back until this snapshot has refreshed once; each
			// later PresentationDataChanged calls Dirtyfy so Refresh runs again.
			Snapshots.ReligionUISnapshot.Start(ReligionUISnapshot.ActivationFlags.Data);
			Snapshots.ReligionUISnapshot.PresentationDataChanged += this.Dirtyfy;
		}

		protected override bool IsReadyForShowing()
		{
			return Snapshots.ReligionUISnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			this.selectionGroup.SelectTenet(-1, true);
			
			if (Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex >= 0)
			{
				ref ReligionInfo localReligionInfo = ref Snapshots.ReligionSnapshot.PresentationData.GetLocalReligionInfo();
				// Opens on the local religion's current tier but never below tier 1:
				// CurrentTierIndex 0 opens tier 1, and 3 opens tier 3.
				SelectTier(Mathf.Max(1, localReligionInfo.CurrentTierIndex), true);
			}
			else
			{
				SelectTier(1, true);
			}
			
			AdjustPositions();
			
			Presentation.Presentation.PresentationTutorialController.SetScreenDomain(TutorialDomain.SCREEN_TENET);

			UpdateTenetTierBlibsInteractionBasedOnInputDevice();
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			
			// Added only once fully shown and removed first thing when hiding begins.
			UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
		}
		
		protected override void OnBeginHide(bool instant)
		{
			UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);

			base.OnBeginHide(instant);

			this.selectionGroup.Clear();
			
			Presentation.Presentation.PresentationTutorialController.UnsetScreenDomain(TutorialDomain.SCREEN_TENET);
		}
		
		protected override void Refresh()
		{
			base.Refresh();

			this.selectionGroup.Refresh();
			this.tiersGroup.Refresh();
			this.currentTenetsGroup.Refresh();
			this.religionsList.Refresh();
		}
		
		[PresentationShortcut(PresentationGameShortcut.ShortcutTenetPanel, "Presentation.Game.{0}")]
		private static void ShortcutTenetPanel()
		{
			ReligionTenetsScreen reign = WindowsUtils.GetWindow<ReligionTenetsScreen>();
			bool show = !reign.Shown;
			if (show)
			{
				// Hiding through the shortcut always goes ahead; showing also needs both the
				// banner's religion button and its tenet group to be allowed.
				show &= ControlBanner.CanShowReligionButton() && ControlBannerReligionPopup_TenetsGroup.CanShowTenetGroup();
			}
			WindowsUtils.UpdateWindowVisibility(reign, show, false);
		}
		
		private void AdjustPositions()
		{
			this.tierSelector.UITransform.Height = this.tiersGroup.UITransform.Height;
			this.tierSelector.UITransform.Y = this.tiersGroup.UITransform.Y;
			this.religionsList.UITransform.Height = this.selectionGroup.UITransform.Height;
			this.religionsList.UITransform.Y = this.selectionGroup.UITransform.Y;
		}

		private void SelectTier(int tierIndex, bool instant)
		{
			this.tierSelector.SelectTier(tierIndex);
			// The tier list gets TiersGroup_TenetSelected as its pick callback; both tenet
			// selections are then cleared so no choice carries over between tiers.
			this.tiersGroup.SelectTier(tierIndex, TiersGroup_TenetSelected, instant);
			this.tiersGroup.SelectTenet(-1);
			this.selectionGroup.SelectTenet(-1, instant);
		}

		private void TierSelector_TierSelected(int tierIndex)
		{
			SelectTier(tierIndex, false);
		}

		private void TiersGroup_TenetSelected(int tenetIndex)
		{
			this.selectionGroup.SelectTenet(tenetIndex, false);
			this.tiersGroup.SelectTenet(tenetIndex);
		}

		private void SelectionGroup_CancelButton_LeftClick(IUIButton source)
		{
			this.tiersGroup.SelectTenet(-1);
			// The tier list highlight is always cleared; the panel is reset only when it holds a
			// tenet.
			if (this.selectionGroup.TenetIndex >= 0)
			{
				this.selectionGroup.SelectTenet(-1, false);
			}
		}

		private void SelectionGroup_ConfirmButton_LeftClick(IUIButton source)
		{
			// The tenet name is read from TenetInfo at the panel's TenetIndex, and the affinity
			// comes from the panel.
			SandboxManager.PostOrder(new OrderChooseNextTenet
			{
				TenetName = Snapshots.ReligionSnapshot.PresentationData.TenetInfo[this.selectionGroup.TenetIndex].TenetDefinitionName,
				ReligionAffinity = this.selectionGroup.AffinityName,
			});
			
			this.selectionGroup.SelectTenet(-1, false);
			this.tiersGroup.SelectTenet(-1);
		}

		private void BackgroundControl_MouseScroll(IUIControl source, float value)
		{
			// Each scroll event moves exactly one tier by the sign of value (Mathf.Sign maps 0 to
			// +1), clamped to 1..NumberOfTiers-1; with 5 tiers at tier 4, a positive value stays
			// at 4 and a negative one goes to 3.
			SelectTier(Mathf.Clamp(this.tierSelector.TierIndex + (int)Mathf.Sign(value), 1, this.tierSelector.NumberOfTiers - 1), false);
		}
		
		private void BackgroundControl_AxisUpdate2D(IUIControl source, Vector2 value)
		{
			int scrollStep = DiscreteScrollUtils.GetScrollVerticalStep(value);
			if (scrollStep == 0)
			{
				return;
			}

			// Zero steps return without touching lastScrollTime; other steps are dropped until
			// ShouldDiscreteScroll allows one, given lastScrollTime and scrollsPerSecond.
			if (!DiscreteScrollUtils.ShouldDiscreteScroll(this.lastScrollTime, this.scrollsPerSecond))
			{
				return;
			}

			this.lastScrollTime = DateTime.Now;
			SelectTier(Mathf.Clamp(this.tierSelector.TierIndex + scrollStep, 1, this.tierSelector.NumberOfTiers - 1), false);
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			WindowsUtils.HideWindow(this, false);
		}
		
		private void UpdateTenetTierBlibsInteractionBasedOnInputDevice()
		{
			var detectInputTypeService = Cyrotor.Framework.Services.GetService<IDetectInputTypeService>();
			// A gamepad as the last input makes the blibs table non-interactive; every other case,
			// including a missing detection service, leaves it interactive.
			if(detectInputTypeService != null && detectInputTypeService.GetLastInputType() == InputType.Gamepad)
			{
				tierSelector.SetBlibsTableInterative(false);
			}
			else
			{
				tierSelector.SetBlibsTableInterative(true);
			}
		}
	}
}
