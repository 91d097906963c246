/*
 * Runs the end-of-game screen: after a logo animation it steps through a fixed sequence of panels
 * and shows buttons to move between them, replay, continue playing or quit. When the game is over
 * the sequence is podium, avatar presentation, then statistics; otherwise it is the statistics
 * panel alone. isGameFinished, set in OnPreShow, picks the sequence everywhere. SetPanel hides the
 * current panel, then ShowPanel shows the next one, updates currentPanel and calls UpdateButtons
 * to recompute every button's visibility and interactivity. Showing also activates the scoreboard
 * statistics flag, and hiding clears it and resets the panel to None.
 */
using System;
using System.Collections;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.Application;
	public class EndGameWindow : UIWindow
	{
		public const int PodiumSize = 3;

		/// <summary>
		/// Panel order when the game is over; the first entry is shown once the logo animation
		/// ends.
		/// </summary>
		private static readonly EndGameWindow.EndGamePanel[] NormalFlowPanels = new EndGameWindow.EndGamePanel[]
		{
			EndGameWindow.EndGamePanel.Podium,
			EndGameWindow.EndGamePanel.AvatarPresentation,
			EndGameWindow.EndGamePanel.Stats
		};

		/// <summary>
		/// Panel order otherwise: statistics alone, so first and last panel coincide and replay is
		/// never possible.
		/// </summary>
		private static readonly EndGameWindow.EndGamePanel[] OffsideGameFlowPanels = new EndGameWindow.EndGamePanel[]
		{
			EndGameWindow.EndGamePanel.Stats
		};

		/// <summary>
		/// Name of the logo animation event that opens the first panel.
		/// </summary>
		private static readonly StaticString AnimationEventEnd = new StaticString("End");

		[UnityEngine.SerializeField]
		[UnityEngine.Header("Panels")]
		private UITransform panelsContainer;

		[UnityEngine.SerializeField]
		private PrefabReference avatarPresentationPrefab;

		private EndGameAvatarPresentationPanel avatarPresentation;

		[UnityEngine.SerializeField]
		private PrefabReference podiumPrefab;

		private EndGamePodiumPanel podium;

		[UnityEngine.SerializeField]
		private PrefabReference statisticsPrefab;

		private EndGameStatisticsPanel statistics;

		[UnityEngine.SerializeField]
		[UnityEngine.Header("Animations")]
		private UIAnimatorComponent hideLogoAnimation;

		[UnityEngine.SerializeField]
		[UnityEngine.Header("Buttons")]
		private UITransform buttonsRightContainer;

		/// <summary>
		/// None before the logo animation has finished and after hiding; while None, the buttons
		/// treat the window as not loaded.
		/// </summary>
		private EndGameWindow.EndGamePanel currentPanel = EndGameWindow.EndGamePanel.None;

		[UnityEngine.SerializeField]
		private UILabel nextPanelButtonLabel;

		[UnityEngine.SerializeField]
		private UIButton nextPanelButton;

		[UnityEngine.SerializeField]
		private UIButton previousPanelButton;

		[UnityEngine.SerializeField]
		private UIButton continueGameButton;

		[UnityEngine.SerializeField]
		private UITooltip continueGameTooltip;

		[UnityEngine.SerializeField]
		private UIButton replayButton;

		[UnityEngine.SerializeField]
		private UIButton replayPanelButton;

		[UnityEngine.SerializeField]
		private UIButton quitButton;

		[UnityEngine.SerializeField]
		[UnityEngine.Header("OpenDev")]
		private UITransform openDevGroup;

		[UnityEngine.SerializeField]
		private UIButton openDevVideoAndSurveyButton;

		/// <summary>
		/// Pending continue-game order; nulled on hide so a later completion is ignored.
		/// </summary>
		private PostOrderTicket orderTicket;

		/// <summary>
		/// True when the end-game status is GameOver; selects the panel sequence.
		/// </summary>
		private bool isGameFinished;

		public enum EndGamePanel
		{
			None = 0,
			AvatarPresentation = 1,
			Podium = 2,
			Stats = 3,
		}

		private static EndGameWindow.EndGamePanel[] GetPanelsList(bool isGameFinished)
		{
			return isGameFinished ? NormalFlowPanels : OffsideGameFlowPanels;
		}

		private static EndGameWindow.EndGamePanel GetFirstPanel(bool isGameFinished)
		{
			return GetPanelsList(isGameFinished)[0];
		}

		private static EndGameWindow.EndGamePanel GetLastPanel(bool isGameFinished)
		{
			EndGameWindow.EndGamePanel[] panels = GetPanelsList(isGameFinished);
			return panels[panels.Length - 1];
		}

		/// <summary>
		/// Returns the panel after currentPanel in the active sequence. A panel absent from it,
		/// such as None, gives IndexOf -1 and so the first panel. The next button is interactive
		/// only when not on the last panel, and CatchInputEvent checks the same.
		/// </summary>
		private static EndGameWindow.EndGamePanel GetNextPanel(bool isGameFinished, EndGameWindow.EndGamePanel currentPanel)
		{
			EndGameWindow.EndGamePanel[] panels = GetPanelsList(isGameFinished);
			int index = Array.IndexOf(panels, currentPanel);
			return panels[index + 1];
		}

		/// <summary>
		/// Returns the panel before currentPanel; the previous button is interactive only when not
		/// on the first panel.
		/// </summary>
		private static EndGameWindow.EndGamePanel GetPreviousPanel(bool isGameFinished, EndGameWindow.EndGamePanel currentPanel)
		{
			EndGameWindow.EndGamePanel[] panels = GetPanelsList(isGameFinished);
			int index = Array.IndexOf(panels, currentPanel);
			return panels[index - 1];
		}

		/// <summary>
		/// Only the avatar presentation and podium can be replayed; statistics cannot.
		/// </summary>
		private static bool IsPanelReplayable(EndGameWindow.EndGamePanel panel)
		{
			return panel == EndGameWindow.EndGamePanel.AvatarPresentation || panel == EndGameWindow.EndGamePanel.Podium;
		}

		/// <summary>
		/// True if any panel of the active sequence is replayable: true for the finished-game
		/// sequence, false for the statistics-only one.
		/// </summary>
		private static bool IsReplayPossible(bool isGameFinished)
		{
			EndGameWindow.EndGamePanel[] panels = GetPanelsList(isGameFinished);
			for (int i = panels.Length; i-- > 0;)
			{
				if (EndGameWindow.IsPanelReplayable(panels[i]))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Exit events are always consumed. If the window is not fully visible it is shown. If a
		/// panel is up and is not the last, exit advances to the next panel. On the last panel, or
		/// before any panel, exit does nothing.
		/// </summary>
		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			if (inputEvent.IsExitEvent())
			{
				if (base.Visibility != VisibilityState.Visible)
				{
					WindowsUtils.ShowWindow(this, true);
				}
				else if (this.currentPanel != EndGameWindow.EndGamePanel.None && this.currentPanel != EndGameWindow.GetLastPanel(isGameFinished))
				{
					this.SetPanel(EndGameWindow.GetNextPanel(isGameFinished, this.currentPanel));
				}
				return true;
			}
			return base.CatchInputEvent(ref inputEvent);
		}

		/// <summary>
		/// Instantiates each panel prefab under panelsContainer once and keeps it across reloads.
		/// Avatar and podium start hidden, and the avatar panel's request to update buttons is
		/// routed to UpdateButtons. The statistics panel's own PostLoad runs on every call.
		/// </summary>
		protected override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			if (this.avatarPresentation == null)
			{
				this.avatarPresentation = this.panelsContainer.InstantiateChild(this.avatarPresentationPrefab.Transform).GetComponent<EndGameAvatarPresentationPanel>();
				this.avatarPresentation.UpdateGameWindowButtons += this.UpdateButtons;
				this.avatarPresentation.UITransform.VisibleSelf = false;
			}
			if (this.podium == null)
			{
				this.podium = this.panelsContainer.InstantiateChild(this.podiumPrefab.Transform).GetComponent<EndGamePodiumPanel>();
				this.podium.UITransform.VisibleSelf = false;
			}
			if (this.statistics == null)
			{
				this.statistics = this.panelsContainer.InstantiateChild(this.statisticsPrefab.Transform).GetComponent<EndGameStatisticsPanel>();
			}
			this.statistics.PostLoad();
		}

		/// <summary>
		/// Undoes the subscriptions made in PostLoad before the base unload.
		/// </summary>
		protected override void PreUnload()
		{
			if (this.avatarPresentation != null)
			{
				this.avatarPresentation.UpdateGameWindowButtons -= this.UpdateButtons;
			}
			this.statistics.PreUnload();
			base.PreUnload();
		}

		/// <summary>
		/// Forwards the per-frame update to the avatar presentation once it exists.
		/// </summary>
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			this.avatarPresentation?.SpecificUpdate();
		}

		/// <summary>
		/// Buttons are loaded before the base load, and their click handlers are attached after it;
		/// Unload detaches the same set.
		/// </summary>
		protected override void Load()
		{
			this.nextPanelButton.LoadIfNecessary();
			this.previousPanelButton.LoadIfNecessary();
			this.continueGameButton.LoadIfNecessary();
			this.replayButton.LoadIfNecessary();
			this.replayPanelButton.LoadIfNecessary();
			this.quitButton.LoadIfNecessary();
			base.Load();
			this.nextPanelButton.LeftClick += this.NextPanelButton_LeftClick;
			this.previousPanelButton.LeftClick += this.PreviousPanelButton_LeftClick;
			this.continueGameButton.LeftClick += this.ContinueGameButton_LeftClick;
			this.replayButton.LeftClick += this.ReplayButton_LeftClick;
			this.replayPanelButton.LeftClick += this.ReplayPanelButton_LeftClick;
			this.quitButton.LeftClick += this.QuitButton_LeftClick;
			this.openDevVideoAndSurveyButton.LeftClick += this.OpenDevVideoAndSurveyButton_LeftClick;
		}

		protected override void Unload()
		{
			this.nextPanelButton.LeftClick -= this.NextPanelButton_LeftClick;
			this.previousPanelButton.LeftClick -= this.PreviousPanelButton_LeftClick;
			this.continueGameButton.LeftClick -= this.ContinueGameButton_LeftClick;
			this.replayButton.LeftClick -= this.ReplayButton_LeftClick;
			this.replayPanelButton.LeftClick -= this.ReplayPanelButton_LeftClick;
			this.quitButton.LeftClick -= this.QuitButton_LeftClick;
			this.openDevVideoAndSurveyButton.LeftClick -= this.OpenDevVideoAndSurveyButton_LeftClick;
			base.Unload();
		}

		/// <summary>
		/// Requests scoreboard statistics for the whole showing (OnBeginHide clears the flag) and
		/// records whether the game is over, which IsReadyForShowing and all panel navigation rely
		/// on.
		/// </summary>
		protected override void OnPreShow()
		{
			base.OnPreShow();
			Snapshots.GameStatisticsSnapshot.SetActivationFlags(GameStatisticsSnapshot.ActivationFlags.Scoreboard);
			this.isGameFinished = (Snapshots.EndGameSnapshot.PresentationData.EndGameStatus == EndGameStatus.GameOver);
		}

		/// <summary>
		/// Waits until the statistics snapshot has refreshed, and, when the game is over, the
		/// end-game snapshot too.
		/// </summary>
		protected override bool IsReadyForShowing()
		{
			if (!base.IsReadyForShowing() || !Snapshots.GameStatisticsSnapshot.HasBeenRefreshedSinceStarted)
			{
				return false;
			}
			if (this.isGameFinished && !Snapshots.EndGameSnapshot.HasBeenRefreshedSinceStarted)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Buttons are refreshed with no panel yet, so navigation is hidden. The logo animation is
		/// reset and listened to; its End event, after OnEndShow plays it, opens the first panel.
		/// Podium and avatar are bound only when the game is over, matching OnEndHide.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.UpdateButtons();
			this.hideLogoAnimation.ResetToBeginning(true);
			this.hideLogoAnimation.EventTrigger += this.HideLogoAnimationEventTrigger;
			if (this.isGameFinished)
			{
				this.avatarPresentation.Bind(this.buttonsRightContainer);
				this.podium.Bind();
			}
			this.statistics.Bind();
			GodMode.Toggled += this.GodMode_Toggled;
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			this.hideLogoAnimation.Play();
		}

		/// <summary>
		/// Dropping orderTicket makes OnOrderCompletion ignore a completion that arrives after
		/// hiding.
		/// </summary>
		protected override void OnBeginHide(bool instant)
		{
			this.orderTicket = null;
			Snapshots.GameStatisticsSnapshot.UnsetActivationFlags(GameStatisticsSnapshot.ActivationFlags.Scoreboard);
			GodMode.Toggled -= this.GodMode_Toggled;
			this.hideLogoAnimation.EventTrigger -= this.HideLogoAnimationEventTrigger;
			base.OnBeginHide(instant);
		}

		/// <summary>
		/// Setting None hides whichever panel is up and turns off the buttons before the panels are
		/// unbound.
		/// </summary>
		protected override void OnEndHide(bool instant)
		{
			this.SetPanel(EndGameWindow.EndGamePanel.None);
			if (this.isGameFinished)
			{
				this.avatarPresentation.Unbind();
				this.podium.Unbind();
			}
			this.statistics.Unbind();
			base.OnEndHide(instant);
		}

		/// <summary>
		/// Called once the previous panel is hidden; None matches no case, so only currentPanel and
		/// the buttons change.
		/// </summary>
		private void ShowPanel(EndGameWindow.EndGamePanel panel)
		{
			Services.GetService<IAudioModulesService>().SendAudioEvent(AudioEvents.EndGamePanelShowed, new object[]
			{
				panel,
				this.isGameFinished
			});
			switch (panel)
			{
			case EndGameWindow.EndGamePanel.AvatarPresentation:
				this.avatarPresentation.Show();
				break;
			case EndGameWindow.EndGamePanel.Podium:
				this.podium.Show(false);
				break;
			case EndGameWindow.EndGamePanel.Stats:
				this.statistics.Show(false);
				break;
			}
			this.currentPanel = panel;
			this.UpdateButtons();
		}

		/// <summary>
		/// Hides the current panel, then shows the requested one. Avatar and podium hide
		/// asynchronously and call ShowPanel from their completion callback, so currentPanel keeps
		/// its old value until then; from statistics or None the switch is immediate. Requesting
		/// the current panel replays it.
		/// </summary>
		private void SetPanel(EndGameWindow.EndGamePanel panel)
		{
			Services.GetService<IAudioModulesService>().SendAudioEvent(AudioEvents.EndGamePanelHidden, new object[]
			{
				this.currentPanel,
				this.isGameFinished
			});
			switch (this.currentPanel)
			{
			case EndGameWindow.EndGamePanel.AvatarPresentation:
				this.avatarPresentation.Hide(delegate
				{
					this.ShowPanel(panel);
				});
				break;
			case EndGameWindow.EndGamePanel.Podium:
				this.podium.Hide(delegate
				{
					this.ShowPanel(panel);
				}, false);
				break;
			case EndGameWindow.EndGamePanel.Stats:
				this.statistics.Hide(false);
				this.ShowPanel(panel);
				break;
			default:
				this.ShowPanel(panel);
				break;
			}
		}

		/// <summary>
		/// Posts a tracked order to keep playing after the end of the game; OnOrderCompletion
		/// handles its result.
		/// </summary>
		private void ContinueGame()
		{
			OrderContinueGameAfterEndGame order = new OrderContinueGameAfterEndGame();
			this.orderTicket = SandboxManager.PostAndTrackOrder(order);
			this.orderTicket.UponCompletion(new Action(this.OnOrderCompletion));
		}

		/// <summary>
		/// Takes and clears the ticket first, so each result is handled at most once; a processed
		/// order marks the window dirty.
		/// </summary>
		private void OnOrderCompletion()
		{
			if (this.orderTicket == null)
			{
				return;
			}
			PostOrderTicket orderTicket = this.orderTicket;
			this.orderTicket = null;
			if (orderTicket.Result == PostOrderResponse.Processed)
			{
				base.Dirtyfy();
			}
		}

		/// <summary>
		/// Hides instantly, then asks the runtime state machine for the out-game state.
		/// </summary>
		private void QuitToMainMenu()
		{
			WindowsUtils.HideWindow(this, true);
			Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), null);
		}

		/// <summary>
		/// Recomputes all buttons from currentPanel. In god mode every navigation button is
		/// visible; otherwise next shows until the last panel, replay and quit show only on the
		/// last, and previous and replay-panel stay hidden. Interactivity ignores god mode, and
		/// with None all are off. On AvatarPresentation in a finished game, next is visible and
		/// interactive, while previous, replay and replay-panel are interactive but hidden.
		/// </summary>
		private void UpdateButtons()
		{
			bool isLoaded = this.currentPanel != EndGameWindow.EndGamePanel.None;
			bool isFirstPanel = isLoaded && this.currentPanel == EndGameWindow.GetFirstPanel(isGameFinished);
			bool isLastPanel = isLoaded && this.currentPanel == EndGameWindow.GetLastPanel(isGameFinished);
			Utils.GameUtils.GetCurrentEmpireInfo();

			if (GodMode.Enabled)
			{
				this.nextPanelButton.UITransform.VisibleSelf = true;
				this.previousPanelButton.UITransform.VisibleSelf = true;
				this.replayButton.UITransform.VisibleSelf = true;
				this.replayPanelButton.UITransform.VisibleSelf = true;
				this.quitButton.UITransform.VisibleSelf = true;
			}
			else
			{
				this.nextPanelButton.UITransform.VisibleSelf = (isLoaded && !isLastPanel);
				this.replayButton.UITransform.VisibleSelf = (isLastPanel && EndGameWindow.IsReplayPossible(isGameFinished));
				this.quitButton.UITransform.VisibleSelf = isLastPanel;
				this.previousPanelButton.UITransform.VisibleSelf = false;
				this.replayPanelButton.UITransform.VisibleSelf = false;
			}

			this.nextPanelButton.UITransform.InteractiveSelf = (isLoaded && !isLastPanel);
			this.previousPanelButton.UITransform.InteractiveSelf = (isLoaded && !isFirstPanel);
			this.replayButton.UITransform.InteractiveSelf = (isLoaded && EndGameWindow.IsReplayPossible(isGameFinished));
			this.replayPanelButton.UITransform.InteractiveSelf = (isLoaded && EndGameWindow.IsPanelReplayable(this.currentPanel));
			this.quitButton.UITransform.InteractiveSelf = isLoaded;

			this.RefreshContinueGameButton(isLastPanel);

			// While the avatar presentation is still running, the next button is labelled as skip
			// rather than next.
			bool isPresentationSkipable = this.currentPanel == EndGameWindow.EndGamePanel.AvatarPresentation && this.avatarPresentation.InProgress;
			this.nextPanelButtonLabel.Text = (isPresentationSkipable ? "%EndGameSkipScreenButtonTitle" : "%EndGameNextScreenButtonTitle");

			// The OpenDev group shows only on the last panel when the OpenDev command-line flag is
			// set.
			this.openDevGroup.VisibleSelf = (isLastPanel && CommandLineArguments.OpenDev);
			this.openDevVideoAndSurveyButton.UITransform.VisibleSelf = (isLastPanel && CommandLineArguments.OpenDev);
		}

		/// <summary>
		/// The continue button shows in god mode, or on the last panel of a finished game without
		/// OpenDev. It is interactive only when no failure flag is set, meaning the local empire is
		/// alive and the game did not end by pollution. Its tooltip is built in the shared
		/// GameUtils StringBuilder, cleared first: the description followed by the translated
		/// failures.
		/// </summary>
		private void RefreshContinueGameButton(bool isLastPanel)
		{
			UIEndGameFailureFlags failureFlags = UIEndGameFailureFlags.None;
			if (!Utils.GameUtils.GetCurrentEmpireInfo().IsAlive)
			{
				failureFlags |= UIEndGameFailureFlags.LocalEmpireIsDead;
			}
			if (Snapshots.EndGameSnapshot.PresentationData.EndGameContitionType == EndGameConditionType.Pollution)
			{
				failureFlags |= UIEndGameFailureFlags.EndGameConditionPollution;
			}
			bool showContinueGameButton = GodMode.Enabled || (isLastPanel && this.isGameFinished && !CommandLineArguments.OpenDev);
			bool isContinueGameButtonInteractable = failureFlags == UIEndGameFailureFlags.None;
			this.continueGameButton.UITransform.VisibleSelf = showContinueGameButton;
			this.continueGameButton.UITransform.InteractiveSelf = isContinueGameButtonInteractable;
			if (showContinueGameButton)
			{
				Utils.GameUtils.StringBuilder.Clear();
				Utils.TextUtils.StartLocalize("%EndGameContinueButtonDescription").Translate(Utils.GameUtils.StringBuilder);
				((IFailureWorker)FailureUtils.GenerateFailures(failureFlags)).Translate(Utils.GameUtils.StringBuilder, false);
				this.continueGameTooltip.Message = Utils.GameUtils.StringBuilder.ToString();
			}
		}

		/// <summary>
		/// Runs after the OpenDev video ends: builds a survey address from the platform user
		/// identifier and a platform code, opens it in the browser modal window, and posts the
		/// transition to the out-game state.
		/// </summary>
		private void OpenSurvey()
		{
			IDigitalDistributionService digitalDistributionService = Services.GetService<IDigitalDistributionService>();
			string userId = ((ulong)digitalDistributionService.GetUserIdentifier()).ToString();
			string platformId = "0";
			if (digitalDistributionService.GetDigitalPlatform() == DigitalPlatform.Steam)
			{
				platformId = "1";
			}
			else if (digitalDistributionService.GetDigitalPlatform() == DigitalPlatform.EpicGames)
			{
				platformId = "8";
			}
			string address = "https://survey.example/?userId=" + userId + "&platformId=" + platformId;
			string endURI = "https://survey.example/close";
			BrowserModalWindow.OpenAddress(address, endURI, null);
			Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), null);
		}

		/// <summary>
		/// On the avatar panel, button updates are delegated to that panel; elsewhere the window
		/// refreshes its own buttons.
		/// </summary>
		private void GodMode_Toggled(bool isGodMode)
		{
			if (this.currentPanel == EndGameWindow.EndGamePanel.AvatarPresentation)
			{
				this.avatarPresentation.UpdateButtons();
			}
			else
			{
				this.UpdateButtons();
			}
		}
		private void NextPanelButton_LeftClick(IUIButton button)
		{
			this.SetPanel(EndGameWindow.GetNextPanel(isGameFinished, this.currentPanel));
		}

		private void PreviousPanelButton_LeftClick(IUIButton button)
		{
			this.SetPanel(EndGameWindow.GetPreviousPanel(isGameFinished, this.currentPanel));
		}

		private void ContinueGameButton_LeftClick(IUIButton button)
		{
			this.ContinueGame();
		}

		/// <summary>
		/// Restarts the sequence from its first panel.
		/// </summary>
		private void ReplayButton_LeftClick(IUIButton button)
		{
			this.SetPanel(EndGameWindow.GetFirstPanel(isGameFinished));
		}

		/// <summary>
		/// Re-requests the current panel, which hides it and shows it again.
		/// </summary>
		private void ReplayPanelButton_LeftClick(IUIButton button)
		{
			this.SetPanel(this.currentPanel);
		}

		private void QuitButton_LeftClick(IUIButton button)
		{
			this.QuitToMainMenu();
		}

		/// <summary>
		/// Plays the outro video and opens the survey when it finishes.
		/// </summary>
		private void OpenDevVideoAndSurveyButton_LeftClick(IUIButton openDevQuestionnaireButton)
		{
			FullScreenVideoWindow.Play("OpenDev_Outro.webm", true, null, new Action(this.OpenSurvey));
		}

		/// <summary>
		/// Only the End event matters: it opens the first panel of the sequence.
		/// </summary>
		private void HideLogoAnimationEventTrigger(UIAnimatorComponent animator, StaticString eventName)
		{
			if (eventName == EndGameWindow.AnimationEventEnd)
			{
				this.SetPanel(EndGameWindow.GetFirstPanel(isGameFinished));
			}
		}
	}
}
