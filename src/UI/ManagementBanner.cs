/*
 * Runs a top banner window that holds the city cap, money, influence, strategic and luxury
 * resource panels, plus two toggles that open the all-settlements and all-military-forces windows.
 * When presentation starts, the resource panels are loaded, the city cap panel is bound, and the
 * local-empire path binds and places the other panels. It then subscribes to snapshot data changes
 * and god mode toggles, and both only mark the banner dirty. Refresh then checks each panel's
 * visibility and each toggle's usability again from the current empire info. The two windows are
 * fetched in PostLoad and watched so that showing one hides the other, and the toggle states
 * follow their visibility.
 */
#region Namespaces

using System;
using System.Collections;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.UI
{
	public class ManagementBanner : GameWindow
	{
		#region Fields

		[SerializeField]
		private UITransform bannerGroup = null;

		[SerializeField]
		private UITransform contentGroup = null;

		[SerializeField]
		private ManagementBanner_CityCap cityCapPanel = null;

		[SerializeField]
		private ManagementBanner_Money moneyPanel = null;

		[SerializeField]
		private ManagementBanner_Influence influencePanel = null;

		[SerializeField]
		private StrategicResourcesPanel strategicResourcesPanel = null;

		[SerializeField]
		private ManagementBanner_LuxuryResourcesPanel luxuryResourcesPanel = null;

		[SerializeField]
		[Header("Toggles")]
		private UIToggle allSettlementsToggle = null;

		[SerializeField]
		private UITooltip allSettlementsToggleTooltip = null;

		/// <summary>
		/// One target object is reused for the life of the load: PostLoad sets its title and
		/// description, each Refresh replaces its Failures text, and PreUnload clears it.
		/// </summary>
		[NonSerialized]
		private TitleAndDescription allSettlementsToggleTooltipTarget = new TitleAndDescription();

		[SerializeField]
		private UITransform allSettlementsToggleWonderPip = null;

		[SerializeField]
		private UIToggle allMilitaryForcesToggle = null;

		[SerializeField]
		private UITooltip allMilitaryForcesToggleTooltip = null;

		[NonSerialized]
		private TitleAndDescription allMilitaryForcesToggleTooltipTarget = new TitleAndDescription();

		/// <summary>
		/// Set in PostLoad and nulled in PreUnload; Refresh and UpdateTogglesState use this and the
		/// military window directly, so they expect PostLoad to have run.
		/// </summary>
		[NonSerialized]
		private AllSettlementsWindow allSettlementsWindow = null;

		[NonSerialized]
		private AllMilitaryForcesWindow allMilitaryForcesWindow = null;

		#endregion

		#region Methods

		/// <summary>
		/// Does nothing while the banner is hidden. Showing works only when the current empire has
		/// no all-settlements failure flags; the all-settlements window is opened first, then the
		/// wonders window. Hiding closes only the wonders window and leaves the all-settlements
		/// window as it is.
		/// </summary>
		public void UpdateArtificialWondersWindowVisibility(bool visibility, bool instant = false)
		{
			if (!Shown)
				return;

			if (visibility)
			{
				UIFailureFlags failureFlags = 0;

				// The fill call sets a bit for each failing condition on the zeroed flags, so any
				// set bit means the windows stay closed.
				Utils.GameUtils.FillAllSettlementsFailureFlags(ref Utils.GameUtils.GetCurrentEmpireInfo(), ref failureFlags);

				if (failureFlags != 0)
					return;

				AllSettlementsWindow.Show(instant);
				WindowsUtils.ShowWindow<ArtificialWondersWindow>(instant);
			}
			else
			{
				WindowsUtils.HideWindow<ArtificialWondersWindow>(instant);
			}
		}

		#endregion

		#region Game Callbacks

		/// <summary>
		/// Order matters: resource panels load before anything reads them, and the city cap is
		/// bound before the local-empire refresh lays out the content. Subscriptions come last,
		/// followed by a forced refresh.
		/// </summary>
		public override IEnumerator OnPresentationStarted()
		{
			// Wait for base.
			yield return base.OnPresentationStarted();

			// Setup the resources panel.
			yield return this.strategicResourcesPanel.DoLoadStrategicResources();
			yield return this.luxuryResourcesPanel.DoLoadLuxuryResources();

			// First bind these datas, as they will be required to position things correctly.
			cityCapPanel.Bind();

			// Then, refresh everything to update the positions.
			OnLocalEmpireChange(Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);

			// Register for data changes.
			Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged += Dirtyfy;
			// God mode toggles go through a handler because the event passes a bool; the handler
			// only marks the banner dirty.
			Presentation.GodMode.Toggled += GodMode_Toggled;

			// Force a state refresh.
			Dirtyfy();
		}

		/// <summary>
		/// Undoes OnPresentationStarted: it unsubscribes first so no refresh lands on half-unloaded
		/// panels, then hides and unloads.
		/// </summary>
		public override void OnPresentationShuttingDown()
		{
			// Unrgister for data changes.
			Mercury.Interop.Snapshots.GameSnapshot.PresentationDataChanged -= Dirtyfy;
			Presentation.GodMode.Toggled -= GodMode_Toggled;

			// Hide & unload everything.
			strategicResourcesPanel.Hide(true);
			this.luxuryResourcesPanel.Hide(true);
			strategicResourcesPanel.UnloadStrategicResources();
			this.luxuryResourcesPanel.UnloadLuxuryResources();

			// Toggles are reset to unchecked; UpdateTogglesState sets them again from window
			// visibility on the next refresh.
			this.allSettlementsToggle.State = false;
			this.allMilitaryForcesToggle.State = false;

			// The city cap and money panels are unbound even when hidden: each stays bound when
			// its CanBeShown check hides it, and the city cap panel (bound at every empire
			// change, shown or not) also through the banner's hide.
			if (cityCapPanel.Shown)
			{
				cityCapPanel.Hide(true);
			}
			cityCapPanel.Unbind();

			if (moneyPanel.Shown)
			{
				moneyPanel.Hide(true);
			}
			moneyPanel.Unbind();

			// Unlike the two panels above, influence is unbound here only while still shown. When
			// hidden, its unbind was done by OnEndHide at the end of the banner's hide.
			if (influencePanel.Shown)
			{
				influencePanel.Hide(true);
				influencePanel.Unbind();
			}
			// Continue.
			base.OnPresentationShuttingDown();
		}

		/// <summary>
		/// Rebinds the panels to the new local empire. The city cap panel is refreshed before
		/// binding when showable, so its content positions are valid, and its visibility changes
		/// instantly. Money is bound only when showable. Influence is always bound, refreshed and
		/// shown instantly. Dirtyfy then queues a full Refresh for the toggles and the other
		/// panels.
		/// </summary>
		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);

			// A ref local reads the empire info in place and does not copy the struct.
			ref Mercury.Interop.EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

			bool cityCapCanBeShown = cityCapPanel.CanBeShown(ref empireInfo);

			if (cityCapCanBeShown)
				cityCapPanel.RefreshNow(); // Ensure valid content positions.

			cityCapPanel.Bind();
			cityCapPanel.UpdateVisibility(cityCapCanBeShown, true);

			bool moneyPanelCanBeShown = moneyPanel.CanBeShown(ref empireInfo);

			if (moneyPanelCanBeShown)
			{
				moneyPanel.Bind(empireInfo.EmpireIndex);
				moneyPanel.RefreshNow();
			}

			moneyPanel.UpdateVisibility(moneyPanelCanBeShown, true);

			influencePanel.Bind(empireInfo.EmpireIndex);
			influencePanel.RefreshNow();
			influencePanel.Show(true);

			Dirtyfy();
		}

		#endregion

		#region Behaviour

		/// <summary>
		/// Child UI is loaded before base.Load, and events are hooked afterwards. The banner width
		/// is computed once here, because the size-change handler only fires on later changes.
		/// </summary>
		protected override void Load()
		{
			// Ensure UI initialization.
			contentGroup.LoadIfNecessary();
			bannerGroup.LoadIfNecessary();

			allSettlementsToggle.LoadIfNecessary();
			allMilitaryForcesToggle.LoadIfNecessary();

			strategicResourcesPanel.LoadIfNecessary();
			this.luxuryResourcesPanel.LoadIfNecessary();

			// Continue.
			base.Load();

			allSettlementsToggle.Switch += AllSettlementsToggle_Switch;
			allMilitaryForcesToggle.Switch += AllMilitaryForcesToggle_Switch;

			contentGroup.PositionOrSizeChange += ContentGroup_PositionOrSizeChange;

			RefreshBannerWidth();
		}

		/// <summary>
		/// Unhooks the events that Load hooked before base.Unload runs.
		/// </summary>
		protected override void Unload()
		{
			contentGroup.PositionOrSizeChange -= ContentGroup_PositionOrSizeChange;

			allSettlementsToggle.Switch -= AllSettlementsToggle_Switch;
			allMilitaryForcesToggle.Switch -= AllMilitaryForcesToggle_Switch;

			// Continue.
			base.Unload();
		}

		/// <summary>
		/// The windows are looked up only after the base PostLoad. The tooltips are bound once here
		/// to the reused targets, whose Failures Refresh keeps updating.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			allSettlementsWindow = WindowsUtils.GetWindow<AllSettlementsWindow>();
			allMilitaryForcesWindow = WindowsUtils.GetWindow<AllMilitaryForcesWindow>();

			allSettlementsWindow.VisibilityChange += AllSettlementsWindow_VisibilityChange;
			allMilitaryForcesWindow.VisibilityChange += AllMilitaryForcesWindow_VisibilityChange;

			allSettlementsToggleTooltipTarget.Title = "%ManagementBannerAllSettlementsToggleTitle";
			allSettlementsToggleTooltipTarget.Description = "%ManagementBannerAllSettlementsToggleDescription";
			allSettlementsToggleTooltip.Bind(TooltipUtils.TitleAndDescription, allSettlementsToggleTooltipTarget);

			allMilitaryForcesToggleTooltipTarget.Title = "%ManagementBannerAllMilitaryForcesToggleTitle";
			allMilitaryForcesToggleTooltipTarget.Description = "%ManagementBannerAllMilitaryForcesToggleDescription";
			allMilitaryForcesToggleTooltip.Bind(TooltipUtils.TitleAndDescription, allMilitaryForcesToggleTooltipTarget);

			this.luxuryResourcesPanel.PostLoad();
		}

		/// <summary>
		/// The null checks let this run even when PostLoad did not fetch the windows, and nulling
		/// them stops a second call from unhooking twice.
		/// </summary>
		protected override void PreUnload()
		{
			if (allSettlementsWindow != null)
			{
				allSettlementsWindow.VisibilityChange -= AllSettlementsWindow_VisibilityChange;
				allSettlementsWindow = null;
			}

			if (allMilitaryForcesWindow != null)
			{
				allMilitaryForcesWindow.VisibilityChange -= AllMilitaryForcesWindow_VisibilityChange;
				allMilitaryForcesWindow = null;
			}

			allSettlementsToggleTooltip.Unbind(true);
			allSettlementsToggleTooltipTarget.Clear();

			allMilitaryForcesToggleTooltip.Unbind(true);
			allMilitaryForcesToggleTooltipTarget.Clear();

			this.luxuryResourcesPanel.PreUnload();

			// Continue.
			base.PreUnload();
		}

		/// <summary>
		/// Uses the same CanBeShown checks as Refresh for city cap and money. Influence and both
		/// resource panels are always shown here; Refresh may later hide the luxury panel when no
		/// luxury resource is visible.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			// Continue
			base.OnBeginShow(instant);

			// Refresh the panels state.
			ref Mercury.Interop.EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

			if (cityCapPanel.CanBeShown(ref empireInfo))
			{
				cityCapPanel.RefreshNow();
				cityCapPanel.Show(instant);
			}

			if (moneyPanel.CanBeShown(ref empireInfo))
			{
				moneyPanel.Bind(empireInfo.EmpireIndex);
				moneyPanel.RefreshNow();
				moneyPanel.Show(instant);
			}

			influencePanel.Bind(empireInfo.EmpireIndex);
			influencePanel.RefreshNow();
			influencePanel.Show(instant);

			strategicResourcesPanel.RefreshNow();
			strategicResourcesPanel.Show(instant);

			this.luxuryResourcesPanel.RefreshNow();
			this.luxuryResourcesPanel.Show(instant);
		}

		protected override void OnBeginHide(bool instant)
		{
			// Continue
			base.OnBeginHide(instant);

			// Hide the panels.
			cityCapPanel.Hide(instant);
			moneyPanel.Hide(instant);
			influencePanel.Hide(instant);
			strategicResourcesPanel.Hide(instant);
			this.luxuryResourcesPanel.Hide(instant);
		}

		/// <summary>
		/// Money and influence are unbound once the hide finishes; the city cap panel stays bound
		/// across hides.
		/// </summary>
		protected override void OnEndHide(bool instant)
		{
			// Unbind the panels.
			moneyPanel.Unbind();
			influencePanel.Unbind();

			// Continue
			base.OnEndHide(instant);
		}

		protected override void Refresh()
		{
			// Continue
			base.Refresh();

			// Returns early until presentation has started, so empire info and the two windows are
			// not touched before OnPresentationStarted's setup.
			if (PresentationStarted == false)
				return;

			ref Mercury.Interop.EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

			RefreshAllSettlementsToggle(ref empireInfo);
			RefreshAllMilitaryForcesToggle(ref empireInfo);

			bool cityCapCanBeShown = cityCapPanel.CanBeShown(ref empireInfo);

			// Visibility changes here are animated (instant is false), unlike the instant changes
			// in OnLocalEmpireChange; a panel is dirtied only when it can be shown.
			cityCapPanel.UpdateVisibility(cityCapCanBeShown, false);
			if (cityCapCanBeShown)
				cityCapPanel.Dirtyfy();

			bool moneyPanelCanBeShown = moneyPanel.CanBeShown(ref empireInfo);

			moneyPanel.UpdateVisibility(moneyPanelCanBeShown, false);
			if (moneyPanelCanBeShown)
				moneyPanel.Dirtyfy();

			influencePanel.Dirtyfy();

			strategicResourcesPanel.Dirtyfy();

			// The luxury panel is visible only while at least one luxury resource in the empire's
			// resource info is visible.
			luxuryResourcesPanel.UpdateVisibility(luxuryResourcesPanel.IsAnyResourceVisible(ref empireInfo.ResourceInfo), false);
			luxuryResourcesPanel.Dirtyfy();

			RefreshMustClaimWonderPip(ref empireInfo);

			UpdateTogglesState();
		}

		/// <summary>
		/// Zero failure flags means usable. Otherwise an open all-settlements window is closed and
		/// the toggle becomes non-interactive. The translated failures text is stored on the
		/// tooltip target in both cases.
		/// </summary>
		private void RefreshAllSettlementsToggle(ref Mercury.Interop.EmpireInfo empireInfo)
		{
			UIFailureFlags failures = 0;

			Utils.GameUtils.FillAllSettlementsFailureFlags(ref empireInfo, ref failures);

			bool isUsable = failures == 0;

			if (!isUsable)
			{
				if (allSettlementsWindow.Shown)
					allSettlementsWindow.HideWindow();
			}

			this.allSettlementsToggle.UITransform.InteractiveSelf = isUsable;
			this.allSettlementsToggleTooltipTarget.Failures = ((IFailureWorker)FailureUtils.GenerateFailures(failures)).Translate(false);
		}

		/// <summary>
		/// Same pattern as the settlements toggle, driven by the military-forces failure flags and
		/// window.
		/// </summary>
		private void RefreshAllMilitaryForcesToggle(ref Mercury.Interop.EmpireInfo empireInfo)
		{
			UIFailureFlags failures = 0;

			Utils.GameUtils.FillAllMilitaryForcesFailureFlags(ref empireInfo, ref failures);

			bool isUsable = failures == 0;

			if (!isUsable)
			{
				if (allMilitaryForcesWindow.Shown)
					allMilitaryForcesWindow.HideWindow();
			}

			this.allMilitaryForcesToggle.UITransform.InteractiveSelf = isUsable;
			this.allMilitaryForcesToggleTooltipTarget.Failures = ((IFailureWorker)FailureUtils.GenerateFailures(failures)).Translate(false);
		}

		private void RefreshBannerWidth()
		{
			// Example: parent width 1920, content Right 1500 and content width 300 give a banner
			// width of 1920 - 1500 + 300 = 720.
			bannerGroup.Width = contentGroup.Parent.Width - contentGroup.Right + contentGroup.Width;
		}

		private void RefreshMustClaimWonderPip(ref Mercury.Interop.EmpireInfo empireInfo)
		{
			// The wonder pip is visible only while the empire's exotic ability flags include the
			// Conqueror bit.
			bool shouldConquerWonders = (empireInfo.ExoticAbilityFlags & Mercury.Simulation.SimulationEntityExoticAbilityFlag.Conqueror) != 0;

			allSettlementsToggleWonderPip.VisibleSelf = shouldConquerWonders;
		}

		private void UpdateTogglesState()
		{
			// The settlements toggle is checked only when its window is shown in Listing mode; in
			// any other mode it stays unchecked even though the window is open.
			allSettlementsToggle.State = allSettlementsWindow.Shown && (allSettlementsWindow.CurrentMode == AllSettlementsWindow.Mode.Listing);
			allMilitaryForcesToggle.State = allMilitaryForcesWindow.Shown;
		}

		#endregion

		#region Events

		/// <summary>
		/// Checking opens the window through AllSettlementsWindow.Show and unchecking hides it,
		/// then the toggle states are synced again with the real window state.
		/// </summary>
		private void AllSettlementsToggle_Switch(IUIToggle toggle, bool state)
		{
			if (state)
				AllSettlementsWindow.Show();
			else
				WindowsUtils.HideWindow<AllSettlementsWindow>();

			UpdateTogglesState();
		}

		private void AllMilitaryForcesToggle_Switch(IUIToggle toggle, bool state)
		{
			WindowsUtils.UpdateWindowVisibility<AllMilitaryForcesWindow>(state);

			UpdateTogglesState();
		}

		/// <summary>
		/// The two windows exclude each other: when this one becomes Shown, the military window is
		/// hidden instantly.
		/// </summary>
		private void AllSettlementsWindow_VisibilityChange(UIAbstractShowable source, VisibilityState oldVisibility, VisibilityState newVisibility)
		{
			if (newVisibility == VisibilityState.Shown)
			{
				if (this.allMilitaryForcesWindow.Shown)
					WindowsUtils.HideWindow<AllMilitaryForcesWindow>(true);
			}

			UpdateTogglesState();
		}

		/// <summary>
		/// Mirror of the settlements handler: showing the military window hides the settlements
		/// window instantly.
		/// </summary>
		private void AllMilitaryForcesWindow_VisibilityChange(UIAbstractShowable source, VisibilityState oldVisibility, VisibilityState newVisibility)
		{
			if (newVisibility == VisibilityState.Shown)
			{
				if (this.allSettlementsWindow.Shown)
					WindowsUtils.HideWindow<AllSettlementsWindow>(true);
			}

			UpdateTogglesState();
		}

		private void GodMode_Toggled(bool toggled)
		{
			Dirtyfy();
		}

		/// <summary>
		/// Only size changes affect the banner width; position-only changes are ignored.
		/// </summary>
		private void ContentGroup_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
				RefreshBannerWidth();
		}

		#endregion
	}
}
