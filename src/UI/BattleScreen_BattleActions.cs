/*
 * Runs the battle screen's action bar for the local empire. It shows a phase message, checks each
 * battle action against failure flags, and turns clicks and one keyboard shortcut into orders
 * posted to the sandbox. DoPostLoad must run first: it caches the action items and hooks the click
 * and switch handlers, and PreUnload undoes both. Bind and Unbind store the battle GUID and local
 * empire index that every handler uses. Refresh is the per-update entry point, and retreat
 * availability arrives later through an asynchronous request whose completion shows either the
 * retreat button or the abandon-siege button.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Binders;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Presentation;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System.Collections;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public partial class BattleScreen_BattleActions : UIShowable
	{
		// Constructors
		public BattleScreen_BattleActions()
		{

		}

		// Static Methods/Funcs
		[PresentationShortcut(PresentationGameShortcut.ShortcutBattleEndRound, "Presentation.Game.{0}")]
		private static void ShortcutBattleEndRound()
		{
			// The shortcut handler is static, so it finds the screen through the window registry
			// and gives up at the first level that is not shown.
			BattleScreen battleScreen = WindowsUtils.GetWindow<BattleScreen>();
			if (!battleScreen.Shown)
			{
				return;
			}

			BattleScreen_BattleActions battleScreen_BattleActions = battleScreen.BattleScreen_BattleActions;
			if (!battleScreen_BattleActions.Shown)
			{
				return;
			}

			// Only the empire whose turn it currently is in the round may end it through the
			// shortcut; any other empire gets no effect.
			if (battleScreen_BattleActions.battleScreen.PresentationBattle.CurrentPlayingEmpireIndex != battleScreen_BattleActions.empireIndex)
			{
				return;
			}

			PresentationBattle presentationBattle = battleScreen.PresentationBattle;
			int contenderIndex = presentationBattle.GetContenderIndex(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			PresentationBattleContender contender = battleScreen.PresentationBattle.Contenders.Data[contenderIndex];
			// Starts with no flags set. The helper ORs in one bit per reason the action is
			// refused, and any nonzero result cancels the order, matching the check that drives
			// the end-round button's state.
			UIBattleActionsFailureFlags failures = 0;
			BattleActionsUtils.FillBattleContenderActionFailureFlags(presentationBattle, ref contender, UIBattleActionsType.End_Round, ref failures);
			if (failures != 0)
			{
				return;
			}

			int correctEmpireIndex = GetCorrectEmpireIndex(battleScreen_BattleActions);
			// The order's target index may be -1 from GetCorrectEmpireIndex, while the post itself
			// is always made on behalf of the stored empire index.
			SandboxManager.PostOrder(new OrderBattleEndRound(battleScreen_BattleActions.battleGUID, correctEmpireIndex), battleScreen_BattleActions.empireIndex);
		}

		/// <summary>
		/// Returns -1 when the CurrentEmpirePassTurnSkipsOthers cheat is on, otherwise the bound
		/// index. For example, a bound index of 2 gives 2 with the cheat off and -1 with it on.
		/// </summary>
		private static int GetCorrectEmpireIndex(BattleScreen_BattleActions battleActions)
		{
			if (BattleDebug.GetCheat(BattleCheatType.CurrentEmpirePassTurnSkipsOthers))
			{
				return -1;
			}

			return battleActions.empireIndex;
		}

		/// <summary>
		/// The action bar applies only when the local empire is a contender; a negative contender
		/// index means it is not part of this battle.
		/// </summary>
		public static bool CanBeShown(PresentationBattle presentationBattle)
		{
			return presentationBattle.GetContenderIndex(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex) >= 0;
		}

		// Variables
		private static readonly UIBattleActionsFailureFlags ConfirmHidingFailureFlags = BattleActionsUtils.DefaultHidingFailureFlags | UIBattleActionsFailureFlags.CurrentBattleStateIsNotConfirmation;
		/// <summary>
		/// These are passed to Bind as hiding flags for the retreat and abandon-siege buttons, and
		/// use the retreat flag type because their state comes from the asynchronous retreat
		/// request rather than the contender check.
		/// </summary>
		private static readonly BattleRetreatFailureFlags RetreatHidingFailureFlags = BattleRetreatFailureFlags.CurrentBattleStateIsNotDeploymentPhase | BattleRetreatFailureFlags.CurrentBattleStateIsNotContenderRoundPhase | BattleRetreatFailureFlags.CurrentBattleStateIsNotConfirmationPhase;

		/// <summary>
		/// Its width is set in RefreshActionGroupWidth to fit whichever is wider, the phase label
		/// or the action layout.
		/// </summary>
		[SerializeField] private UITransform actionsGroup;
		[SerializeField] private UITable1D actionsLayout;

		/// <summary>
		/// Shown and hidden together with the phase label whenever RefreshPhase runs.
		/// </summary>
		[SerializeField] private UIShowable phaseShowable;
		[SerializeField] private UILabel phaseLabel;

		[Header("General Actions"), SerializeField] private BattleActionItem_Button instantResolveButton;
		[SerializeField] private BattleActionItem_ToggleWithSlider automaticBattleToggle;

		[Header("Confirmation Actions"), SerializeField] private BattleActionItem_Button confirmButton;
		[SerializeField] private BattleActionItem_Button retreatButton;

		[Header("Deployment Actions"), SerializeField] private BattleActionItem_Button endDeploymentButton;

		[Header("Contender round Actions"), SerializeField] private BattleActionItem_Button endRoundButton;

		[Header("Siege Actions"), SerializeField] private BattleActionItem_Toggle continueSiegeToggle;
		[SerializeField] private BattleActionItem_Button launchSiegeBattleButton;
		[SerializeField] private BattleActionItem_Button abandonSiegeButton;

		/// <summary>
		/// Zero and -1 mean unbound. Bind sets both, Unbind resets them, and Refresh compares them
		/// with the incoming battle and local empire to detect a change.
		/// </summary>
		private SimulationEntityGUID battleGUID = SimulationEntityGUID.Zero;
		private int empireIndex = -1;

		/// <summary>
		/// Set in DoPostLoad and cleared in PreUnload. Handlers read the current PresentationBattle
		/// from it at click time instead of caching the battle.
		/// </summary>
		private IBattleScreen battleScreen;
		/// <summary>
		/// Every BattleActionItem under the layout, gathered once; used to unbind all items and to
		/// decide whether the layout has anything visible.
		/// </summary>
		private BattleActionItem[] battleActionItems;

		/// <summary>
		/// At most one request is pending. Every retreat refresh cancels the previous one before
		/// starting another, so only the newest result is applied.
		/// </summary>
		private CanRetreatFromBattleAsyncOperation canRetreatOperation;
		/// <summary>
		/// Created once in DoPostLoad so the same delegate instance is handed to each new retreat
		/// request.
		/// </summary>
		private Action<RequestAsyncOperation> CanRetreatOperationUponCompletion;


		// Methods/Funcs
		public void OnParentIsClear()
		{
			// Tags the end-round button for the tutorial while the parent is clear;
			// OnParentIsOpaque removes every tag from that stamp again.
			this.endRoundButton.Stamp.AddTag(TutorialTags.ParentIsClearTag);
		}

		public void OnParentIsOpaque()
		{
			this.endRoundButton.Stamp.ClearTags();
		}

		/// <summary>
		/// A coroutine that does all of its work synchronously and then ends immediately.
		/// </summary>
		public IEnumerator DoPostLoad(IBattleScreen battleScreen)
		{
			this.battleScreen = battleScreen;
			// Collected once at load, so items added to the layout later are neither unbound nor
			// counted for visibility.
			this.battleActionItems = this.actionsLayout.GetComponentsInChildren<BattleActionItem>();

			// Fixed items are bound here to their action type and hiding flags. The siege items
			// are bound during each refresh instead, because their action type depends on whether
			// the local empire besieges or defends.
			this.endDeploymentButton.Bind<UIBattleActionsFailureFlags>(UIBattleActionsType.EndDeployment, ActionItemTooltipAutoFill.All, 0, BattleActionsUtils.DefaultHidingFailureFlags);
			this.confirmButton.Bind<UIBattleActionsFailureFlags>(UIBattleActionsType.Confirm, ActionItemTooltipAutoFill.All, 0, ConfirmHidingFailureFlags);
			this.retreatButton.Bind<BattleRetreatFailureFlags>(UIBattleActionsType.Retreat, ActionItemTooltipAutoFill.All, 0, RetreatHidingFailureFlags);

			// Instant resolve uses the confirm hiding set, which adds
			// CurrentBattleStateIsNotConfirmation to the default hiding flags.
			this.instantResolveButton.Bind<UIBattleActionsFailureFlags>(UIBattleActionsType.InstantResolve, ActionItemTooltipAutoFill.All, 0, ConfirmHidingFailureFlags);
			this.automaticBattleToggle.Bind<UIBattleActionsFailureFlags>(UIBattleActionsType.ForceAIControl, ActionItemTooltipAutoFill.All, 0, BattleActionsUtils.DefaultHidingFailureFlags);

			this.endRoundButton.Bind<UIBattleActionsFailureFlags>(UIBattleActionsType.End_Round, ActionItemTooltipAutoFill.All, 0, BattleActionsUtils.DefaultHidingFailureFlags);

			this.CanRetreatOperationUponCompletion = CanRetreatOperation_UponCompletion;

			this.endDeploymentButton.LeftClick += EndDeploymentButton_LeftClick;
			this.confirmButton.LeftClick += ConfirmButton_LeftClick;
			this.retreatButton.LeftClick += RetreatButton_LeftClick;
			this.instantResolveButton.LeftClick += InstantResolveButton_LeftClick;
			this.automaticBattleToggle.Switch += AutomaticBattleToggle_Switch;
			this.endRoundButton.LeftClick += EndRoundButton_LeftClick;

			this.continueSiegeToggle.Switch += ContinueSiegeToggle_Switch;
			this.launchSiegeBattleButton.LeftClick += LaunchSiegeBattleButton_LeftClick;
			this.abandonSiegeButton.LeftClick += AbandonSiegeButton_LeftClick;

			yield break;
		}

		public void PreUnload()
		{
			// The null-conditional gives a length of 0 when DoPostLoad never ran, so the loop is
			// skipped.
			for (int battleActionIndex = 0, battleActionMax = this.battleActionItems?.Length ?? 0; battleActionIndex < battleActionMax; battleActionIndex++)
			{
				this.battleActionItems[battleActionIndex].Unbind();
			}

			// Each removal mirrors a subscription made in DoPostLoad, so no handler fires on an
			// unloaded screen.
			this.endDeploymentButton.LeftClick -= EndDeploymentButton_LeftClick;
			this.confirmButton.LeftClick -= ConfirmButton_LeftClick;
			this.retreatButton.LeftClick -= RetreatButton_LeftClick;
			this.instantResolveButton.LeftClick -= InstantResolveButton_LeftClick;
			this.automaticBattleToggle.Switch -= AutomaticBattleToggle_Switch;
			this.endRoundButton.LeftClick -= EndRoundButton_LeftClick;

			this.continueSiegeToggle.Switch -= ContinueSiegeToggle_Switch;
			this.launchSiegeBattleButton.LeftClick -= LaunchSiegeBattleButton_LeftClick;
			this.abandonSiegeButton.LeftClick -= AbandonSiegeButton_LeftClick;

			// After these are cleared, Refresh must not be called again until DoPostLoad has run.
			this.CanRetreatOperationUponCompletion = null;
			this.battleActionItems = null;
			this.battleScreen = null;
		}

		public void Bind(PresentationBattle battle)
		{
			this.battleGUID = battle.BattleGuid;
			// The empire index comes from the local snapshot at bind time, not from the battle
			// itself.
			this.empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			// Refreshed instantly so the phase label appears without a transition when a battle is
			// first bound.
			RefreshPhase(battle, instant: true);

		}

		public void Unbind()
		{
			// After the field is nulled, any late completion of the cancelled operation fails the
			// identity check in CanRetreatOperation_UponCompletion and is only dismissed.
			if (this.canRetreatOperation != null) 
			{
				this.canRetreatOperation.Cancel();
				this.canRetreatOperation = null;
			}

			this.battleGUID = SimulationEntityGUID.Zero;
			this.empireIndex = -1;
		}

		public void Refresh(PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender, bool instant = false)
		{
			// Rebinds whenever the battle GUID or the local empire index differs from what was
			// bound, so handlers never post orders for a previous battle.
			if (this.battleGUID != presentationBattle.BattleGuid || this.empireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				this.Unbind();
				this.Bind(presentationBattle);
			}
			// Runs on every call. After a rebind it therefore runs twice: once instantly from Bind
			// and once here with the caller's instant flag.
			RefreshPhase(presentationBattle, instant);

			int contenderIndex = presentationBattle.GetContenderIndex(this.empireIndex);
			RefreshBattleContenderActionButton(this.instantResolveButton, presentationBattle, ref presentationBattleContender, UIBattleActionsType.InstantResolve);
			// The toggle mirrors the contender's ForceAIControl value, and instant lets the slider
			// skip its animation.
			RefreshBattleContenderActionToggle(this.automaticBattleToggle, presentationBattle, ref presentationBattleContender, UIBattleActionsType.ForceAIControl, state: presentationBattleContender.ForceAIControl, instant: instant);

			RefreshBattleContenderActionButton(this.confirmButton, presentationBattle, ref presentationBattleContender, UIBattleActionsType.Confirm);
			RefreshBattleContenderActionButton(this.endDeploymentButton, presentationBattle, ref presentationBattleContender, UIBattleActionsType.EndDeployment);
			RefreshBattleContenderActionButton(this.endRoundButton, presentationBattle, ref presentationBattleContender, UIBattleActionsType.End_Round);

			// Confirm blinks while it is interactive. End deployment's blink is always refreshed
			// with true, so whether it is seen depends only on the button's own visibility.
			this.confirmButton.Appendix<ActionItem_Blink>()?.Refresh(this.confirmButton.UITransform.InteractiveSelf);
			this.endDeploymentButton.Appendix<ActionItem_Blink>()?.Refresh(true);

			// End round blinks only when no idle units remain and it is the local empire's turn.
			// For example, 0 idle units on its own turn blinks, but 1 idle unit does not.
			int idleUnitNumber = presentationBattleContender.GetNumberOfIdleUnits();
			bool isCurrentPlayingEmpire = presentationBattle.CurrentPlayingEmpireIndex == this.empireIndex;
			this.endRoundButton.Appendix<ActionItem_Blink>()?.Refresh(idleUnitNumber <= 0 && isCurrentPlayingEmpire);

			// Retreat visibility may still change after this method returns, because its state
			// arrives through the asynchronous request.
			RefreshRetreatActions(presentationBattle, ref presentationBattleContender);


			RefreshContinueSiegeAndLaunchSiegeActions(presentationBattle, ref presentationBattleContender);

			// The layout is shown if any item is visible, and the scan stops at the first visible
			// item. The retreat button counts with whatever visibility it had before its request
			// completes.
			int numberActions = this.battleActionItems.Length;
			bool isVisible = false;
			for (int batteActionIndex = 0; batteActionIndex < numberActions; batteActionIndex++)
			{
				if (this.battleActionItems[batteActionIndex].UITransform.VisibleSelf == true)
				{
					isVisible = true;
					break;
				}
			}
			
			this.actionsLayout.UITransform.VisibleSelf = isVisible;
			
			// Width is recomputed last, after every item's visibility has been settled for this
			// pass.
			RefreshActionGroupWidth();

		}
		private void RefreshActionGroupWidth()
		{
			float width = 0;

			// The group takes the larger of the two widths. For example, a 180-wide label and a
			// 240-wide layout give 240.
			width = this.phaseLabel.UITransform.Width;

			// Children are arranged before the layout width is read, so the measurement follows
			// the items just shown or hidden.
			this.actionsLayout.ArrangeChildren();

			float actionLayoutWidth = this.actionsLayout.UITransform.Width;

			this.actionsGroup.UITransform.Width = (width >= actionLayoutWidth) ? width : actionLayoutWidth;
		}

		private void RefreshPhase(PresentationBattle presentationBattle, bool instant = false)
		{
			// Hidden first, then shown again at the end only if a non-empty message was chosen.
			this.phaseLabel.UITransform.VisibleSelf = false;

			// Phase
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// Empty text means no message. Sieging, the cinematic states, InitialPosition, Commit,
			// Results and Executing all leave it empty, so the label and its showable are hidden.
			string phaseText = string.Empty;

			// The local empire's role decides whose leader name appears in the waiting messages.
			BattleGroupRoleType localEmpireBattleGroupRole = presentationBattle.GetRoleFor(localEmpireIndex);
			switch (presentationBattle.CurrentBattleState)
			{
				case PresentationBattleStatus.Sieging:
				case PresentationBattleStatus.Cinematic100:
				case PresentationBattleStatus.Cinematic75:
					break;

				case PresentationBattleStatus.Aiming:
					// In the aiming state, the local empire is prompted to confirm if it still
					// can; otherwise the message names who is still being waited on.
					if (presentationBattle.CanConfirm(localEmpireIndex) == true)
					{
						phaseText = "%BattleObjectiveWaitingYourEmpireConfirmation";
					}
					else
					{
						string delayedAttackerEmpireName = string.Empty;
						switch (localEmpireBattleGroupRole)
						{
							// An empire outside the battle sees every leader that can still
							// confirm, joined by a comma. For example, if both can, the attacker
							// comes first and then the defender; if only the defender can, only
							// the defender is named.
							case BattleGroupRoleType.OutOfBattle:
								if (presentationBattle.CanConfirm(presentationBattle.Attacker.LeaderEmpireIndex) == true)
								{
									delayedAttackerEmpireName = GameUtils.GetEmpireName(presentationBattle.Attacker.LeaderEmpireIndex, EmpireColor.Diplomacy);
								}

								if (presentationBattle.CanConfirm(presentationBattle.Defender.LeaderEmpireIndex) == true)
								{
									delayedAttackerEmpireName = !string.IsNullOrEmpty(delayedAttackerEmpireName)
										? delayedAttackerEmpireName + ", " + GameUtils.GetEmpireName(presentationBattle.Defender.LeaderEmpireIndex, EmpireColor.Selection)
										: GameUtils.GetEmpireName(presentationBattle.Defender.LeaderEmpireIndex, EmpireColor.Diplomacy);
								}
								break;

							case BattleGroupRoleType.Attacker:
								// A participant sees the opposing leader's name, chosen by role
								// without checking whether that leader can still confirm.
								delayedAttackerEmpireName = GameUtils.GetEmpireName(presentationBattle.Defender.LeaderEmpireIndex, EmpireColor.Diplomacy);
								break;

							case BattleGroupRoleType.Defender:
								delayedAttackerEmpireName = GameUtils.GetEmpireName(presentationBattle.Attacker.LeaderEmpireIndex, EmpireColor.Diplomacy);
								break;
						}
						// The name is empty when an outside empire finds that neither leader can
						// still confirm.
						phaseText = TextUtils.Localize("%BattlePhaseWaitingForOtherEmpireConfirmation", delayedAttackerEmpireName);
					}
					break;

				case PresentationBattleStatus.Unstacking:
					phaseText = "%BattleObjectiveWaitForParticipantsToUnstack";
					break;
				case PresentationBattleStatus.Deployment:
					// The deployment state follows the same pattern as aiming, using
					// CanEndDeployment in place of CanConfirm.
					if (presentationBattle.CanEndDeployment(localEmpireIndex) == true)
					{
						phaseText = "%BattlePhaseDeployYourUnits";
					}
					else
					{
						string delayedAttackerEmpireName = string.Empty;
						switch (localEmpireBattleGroupRole)
						{
							case BattleGroupRoleType.OutOfBattle:
								if (presentationBattle.CanEndDeployment(presentationBattle.Attacker.LeaderEmpireIndex) == true)
								{
									delayedAttackerEmpireName = GameUtils.GetEmpireName(presentationBattle.Attacker.LeaderEmpireIndex, EmpireColor.Diplomacy);
								}

								if (presentationBattle.CanEndDeployment(presentationBattle.Defender.LeaderEmpireIndex) == true)
								{
									delayedAttackerEmpireName = !string.IsNullOrEmpty(delayedAttackerEmpireName)
										? delayedAttackerEmpireName + ", " + GameUtils.GetEmpireName(presentationBattle.Defender.LeaderEmpireIndex, EmpireColor.Diplomacy)
										: GameUtils.GetEmpireName(presentationBattle.Defender.LeaderEmpireIndex, EmpireColor.Diplomacy);
								}

								break;

							case BattleGroupRoleType.Attacker:
								delayedAttackerEmpireName = GameUtils.GetEmpireName(presentationBattle.Defender.LeaderEmpireIndex, EmpireColor.Diplomacy);
								break;

							case BattleGroupRoleType.Defender:
								delayedAttackerEmpireName = GameUtils.GetEmpireName(presentationBattle.Attacker.LeaderEmpireIndex, EmpireColor.Diplomacy);
								break;
						}
						phaseText = TextUtils.Localize("%BattlePhaseWaitingForOtherEmpireDeployment", delayedAttackerEmpireName);

					}
					break;

				case PresentationBattleStatus.InitialPosition:
					break;

				case PresentationBattleStatus.Round:
					// There are three cases: it is the local empire's turn, another empire's turn
					// (a non-negative index), or no current player. In the last case the name
					// falls back by role: an attacker waits on the defender leader, while a
					// defender or outside empire waits on the attacker leader.
					if (presentationBattle.CurrentPlayingEmpireIndex == localEmpireIndex)
					{
						// On its own turn, the local empire sees the waiting-for-animation message
						// once no unit action remains possible.
						phaseText = !presentationBattle.AreUnitActionStillPossible(localEmpireIndex)
							? "%BattlePhaseYourRoundWaitingForAnimation"
							: "%BattlePhaseYouArePlaying";
					}
					else if (presentationBattle.CurrentPlayingEmpireIndex >= 0)
					{
						phaseText = TextUtils.Localize("%BattlePhaseWaitingForOtherEmpireToFinishRound", GameUtils.GetEmpireName(presentationBattle.CurrentPlayingEmpireIndex, EmpireColor.Diplomacy));
					}
					else
					{
						switch (localEmpireBattleGroupRole)
						{
							case BattleGroupRoleType.Attacker:
								phaseText = TextUtils.Localize("%BattlePhaseWaitingForOtherEmpireToFinishRound", GameUtils.GetEmpireName(presentationBattle.Defender.LeaderEmpireIndex, EmpireColor.Diplomacy));
								break;

							case BattleGroupRoleType.Defender:
							case BattleGroupRoleType.OutOfBattle:
								phaseText = TextUtils.Localize("%BattlePhaseWaitingForOtherEmpireToFinishRound", GameUtils.GetEmpireName(presentationBattle.Attacker.LeaderEmpireIndex, EmpireColor.Diplomacy));
								break;
						}
					}

					break;

				case PresentationBattleStatus.Commit:
					
					break;
				case PresentationBattleStatus.Results:
					
					break;
				case PresentationBattleStatus.Executing:
					
					break;

				case PresentationBattleStatus.CanBeResumed:
					phaseText = "%BattlePhaseCombatWillContinueNextTurn";
					break;

				default:
					// Unhandled states are logged, and the text stays empty, so the label is
					// hidden.
					Cyrotor.Diagnostics.LogError($"PresentationBattleStatus {presentationBattle.CurrentBattleState} is not handled");
					break;
			}

			// The comparison is made before the text is overwritten so that a change can be
			// detected.
			bool displayChanged = (this.phaseLabel.Text != phaseText);
			this.phaseLabel.Text = phaseText;
			bool isPhaseVisible = !string.IsNullOrEmpty(phaseText);
			this.phaseLabel.UITransform.VisibleSelf = isPhaseVisible;
			// The showable receives the same visibility as the label, along with the caller's
			// instant flag.
			this.phaseShowable.UpdateVisibility(isPhaseVisible, instant);

			// Force tutorial refresh if the display changes
			if (displayChanged)
			{
				// The tutorial is forced to update only when the message changed, not on every
				// refresh.
				Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.ForceUpdate();
			}

		}

		private void RefreshRetreatActions(PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender)
		{
			// The local empire info is read by reference from the snapshot.
			ref readonly LocalEmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;

			// Hide retreat buttons if the empire confirmed
			if (presentationBattle.HasContenderConfirmed(empireIndex) || localEmpireInfo.EmpireIndex != empireIndex)
			{
				// Both buttons are also hidden when the bound empire no longer matches the local
				// empire. Any pending request is cancelled so its result is not applied.
				this.retreatButton.UITransform.VisibleSelf = false;
				this.abandonSiegeButton.UITransform.VisibleSelf = false;

				if (this.canRetreatOperation != null) 
				{
					this.canRetreatOperation.Cancel();
					this.canRetreatOperation = null;
				}

				return;
			}

			// A fresh request is started below on every refresh, so the previous one is cancelled
			// first.
			if (this.canRetreatOperation != null) 
			{
				this.canRetreatOperation.Cancel();
				this.canRetreatOperation = null;
			}

			// During a siege, the abandon-siege button replaces retreat, and its action type
			// depends on whether the local empire besieges or defends.
			if (presentationBattle.SiegeInfoIndex >= 0 && presentationBattle.CurrentBattleState == PresentationBattleStatus.Sieging)
			{
				// Retreat button is not possible during a siege
				this.retreatButton.UITransform.VisibleSelf = false;

				ref readonly SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];
				bool localPlayerBesieges = localEmpireInfo.EmpireIndex == siegeInfo.BesiegerEmpireIndex;
				bool localPlayerDefends = localEmpireInfo.EmpireIndex == siegeInfo.DefenderEmpireIndex;
				// Starts at End and is replaced according to the local empire's siege role.
				UIBattleActionsType abandonSiegeActionType = UIBattleActionsType.End;
				if (localPlayerBesieges)
				{
					abandonSiegeActionType = UIBattleActionsType.Siege_AbandonSiege;
				}
				else if (localPlayerDefends)
				{
					abandonSiegeActionType = UIBattleActionsType.Siege_AbandonCity;
				}
				else
				{
					this.abandonSiegeButton.UITransform.VisibleSelf = false;
					Cyrotor.Diagnostics.LogError($"The current empire '{localEmpireInfo.EmpireIndex}' is not participating in the siege of the city: '{siegeInfo.SettlementEntityName}'.");
					// Returning here means no retreat request is started on this pass.
					return;
				}

				// Rebound on each refresh because the action type can differ between the besieger
				// and the defender.
				this.abandonSiegeButton.Bind<BattleRetreatFailureFlags>(abandonSiegeActionType, ActionItemTooltipAutoFill.All, 0, RetreatHidingFailureFlags);
			}
			else
			{
				// else we hide it
				this.abandonSiegeButton.UITransform.VisibleSelf = false;
			}

			// A new request is obtained, started for this battle and the bound empire, and
			// completes through the cached delegate.
			this.canRetreatOperation = Cyrotor.Mercury.Presentation.Presentation.PresentationBattleReportController.GetCanRetreatFromBattleAsyncOperation();
			this.canRetreatOperation.Start(presentationBattle.BattleGuid, this.empireIndex);
			this.canRetreatOperation.UponCompletion(this.CanRetreatOperationUponCompletion);
		}

		private void RefreshContinueSiegeAndLaunchSiegeActions(PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender)
		{
			// Without siege info, both siege items are hidden and no binding takes place.
			if (presentationBattle.SiegeInfoIndex < 0)
			{
				
				this.continueSiegeToggle.UITransform.VisibleSelf = false;
				this.launchSiegeBattleButton.UITransform.VisibleSelf = false;
				
				return;
			}

			ref readonly LocalEmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;
			ref readonly SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex];
			bool localPlayerBesieges = localEmpireInfo.EmpireIndex == siegeInfo.BesiegerEmpireIndex;
			bool localPlayerDefends = localEmpireInfo.EmpireIndex == siegeInfo.DefenderEmpireIndex;
			// Both action types start at End and are chosen by role: the besieger gets the siege
			// variants, and the defender gets the defend variants.
			UIBattleActionsType continueSiegeActionType = UIBattleActionsType.End;
			UIBattleActionsType launchSiegeActionType = UIBattleActionsType.End;
			
			if (localPlayerBesieges)
			{
				continueSiegeActionType = UIBattleActionsType.Siege_PlayerTurn_ByPassTurn;
				launchSiegeActionType = UIBattleActionsType.Siege_PlayerTurn_Assault;
			}
			else if (localPlayerDefends)
			{
				continueSiegeActionType = UIBattleActionsType.Defend_PlayerTurn_ByPassTurn;
				launchSiegeActionType = UIBattleActionsType.Defend_PlayerTurn_Assault;
			}
			else
			{
				Cyrotor.Diagnostics.LogError($"The current empire '{localEmpireInfo.EmpireIndex}' is not participating in the siege of the city: '{siegeInfo.SettlementEntityName}'.");
			}

			// The siege items are rebound on every refresh because their action types depend on
			// role.
			this.continueSiegeToggle.Bind<UIBattleActionsFailureFlags>(continueSiegeActionType, ActionItemTooltipAutoFill.All, 0, BattleActionsUtils.DefaultHidingFailureFlags);
			this.launchSiegeBattleButton.Bind<UIBattleActionsFailureFlags>(launchSiegeActionType, ActionItemTooltipAutoFill.All, 0, BattleActionsUtils.DefaultHidingFailureFlags);

			// The toggle mirrors the contender's WantToContinueSieging value and is never set
			// instantly.
			RefreshBattleContenderActionToggle(this.continueSiegeToggle, presentationBattle, ref presentationBattleContender, continueSiegeActionType, state: presentationBattleContender.WantToContinueSieging, instant: false);
			RefreshBattleContenderActionButton(this.launchSiegeBattleButton, presentationBattle, ref presentationBattleContender, launchSiegeActionType);
			
		}

		/// <summary>
		/// Computes the flags for the action, then lets UpdateVisibility decide whether the button
		/// is shown. If it is not shown, the interactive state is left untouched; otherwise the
		/// button is interactive only when no flag is set, and the flags are passed on.
		/// </summary>
		private void RefreshBattleContenderActionButton(BattleActionItem_Button battleActionButton, PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender, UIBattleActionsType uiBattleActionsType)
		{
			UIBattleActionsFailureFlags failureFlags = 0;

			BattleActionsUtils.FillBattleContenderActionFailureFlags(presentationBattle, ref presentationBattleContender, uiBattleActionsType, ref failureFlags);

			if (!battleActionButton.UpdateVisibility(failureFlags))
			{
				return;
			}

			// Always refresh state first
			battleActionButton.SetInteractive(failureFlags == 0);
			battleActionButton.SetFailures(failureFlags);
		}

		private void RefreshBattleContenderActionToggle(BattleActionItem_Toggle battleActionToggle, PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender, UIBattleActionsType uiBattleActionsType, bool state, bool instant = false)
		{
			UIBattleActionsFailureFlags failureFlags = 0;
			BattleActionsUtils.FillBattleContenderActionFailureFlags(presentationBattle, ref presentationBattleContender, uiBattleActionsType, ref failureFlags);

			if (!battleActionToggle.UpdateVisibility(failureFlags))
			{
				return;
			}

			// Only the slider variant takes the instant flag; a plain toggle is set without it.
			if (battleActionToggle as BattleActionItem_ToggleWithSlider is BattleActionItem_ToggleWithSlider actionItemButtonWithSlider)
			{
				actionItemButtonWithSlider.SetState(state, instant);
			}
			else
			{
				battleActionToggle.SetState(state);
			}
			// Activation feedback, when the toggle has it, follows the same state.
			battleActionToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(state);

			// Always refresh state first
			battleActionToggle.SetInteractive(failureFlags == 0);
			battleActionToggle.SetFailures(failureFlags);
		}
		
		/// <summary>
		/// Serves as the Ok callback of the confirmation box built in AbandonSiegeButton_LeftClick.
		/// A besieger posts an abandon-siege order and a defender posts a surrender. Any other
		/// empire is logged, nothing is posted, and the method returns false.
		/// </summary>
		private bool SendAbandonSiegeOrder() 
		{
			ref readonly SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[this.battleScreen.PresentationBattle.SiegeInfoIndex];
			bool localEmpireBesieges = this.empireIndex == siegeInfo.BesiegerEmpireIndex;
			bool localEmpireDefends = this.empireIndex == siegeInfo.DefenderEmpireIndex;
			if(localEmpireBesieges)
			{
				SandboxManager.PostOrder(new OrderBattleAbandonSiege() { BattleGUID = this.battleGUID, EmpireIndex = this.empireIndex });
			}
			else if(localEmpireDefends)
			{
				SandboxManager.PostOrder(new OrderBattleSurrender() { BattleGUID = this.battleGUID, EmpireIndex = this.empireIndex });
			}
			else
			{
				Cyrotor.Diagnostics.LogError("Tried to send an AbandonSiege order but the local empire is not participating in the siege");
				return false;
			}
			return true;
		}

		#region Events
		private void ConfirmButton_LeftClick()
		{
			// There should always be an existing battle in this function. Sanity check. 
			if (this.battleScreen.PresentationBattle == null)
			{
				return;
			}

			// The cheat or god mode sends -1 as the order's empire, while the post is still made
			// under the bound empire.
			int empireIndex = (BattleDebug.GetCheat(BattleCheatType.CurrentEmpirePassTurnSkipsOthers) || GodMode.Enabled)
				? -1
				: this.empireIndex;
			SandboxManager.PostOrder(new OrderBattleConfirmation(this.battleGUID, empireIndex), this.empireIndex);
		}

		private void RetreatButton_LeftClick()
		{
			// There should always be an existing battle in this function. Sanity check.
			if (this.battleScreen.PresentationBattle == null)
			{
				return;
			}

			// The retreat is tracked so its completion can move the cursor to the local empire's
			// army.
			OrderTicket BattleOrderTicket = Sandbox.SandboxManager.PostAndTrackOrder(new OrderBattleRetreat
			{
				BattleGUID = this.battleGUID,
				EmpireIndex = this.empireIndex,
			});

			BattleOrderTicket.UponCompletion(BattleRetreatOrderTicket_UponCompletion);
		}

		private void EndDeploymentButton_LeftClick()
		{
			// Unless the cheat is on, the empire must still be able to end deployment. Reaching
			// this point otherwise is logged as a warning and ignored.
			if (BattleDebug.GetCheat(BattleCheatType.CurrentEmpirePassTurnSkipsOthers) == false && this.battleScreen.PresentationBattle.CanEndDeployment(this.empireIndex) == false)
			{
				Cyrotor.Diagnostics.LogWarning("The player has managed to click on the EndDeploymentButton but it shouldn't be able to.");
				return;
			}

			int empireIndex = (BattleDebug.GetCheat(BattleCheatType.CurrentEmpirePassTurnSkipsOthers) || GodMode.Enabled)
				? -1
				: this.empireIndex;
			SandboxManager.PostOrder(new OrderBattleEndDeployment(this.battleGUID, empireIndex), this.empireIndex);
		}

		private void InstantResolveButton_LeftClick()
		{
			// Only a contender of the current battle may post this order.
			bool isContender = (this.battleScreen.PresentationBattle.GetContenderIndex(this.empireIndex) >= 0);
			if (isContender == false)
			{
				return;
			}

			SandboxManager.PostOrder(new OrderBattleSetAutoResolve(this.battleGUID, this.empireIndex), this.empireIndex);
			// The tutorial is notified after the order is posted, receiving the button's stamp by
			// reference.
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.instantResolveButton.Stamp);
		}

		private void AutomaticBattleToggle_Switch(bool state)
		{
			bool isContender = (this.battleScreen.PresentationBattle.GetContenderIndex(this.empireIndex) >= 0);
			if(isContender == false)
			{
				return;
			}
			
			SandboxManager.PostOrder(new OrderBattleSetForcedAIControl(this.battleGUID, this.empireIndex, state), this.empireIndex);

		}

		private void EndRoundButton_LeftClick()
		{
			// Unless the cheat is on, only the empire currently playing the round may end it.
			if (BattleDebug.GetCheat(BattleCheatType.CurrentEmpirePassTurnSkipsOthers) == false && this.battleScreen.PresentationBattle.CurrentPlayingEmpireIndex != this.empireIndex)
			{
				Cyrotor.Diagnostics.LogWarning("The player has managed to click on the EndRoundButton but it shouldn't be able to.");
				return;
			}

			// Unlike confirm and end deployment, god mode does not turn the target into -1 here;
			// only the cheat does.
			int empireIndex = GetCorrectEmpireIndex(this);
			SandboxManager.PostOrder(new OrderBattleEndRound(this.battleGUID, empireIndex), this.empireIndex);

		}

		private void ContinueSiegeToggle_Switch(bool state)
		{
			// Only a contender may post the continue-siege choice, which carries the toggle's new
			// state.
			bool isContender = (this.battleScreen.PresentationBattle.GetContenderIndex(this.empireIndex) >= 0);
			if(isContender == false)
			{
				return;
			}

			SandboxManager.PostOrder(new OrderBattleContinueSiege(this.battleGUID, this.empireIndex, state), this.empireIndex);
		}

		private void LaunchSiegeBattleButton_LeftClick()
		{
			PresentationBattle battle = this.battleScreen.PresentationBattle;
			
			// Button shouldn't have been interractable
			if (battle.SiegeInfoIndex < 0)
			{
				return;
			}
			
			ref readonly SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[battle.SiegeInfoIndex];
			OrderBattleLaunchCityAssault launchSiegeOrder;
			// The assault goes from the local empire's own position toward the opposing side's
			// position, which becomes the target. A besieger attacks the defender's position;
			// otherwise the defender role attacks the attacker's position.
			if(this.empireIndex == siegeInfo.BesiegerEmpireIndex) // If player besieges
			{
				launchSiegeOrder = new OrderBattleLaunchCityAssault()
				{
					BattleGUID = battle.BattleGuid,
					AssaultRole = BattleGroupRoleType.Attacker,
					AssaultDirection = battle.AttackerPosition.GetDirectionToNeighbour(battle.DefenderPosition),
					AssaultPosition = battle.DefenderPosition,
				};
			}
			else // If player defends
			{
				launchSiegeOrder = new OrderBattleLaunchCityAssault()
				{
					BattleGUID = battle.BattleGuid,
					AssaultRole = BattleGroupRoleType.Defender,
					AssaultDirection = battle.DefenderPosition.GetDirectionToNeighbour(battle.AttackerPosition),
					AssaultPosition = battle.AttackerPosition,
				};
			}

			// Unlike the other orders, this one is posted without an explicit empire index.
			SandboxManager.PostOrder(launchSiegeOrder);
		}

		private void AbandonSiegeButton_LeftClick()
		{
			if(this.battleScreen.PresentationBattle.SiegeInfoIndex < 0)
			{
				return;
			}

			ref readonly SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[this.battleScreen.PresentationBattle.SiegeInfoIndex];
			bool localEmpireBesieges = this.empireIndex == siegeInfo.BesiegerEmpireIndex;
			bool localEmpireDefends = this.empireIndex == siegeInfo.DefenderEmpireIndex;
			// The description is chosen by the local empire's siege role, and the settlement name
			// is substituted into the title.
			string localizableString = string.Empty;
			if(localEmpireBesieges)
			{
				localizableString = "%Siege_AbandonSiegeMessageBoxDescription";
			}
			else if(localEmpireDefends)
			{
				localizableString = "%Siege_AbandonCityMessageBoxDescription";
			}
		
			// Cancel has no callback; Ok runs SendAbandonSiegeOrder.
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = TextUtils.Localize(localizableString, siegeInfo.SettlementEntityName.ToString(), true),
				Buttons = new MessageBoxButton.Data[]
					{
						new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
						new MessageBoxButton.Data(MessageBox.Choice.Ok, SendAbandonSiegeOrder)
					}
			});
			
		}

		private void CanRetreatOperation_UponCompletion(RequestAsyncOperation operation)
		{
			// A stale operation, whether cancelled or replaced by a newer request, is dismissed
			// and its result ignored.
			if (operation != this.canRetreatOperation)
			{
				operation.Dismiss();
				return;
			}

			if (this.battleScreen.PresentationBattle == null)
			{
				Cyrotor.Diagnostics.LogWarning($"this.battleScreen.PresentationBattle should not be null here as The CanRetreatOperation should be correctly canceled.");
				return;
			}

			// Uses the same siege test as RefreshRetreatActions, so the result drives whichever
			// button that method left in play.
			bool retreatIsUsedForSiegeAbandon = this.battleScreen.PresentationBattle.SiegeInfoIndex >= 0 
												&& this.battleScreen.PresentationBattle.CurrentBattleState == PresentationBattleStatus.Sieging;
			// The failure flags come from the completed request; zero means the retreat is
			// allowed.
			BattleRetreatFailureFlags failureFlags = this.canRetreatOperation.CanRetreatFromBattleRequest.FailureFlags;
			if (retreatIsUsedForSiegeAbandon)
			{
				this.retreatButton.UITransform.VisibleSelf = false;
				if (!this.abandonSiegeButton.UpdateVisibility(failureFlags))
				{
					return;
				}
				this.abandonSiegeButton.SetInteractive(failureFlags == 0);
				this.abandonSiegeButton.SetFailures(failureFlags);
				
			}
			else
			{
				this.abandonSiegeButton.UITransform.VisibleSelf = false;
				if (!this.retreatButton.UpdateVisibility(failureFlags))
				{
					return;
				}
				this.retreatButton.SetInteractive(failureFlags == 0);
				this.retreatButton.SetFailures(failureFlags);
			}

			// The operation is released and cleared after use, then the width is recomputed
			// because a button may have just appeared.
			this.canRetreatOperation.Dismiss();
			this.canRetreatOperation = null;

			RefreshActionGroupWidth();
		}

		private void BattleRetreatOrderTicket_UponCompletion()
		{
			// Acts only while the battle report cursor is still active, so a cursor the player has
			// already changed is not overridden.
			if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor))
			{
				return;
			}

			PresentationBattle battle = this.battleScreen.PresentationBattle;
			if (battle == null)
			{
				return;
			}

			// The cursor then moves to the main participant of the local empire's contender.
			int contenderIndex = battle.GetContenderIndex(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
			PresentationParticipant participant = battle.Contenders.Data[contenderIndex].GetMainParticipant();

			// set the cursor to the main participant
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyCursor(participant.SimulationEntityGuid);
		}

		#endregion

	}
}
