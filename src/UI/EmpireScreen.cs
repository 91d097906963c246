/*
 * Shows the local empire's history era by era: a culture panel selector, an era selector and an
 * avatar panel form the main view, and two sub-panels (next faction choice and competitive deeds)
 * are built from prefabs and take its place when shown. NextOpenMethod, set before the window is
 * shown, decides in OnBeginShow which of these groups is visible and is then reset to
 * CurrentFaction. Load and PostLoad wire input, era and visibility events, while
 * OnPresentationStarted subscribes snapshot changes to Dirtyfy so that Refresh reaches every
 * panel. Wheel and axis input move the selected era within the range from the starting era to the
 * current era. The avatar panel and the competitive deeds section show the fame score and the won
 * deeds as they stood in the selected era.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class EmpireScreen : GameWindow
	{
		/// <summary>
		/// Picks which panel group OnBeginShow makes visible; Default has the same value (0) as
		/// CurrentFaction, so an unset NextOpenMethod opens the main view.
		/// </summary>
		public enum OpenMethod
		{
			CurrentFaction,
			NextFactionChoice,
			CompetitiveDeeds,
			Default = 0
		}

		/// <summary>
		/// One-shot choice that OnBeginShow reads and then resets, so it must be set before each
		/// ShowWindow call that should open somewhere other than the main view.
		/// </summary>
		[NonSerialized]
		public OpenMethod NextOpenMethod;

		[SerializeField]
		private EmpireScreen_AvatarPanel avatarPanel;

		[SerializeField]
		private EmpireScreen_CulturePanelsSelector culturePanelSelector;

		[SerializeField]
		private EmpireScreen_EraSelector eraSelector;

		[SerializeField]
		private PrefabReference nextFactionChoicePanelPrefab;

		[NonSerialized]
		private NextFactionChoicePanel nextFactionChoicePanel;

		[SerializeField]
		private PrefabReference competitiveDeedsPanelPrefab;

		[NonSerialized]
		private CompetitiveDeedsPanel competitiveDeedsPanel;

		[SerializeField]
		private UIControl scrollControl;

		[SerializeField]
		private UIButton closeButton;

		/// <summary>
		/// Rate passed to DiscreteScrollUtils.ShouldDiscreteScroll for stick or axis scrolling
		/// only; mouse wheel scrolling is not limited by it.
		/// </summary>
		[SerializeField]
		private float scrollsPerSecond = 1f;

		/// <summary>
		/// Updated only when an axis scroll actually changes the era, so pushing against the first
		/// or last era does not restart the rate limit.
		/// </summary>
		private DateTime lastScrollTime = DateTime.MinValue;

		/// <summary>
		/// Setter only: it also switches the next opening to the faction choice panel, and it needs
		/// nextFactionChoicePanel to exist, which PostLoad ensures.
		/// </summary>
		public StaticString NextFocusedFactionName
		{
			set
			{
				NextOpenMethod = OpenMethod.NextFactionChoice;
				nextFactionChoicePanel.NextFocusedFactionName = value;
			}
		}

		public CompetitiveDeedsPanel CompetitiveDeedsPanel => competitiveDeedsPanel;

		/// <summary>
		/// Exit input closes sub-panels before the window itself. The faction choice panel may
		/// consume the exit itself (OnExitInput returns true); otherwise it is hidden. Either way
		/// true is returned, so the screen stays open, and only when neither sub-panel is shown
		/// does the base class handle the exit.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (inputEvent.IsExitEvent())
			{
				if (nextFactionChoicePanel.Shown)
				{
					if (!nextFactionChoicePanel.OnExitInput())
					{
						nextFactionChoicePanel.Hide();
					}
					return true;
				}
				if (competitiveDeedsPanel.Shown)
				{
					competitiveDeedsPanel.Hide();
					return true;
				}
			}
			return base.CatchInputEvent(ref inputEvent);
		}

		/// <summary>
		/// Sub-panels start after the base class, and the snapshot subscriptions come last;
		/// OnPresentationShuttingDown removes them first, before the panels shut down.
		/// </summary>
		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			avatarPanel.OnPresentationStarted();
			yield return culturePanelSelector.OnPresentationStarted();
			competitiveDeedsPanel.OnPresentationStarted();
			yield return eraSelector.OnPresentationStarted();
			nextFactionChoicePanel.OnPresentationStarted();
			Snapshots.GameSnapshot.PresentationDataChanged += Dirtyfy;
			Snapshots.FameSnapshot.PresentationDataChanged += Dirtyfy;
			Snapshots.CivilizationSnapshot.PresentationDataChanged += Dirtyfy;
			Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationDataChanged += Dirtyfy;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= Dirtyfy;
			Snapshots.FameSnapshot.PresentationDataChanged -= Dirtyfy;
			Snapshots.CivilizationSnapshot.PresentationDataChanged -= Dirtyfy;
			Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationDataChanged -= Dirtyfy;
			nextFactionChoicePanel.OnPresentationShuttingDown();
			culturePanelSelector.OnPresentationShuttingDown();
			competitiveDeedsPanel.OnPresentationShuttingDown();
			eraSelector.OnPresentationShuttingDown();
			base.OnPresentationShuttingDown();
		}

		/// <summary>
		/// A visible screen is hidden instantly and shown again so that OnBeginShow rebinds
		/// everything to the new local empire; because NextOpenMethod was reset on the last show,
		/// the reopened screen lands on the main view.
		/// </summary>
		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			if (base.Shown)
			{
				WindowsUtils.HideWindow(this, true);
				WindowsUtils.ShowWindow(this, false);
			}
		}

		/// <summary>
		/// The era selector, scroll control and close button are loaded before their events are
		/// subscribed below; Unload removes the same handlers.
		/// </summary>
		protected override void Load()
		{
			eraSelector.LoadIfNecessary();
			scrollControl.LoadIfNecessary();
			closeButton.LoadIfNecessary();
			base.Load();
			eraSelector.EraSelected += new Action<int>(EraSelector_EraSelected);
			scrollControl.MouseScroll += new Action<IUIControl, float>(ScrollControl_MouseScroll);
			scrollControl.AxisUpdate2D += new Action<IUIControl, Vector2>(ScrollControl_AxisUpdate2D);
			closeButton.LeftClick += new Action<IUIButton>(CloseButton_LeftClick);
		}

		protected override void Unload()
		{
			closeButton.LeftClick -= new Action<IUIButton>(CloseButton_LeftClick);
			eraSelector.EraSelected -= new Action<int>(EraSelector_EraSelected);
			scrollControl.MouseScroll -= new Action<IUIControl, float>(ScrollControl_MouseScroll);
			scrollControl.AxisUpdate2D -= new Action<IUIControl, Vector2>(ScrollControl_AxisUpdate2D);
			base.Unload();
		}

		/// <summary>
		/// Each sub-panel is instantiated once as a child of this window's transform, and the null
		/// checks stop a reload from creating duplicates. Both panels report visibility changes to
		/// Panel_VisibilityChange, which swaps the main view in and out.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return culturePanelSelector.DoPostLoad();
			culturePanelSelector.NextFactionChoiceRequested += new Action(CulturePanelSelector_NextFactionChoiceRequested);
			culturePanelSelector.CompetitiveDeedsRequested += new Action(CulturePanelSelector_CompetitiveDeedsRequested);
			if (nextFactionChoicePanel == null)
			{
				nextFactionChoicePanel = UITransform.InstantiateChild(nextFactionChoicePanelPrefab.Transform, null).GetComponent<NextFactionChoicePanel>();
			}
			nextFactionChoicePanel.PostLoad();
			((UIAbstractShowable)nextFactionChoicePanel).VisibilityChange += new Action<UIAbstractShowable, VisibilityState, VisibilityState>(Panel_VisibilityChange);
			if (competitiveDeedsPanel == null)
			{
				competitiveDeedsPanel = UITransform.InstantiateChild(competitiveDeedsPanelPrefab.Transform, null).GetComponent<CompetitiveDeedsPanel>();
			}
			((UIAbstractShowable)competitiveDeedsPanel).VisibilityChange += new Action<UIAbstractShowable, VisibilityState, VisibilityState>(Panel_VisibilityChange);
		}

		/// <summary>
		/// The null checks cover the case where PostLoad never created the sub-panels.
		/// </summary>
		protected override void PreUnload()
		{
			if (nextFactionChoicePanel != null)
			{
				((UIAbstractShowable)nextFactionChoicePanel).VisibilityChange -= new Action<UIAbstractShowable, VisibilityState, VisibilityState>(Panel_VisibilityChange);
				nextFactionChoicePanel.PreUnload();
			}
			if (competitiveDeedsPanel != null)
			{
				((UIAbstractShowable)competitiveDeedsPanel).VisibilityChange -= new Action<UIAbstractShowable, VisibilityState, VisibilityState>(Panel_VisibilityChange);
			}
			culturePanelSelector.NextFactionChoiceRequested -= new Action(CulturePanelSelector_NextFactionChoiceRequested);
			culturePanelSelector.CompetitiveDeedsRequested -= new Action(CulturePanelSelector_CompetitiveDeedsRequested);
			culturePanelSelector.PreUnload();
			base.PreUnload();
		}

		/// <summary>
		/// The evolutions snapshot is started with the EmpireScreen flag here, IsReadyForShowing
		/// waits for its first refresh, and OnBeginHide stops it with the same flag.
		/// </summary>
		protected override void OnPreShow()
		{
			base.OnPreShow();
			Snapshots.CivilizationEvolutionsScreenSnapshot.Start(CivilizationEvolutionsScreenSnapshot.ActivationFlags.EmpireScreen);
		}

		protected override bool IsReadyForShowing()
		{
			return base.IsReadyForShowing() && Snapshots.CivilizationEvolutionsScreenSnapshot.HasBeenRefreshedSinceStarted;
		}

		/// <summary>
		/// Selects the current era instantly and then shows exactly one group: for example, with
		/// NextOpenMethod set to CompetitiveDeeds, the culture selector, era selector and avatar
		/// panel are hidden and only the deeds panel is shown.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			SelectEra(Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex, true);
			culturePanelSelector.UpdateVisibility(NextOpenMethod == OpenMethod.CurrentFaction, true);
			eraSelector.UpdateVisibility(NextOpenMethod == OpenMethod.CurrentFaction, true);
			avatarPanel.UpdateVisibility(NextOpenMethod == OpenMethod.CurrentFaction, true);
			nextFactionChoicePanel.UpdateVisibility(NextOpenMethod == OpenMethod.NextFactionChoice, true);
			competitiveDeedsPanel.UpdateVisibility(NextOpenMethod == OpenMethod.CompetitiveDeeds, true);
			NextOpenMethod = OpenMethod.CurrentFaction;
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.SetScreenDomain(TutorialDomain.CultureScreen);
			Cyrotor.Mercury.Presentation.Presentation.PresentationNarratorController.StopAudio();
			// Forced refresh so the era selector reflects the snapshot that was just refreshed
			// before showing.
			eraSelector.Refresh(force: true);
		}

		/// <summary>
		/// The screen is registered as hiding the background only once it is fully shown, and it is
		/// removed at the very start of hiding.
		/// </summary>
		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
		}

		protected override void OnBeginHide(bool instant)
		{
			UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);
			base.OnBeginHide(instant);
			Snapshots.CivilizationEvolutionsScreenSnapshot.Stop(CivilizationEvolutionsScreenSnapshot.ActivationFlags.EmpireScreen);
			nextFactionChoicePanel.Hide(instant);
			competitiveDeedsPanel.Hide(instant);
			avatarPanel.Hide(instant);
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.NotifyNextFactionChoicePanelClosed();
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.UnsetScreenDomain(TutorialDomain.CultureScreen);
		}

		/// <summary>
		/// The culture panels release their era only after the hide has finished, so they stay
		/// populated while the hide transition runs.
		/// </summary>
		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			culturePanelSelector.UnselectEra();
		}

		protected override void Refresh()
		{
			base.Refresh();
			culturePanelSelector.Refresh();
			eraSelector.Refresh();
			avatarPanel.Refresh();
		}

		/// <summary>
		/// Toggle: if the screen is open on a sub-panel, it is reopened instantly on the main view;
		/// if the main view is showing, the screen closes; if the screen is closed, it opens on the
		/// main view.
		/// </summary>
		[PresentationShortcut(PresentationGameShortcut.ShortcutEmpireScreen)]
		private static void ShortcutEmpireScreen()
		{
			EmpireScreen window = WindowsUtils.GetWindow<EmpireScreen>();
			if (window.Shown)
			{
				if (!window.culturePanelSelector.Shown)
				{
					WindowsUtils.HideWindow(window, true);
					window.NextOpenMethod = OpenMethod.CurrentFaction;
					WindowsUtils.ShowWindow(window, false);
				}
				else
				{
					WindowsUtils.HideWindow(window, false);
				}
			}
			else
			{
				window.NextOpenMethod = OpenMethod.CurrentFaction;
				WindowsUtils.ShowWindow(window, false);
			}
		}

		/// <summary>
		/// Same toggle as the empire shortcut, but aimed at the next faction choice panel.
		/// </summary>
		[PresentationShortcut(PresentationGameShortcut.ShortcutCultureScreen)]
		private static void ShortcutCultureScreen()
		{
			EmpireScreen window = WindowsUtils.GetWindow<EmpireScreen>();
			if (window.Shown)
			{
				if (!window.nextFactionChoicePanel.Shown)
				{
					WindowsUtils.HideWindow(window, true);
					window.NextOpenMethod = OpenMethod.NextFactionChoice;
					WindowsUtils.ShowWindow(window, false);
				}
				else
				{
					WindowsUtils.HideWindow(window, false);
				}
			}
			else
			{
				window.NextOpenMethod = OpenMethod.NextFactionChoice;
				WindowsUtils.ShowWindow(window, false);
			}
		}

		/// <summary>
		/// Keeps the culture panels, the era selector and the avatar in step on one era index.
		/// </summary>
		private void SelectEra(int eraIndex, bool instant)
		{
			culturePanelSelector.SelectEra(eraIndex, instant);
			eraSelector.SelectEra(eraIndex);
			avatarPanel.SelectEra(eraIndex);
		}

		private void CulturePanelSelector_NextFactionChoiceRequested()
		{
			nextFactionChoicePanel.Show();
		}

		private void CulturePanelSelector_CompetitiveDeedsRequested()
		{
			competitiveDeedsPanel.Show();
		}

		/// <summary>
		/// Runs on any show or hide of either sub-panel while the screen is shown. The main view
		/// and the close button are visible only when both sub-panels are closed.
		/// </summary>
		private void Panel_VisibilityChange(UIAbstractShowable source, VisibilityState oldVisibility, VisibilityState newVisibility)
		{
			if (base.Shown)
			{
				bool areSubPanelsClosed = !competitiveDeedsPanel.Shown && !nextFactionChoicePanel.Shown;
				culturePanelSelector.UpdateVisibility(areSubPanelsClosed);
				eraSelector.UpdateVisibility(areSubPanelsClosed);
				avatarPanel.UpdateVisibility(areSubPanelsClosed);
				((UIComponent)closeButton).UITransform.VisibleSelf = areSubPanelsClosed;
				base.Dirtyfy();
			}
		}

		private void EraSelector_EraSelected(int eraIndex)
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow();
			SelectEra(eraIndex, instant: false);
		}

		/// <summary>
		/// The wheel value is truncated and subtracted, so a value of 1 moves from era 3 to era 2
		/// and a value of 0.5 changes nothing. The result is clamped to the range from
		/// StartingEraIndex to CurrentEraIndex.
		/// </summary>
		private void ScrollControl_MouseScroll(IUIControl source, float value)
		{
			int targetEraIndex = Mathf.Clamp(eraSelector.SelectedEraIndex - (int)value, Snapshots.CivilizationSnapshot.PresentationData.StartingEraIndex, Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex);
			if (targetEraIndex != eraSelector.SelectedEraIndex)
			{
				SelectEra(targetEraIndex, instant: false);
			}
		}

		/// <summary>
		/// The horizontal step is added, unlike the wheel, and an era change is taken only when
		/// ShouldDiscreteScroll allows it based on lastScrollTime and scrollsPerSecond.
		/// </summary>
		private void ScrollControl_AxisUpdate2D(IUIControl source, Vector2 value)
		{
			int scrollHorizontalStep = DiscreteScrollUtils.GetScrollHorizontalStep(value);
			if (scrollHorizontalStep != 0 && DiscreteScrollUtils.ShouldDiscreteScroll(lastScrollTime, scrollsPerSecond))
			{
				int targetEraIndex = Mathf.Clamp(eraSelector.SelectedEraIndex + scrollHorizontalStep, Snapshots.CivilizationSnapshot.PresentationData.StartingEraIndex, Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex);
				if (targetEraIndex != eraSelector.SelectedEraIndex)
				{
					lastScrollTime = DateTime.Now;
					SelectEra(targetEraIndex, instant: false);
				}
			}
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			WindowsUtils.HideWindow(this, false);
		}
	}
	/// <summary>
	/// Shows the avatar portrait and the fame score for the selected era, and dresses the avatar in
	/// that era's faction costume.
	/// </summary>
	public class EmpireScreen_AvatarPanel : UIShowable
	{
		[SerializeField]
		private AvatarPortraitPanel avatarPortraitPanel;

		[SerializeField]
		private UITransform fameGroup;

		[SerializeField]
		private UILabel instructionLabel;

		[SerializeField]
		private UITransform fameScoreLabelsGroup;

		/// <summary>
		/// Stays at -1 until SelectEra runs, and UpdateCostumeOverride does nothing while it is -1.
		/// </summary>
		private int lastEraIndex = -1;

		private UILabel[] allFameScoreLabels;

		public void OnPresentationStarted()
		{
			fameGroup.VisibleSelf = ScenarioUtils.IsFameEnabled;
		}

		public void SelectEra(int eraIndex)
		{
			lastEraIndex = eraIndex;
			Refresh();
		}

		/// <summary>
		/// For the current era it shows the live fame score; for a past era it shows the fame
		/// recorded at the beginning of that era. The same text goes to every cached label, and
		/// with no cache (unloaded) the count is 0.
		/// </summary>
		public void Refresh()
		{
			bool isCurrentEra = lastEraIndex == Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex;
			FixedPoint fameScore = (isCurrentEra ? Snapshots.CivilizationSnapshot.PresentationData.FameScore : Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex[lastEraIndex].FameScoreAtBeginning);
			string fameScoreText = Utils.FormatUtils.FormatAmount(fameScore);
			int labelCount = ((allFameScoreLabels != null) ? allFameScoreLabels.Length : 0);
			for (int i = 0; i < labelCount; i++)
			{
				allFameScoreLabels[i].Text = fameScoreText;
			}
			instructionLabel.Text = (isCurrentEra ? "%EmpireScreenAvatarPanelInstructionNow" : "%EmpireScreenAvatarPanelInstructionPast");
			UpdateCostumeOverride();
		}

		/// <summary>
		/// The portrait is rebound only when the current empire differs from the bound one, and it
		/// is unbound first only if something was bound (index 0 or above).
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			int empireIndex = Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;
			if (avatarPortraitPanel.EmpireIndex != empireIndex)
			{
				if (avatarPortraitPanel.EmpireIndex >= 0)
				{
					avatarPortraitPanel.Unbind();
				}
				avatarPortraitPanel.Bind(empireIndex);
				Cyrotor.Mercury.Presentation.Presentation.PresentationAvatarController.ForceDefaultAttitude(empireIndex);
			}
			UpdateCostumeOverride();
		}

		/// <summary>
		/// Unbinds the portrait and clears the costume override so that the era costume does not
		/// outlive the panel.
		/// </summary>
		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			avatarPortraitPanel.Unbind();
			Cyrotor.Mercury.Presentation.Presentation.PresentationAvatarController.SetLocalPlayerCostumeAffinityOverride(StaticString.Empty);
		}

		/// <summary>
		/// Caches every label under the group once per load; Unload drops the cache.
		/// </summary>
		protected override void Load()
		{
			allFameScoreLabels = fameScoreLabelsGroup.GetComponentsInChildren<UILabel>();
			base.Load();
		}

		protected override void Unload()
		{
			base.Unload();
			allFameScoreLabels = null;
		}

		/// <summary>
		/// Applies the costume of the faction that the empire had in the selected era, but only
		/// while the panel is shown. If the database has no matching faction definition, the
		/// previous override is left in place.
		/// </summary>
		protected void UpdateCostumeOverride()
		{
			if (base.Shown && lastEraIndex != -1)
			{
				Utils.GameUtils.GetCurrentEmpireInfo();
				StaticString factionDefinitionName = Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex[lastEraIndex].FactionDefinitionName;
				if (Databases.GetDatabase<FactionDefinition>(throwExceptionIfNotBounded: false).TryGetValue(factionDefinitionName, out var element))
				{
					Cyrotor.Mercury.Presentation.Presentation.PresentationAvatarController.SetLocalPlayerCostumeAffinityOverride(element.AvatarCostumeVisualAffinity.ElementName);
				}
			}
		}
	}
	/// <summary>
	/// Culture panel section that counts the competitive deeds the local empire had won by the end
	/// of its era, or by the current turn for the present era.
	/// </summary>
	public class EmpireScreen_CompetitiveDeeds : EmpireScreen_CulturePanelSection
	{
		[SerializeField]
		private UILabel numberOfDeedsLabel;

		[SerializeField]
		private UILabel numberOfDeedsDescriptionLabel;

		[SerializeField]
		private UITransform messageIfDisabled;

		/// <summary>
		/// The count label and the disabled message are mutually exclusive, based on whether the
		/// scenario enables competitive deeds.
		/// </summary>
		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			bool areCompetitiveDeedsEnabled = ScenarioUtils.AreCompetitiveDeedsEnabled;
			((UIComponent)numberOfDeedsLabel).UITransform.VisibleSelf = areCompetitiveDeedsEnabled;
			messageIfDisabled.VisibleSelf = !areCompetitiveDeedsEnabled;
		}

		/// <summary>
		/// Refreshes the section before marking it active, so it is active only for the present
		/// era.
		/// </summary>
		public override void Bind(int eraIndex)
		{
			base.Bind(eraIndex);
			Refresh();
			SetAsActive(IsPresentEra);
		}

		/// <summary>
		/// Does nothing when deeds are disabled, leaving the labels untouched.
		/// </summary>
		public override void Refresh()
		{
			if (ScenarioUtils.AreCompetitiveDeedsEnabled)
			{
				int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
				// For a past era, the cutoff is the starting turn of the next era; otherwise it is
				// the current turn. For example, if era 2 starts on turn 40, a deed won on turn 40
				// still counts for era 1, but one won on turn 41 does not.
				int cutOffTurn = ((EraIndex < Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex) ? Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex[EraIndex + 1].StartingTurn : Snapshots.GameSnapshot.PresentationData.CurrentTurn);
				int wonDeedCount = 0;
				int deedCount = Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Length;
				for (int i = 0; i < deedCount; i++)
				{
					int winningTurn = Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[i].FindWinningTurn(empireIndex);
					// A negative winning turn means the local empire has not won that deed.
					if (winningTurn >= 0 && winningTurn <= cutOffTurn)
					{
						wonDeedCount++;
					}
				}
				numberOfDeedsLabel.Text = wonDeedCount.ToString();
				// The one-element parameter array comes from a shared pool, so it is filled right
				// before Localize uses it.
				LocalizedStringParameter[] localizationParameters = Utils.TextUtils.LocalizationParametersByLength[1];
				localizationParameters[0] = new LocalizedStringParameter
				{
					FloatValue = wonDeedCount,
					StringValue = wonDeedCount.ToString()
				};
				numberOfDeedsDescriptionLabel.Text = Utils.TextUtils.Localize(IsPresentEra ? "%EmpireScreenCompetitiveDeedsCompletedNowTitle" : "%EmpireScreenCompetitiveDeedsCompletedPastTitle", localizationParameters);
			}
		}
	}
}
