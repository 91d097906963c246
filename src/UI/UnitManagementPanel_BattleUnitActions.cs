using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Sandbox;
	using Cyrotor.UI;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Component dedicated to the battle unit actions in the unit management panel.
	/// </summary>
	public class UnitManagementPanel_BattleUnitActions : UIComponent, IUIInputDeviceDependent
    {
		#region Fields

        /// <summary>
        /// Failure flags that are considered a hiding failure.
        /// </summary>
        private static readonly UIBattleActionsFailureFlags DefaultHidingFailureFlags = UIBattleActionsFailureFlags.OtherEmpireTurn;

		/// <summary>
		/// The component that display the 'Move To In-Battle' button.
		/// </summary>
		[SerializeField]
        private BattleActionItem_Button moveToInBattleButton = null;

		/// <summary>
		/// The component that display the 'Attack Unit' button.
		/// </summary>
		[SerializeField]
        private BattleActionItem_Button attackUnitButton = null;

		/// <summary>
		/// The component that display the 'Skip One Round' button.
		/// </summary>
		[SerializeField]
        private BattleActionItem_Button skipOneRoundButton = null;

		/// <summary>
		/// The battle army screen this panel belongs to.
		/// </summary>
		private IBattleArmyScreen battleArmyScreen = null;

		/// <summary>
		/// Track the post order 'skipOneRoundButtonOrderTicket'.
		/// </summary>
		private PostOrderTicket skipOneRoundButtonOrderTicket = null;

		#endregion

		#region Methods

		/// <summary>
		/// Wires the three buttons and binds each to its action type. This must be paired with
		/// PreUnload, which removes the same handlers and unbinds the buttons.
		/// </summary>
		public void PostLoad(IBattleArmyScreen battleArmyScreen)
        {
			this.battleArmyScreen = battleArmyScreen;

			// Buttons
			this.moveToInBattleButton.LeftClick += this.MoveToInBattleButton_LeftClick;
			this.attackUnitButton.LeftClick += this.AttackUnitButton_LeftClick;
			this.skipOneRoundButton.LeftClick += this.SkipOneRoundButton_LeftClick;

			// Bind actions buttons
			this.moveToInBattleButton.Bind(UIBattleActionsType.MoveToInBattle, ActionItemTooltipAutoFill.All, UIBattleActionsFailureFlags.NoFailure, UnitManagementPanel_BattleUnitActions.DefaultHidingFailureFlags);
			this.attackUnitButton.Bind(UIBattleActionsType.AttackUnit, ActionItemTooltipAutoFill.All, UIBattleActionsFailureFlags.NoFailure, UnitManagementPanel_BattleUnitActions.DefaultHidingFailureFlags);
			this.skipOneRoundButton.Bind(UIBattleActionsType.SkipOneRound, ActionItemTooltipAutoFill.All, UIBattleActionsFailureFlags.NoFailure, UnitManagementPanel_BattleUnitActions.DefaultHidingFailureFlags);
		}

		public void PreUnload()
        {
			this.battleArmyScreen = null;

			// Buttons
			this.moveToInBattleButton.LeftClick -= this.MoveToInBattleButton_LeftClick;
			this.attackUnitButton.LeftClick -= this.AttackUnitButton_LeftClick;
			this.skipOneRoundButton.LeftClick -= this.SkipOneRoundButton_LeftClick;

			// Unbind actions buttons
			this.moveToInBattleButton.Unbind();
			this.attackUnitButton.Unbind();
			this.skipOneRoundButton.Unbind();
		}

		public void Refresh(PresentationBattle presentationBattle, ref BattleReportUnitInfo selectedUnitInfo)
        {
			// Battle Unit Flags
			BattleUnitActionFlags battleUnitCurrentFlags = BattleUnitActionFlags.None;

			// Without a battle unit cursor the flags stay None, so neither button shows activation
			// feedback.
			if (Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor battleCursor == true)
            {
				battleUnitCurrentFlags = battleCursor.GetCurrentMode();
			}

			// Attack Unit Button
			this.RefreshBattleUnitActionButton(this.attackUnitButton, presentationBattle, ref selectedUnitInfo, UIBattleActionsType.AttackUnit);
			this.RefreshAttackUnitButtonTooltip();

			// Feedback shows only when the cursor is already in attack mode and the button is
			// interactive, so a disabled button never looks active.
			bool isActiveAttackUnit = battleUnitCurrentFlags == BattleUnitActionFlags.AttackUnit && this.attackUnitButton.UITransform.InteractiveSelf;
			// The activation feedback appendix is optional on the button, so a missing one is
			// skipped.
			this.attackUnitButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isActiveAttackUnit);

			// Move To Battle Button
			this.RefreshBattleUnitActionButton(this.moveToInBattleButton, presentationBattle, ref selectedUnitInfo, UIBattleActionsType.MoveToInBattle);
			this.RefreshMoveToInBattleButtonTooltip();

			// Same rule as attack: the cursor must be in MoveToCombat mode and the button must be
			// interactive.
			bool isActiveMoveToBattle = battleUnitCurrentFlags == BattleUnitActionFlags.MoveToCombat && this.moveToInBattleButton.UITransform.InteractiveSelf;
			this.moveToInBattleButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isActiveMoveToBattle);

			// Skip One Round Button
			this.RefreshBattleUnitActionButton(this.skipOneRoundButton, presentationBattle, ref selectedUnitInfo, UIBattleActionsType.SkipOneRound);
		}

		/// <summary>
		/// Refreshes the tooltips whose input symbols depend on the current input device.
		/// </summary>
		void IUIInputDeviceDependent.OnInputDeviceChanged()
		{
			this.RefreshAttackUnitButtonTooltip();
			this.RefreshMoveToInBattleButtonTooltip();
		}

		/// <summary>
		/// Collects the failure flags for one action and applies them to its button.
		/// OtherEmpireTurn is the hiding flag bound in PostLoad, so it can hide the button instead
		/// of showing it disabled.
		/// </summary>
		private void RefreshBattleUnitActionButton(BattleActionItem_Button battleActionButton, PresentationBattle presentationBattle, ref BattleReportUnitInfo battleReportUnitInfo, UIBattleActionsType uiBattleActionsType)
        {
			UIBattleActionsFailureFlags battleActionFailures = UIBattleActionsFailureFlags.NoFailure;

			BattleActionsUtils.FillBattleUnitActionFailureFlags(presentationBattle, ref battleReportUnitInfo, uiBattleActionsType, ref battleActionFailures);

			// When the button ends up hidden, its interactivity and failure list are left
			// untouched.
			if (battleActionButton.UpdateVisibility(battleActionFailures) == false)
            {
				return;
            }

			// Any failure flag at all makes the button non-interactive, and the flags stay on it
			// for the tooltip.
			battleActionButton.SetInteractive(battleActionFailures == UIBattleActionsFailureFlags.NoFailure);
			battleActionButton.SetFailures(battleActionFailures);
		}

		private void RefreshAttackUnitButtonTooltip()
        {
			// The description embeds input symbols, so it is rebuilt here and again on every input
			// device change.
			this.attackUnitButton.TooltipTarget.Description = TextUtils.Localize("%UIBattleActionsTypeAttackUnitDescription", InputUtils.GetActivateOrSelectSymbol(), InputUtils.GetArmyShortcutActionSymbol());
			this.attackUnitButton.GetTooltip().OnContentChanged();
		}

		private void RefreshMoveToInBattleButtonTooltip()
        {
			this.moveToInBattleButton.TooltipTarget.Description = TextUtils.Localize("%UIBattleActionsTypeUnitMoveToDescription", InputUtils.GetActivateOrSelectSymbol(), InputUtils.GetArmyShortcutActionSymbol());
			this.moveToInBattleButton.GetTooltip().OnContentChanged();
		}

		/// <summary>
		/// Moves selection and camera to the next deployed idle unit of the selected contender. It
		/// does nothing when that contender has no idle units or none is found after the current
		/// one.
		/// </summary>
		private void SelectAndZoomToNextIdleUnit()
		{
			ref PresentationBattleContender battleContender = ref this.battleArmyScreen.BattleScreen.GetSelectedPresentationBattleContender();

			if (battleContender.GetNumberOfIdleUnits() <= 0)
            {
				return;
            }

			int battleUnitIndex = this.GetNextIdleUnitIndex(battleContender.Units);

			if (battleUnitIndex < 0)
            {
				return;
            }

			PresentationBattleUnit battleUnit = battleContender.Units[battleUnitIndex];
			// An existing battle unit cursor keeps its state and only changes unit. Otherwise a
			// battle report unit cursor is created for the unit.
			BattleUnitCursor battleUnitCursor = Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;

			if (battleUnitCursor is not null)
            {
				battleUnitCursor.ChangeSelectedBattleUnit(battleUnit);
			}
			else
            {
				Presentation.PresentationCursorController.ChangeToBattleReportUnitCursor(battleUnit);
			}

			// The viewport centre, so the unit ends up in the middle of the screen at the current
			// zoom.
			Vector2 cameraCenter2D = new Vector2(0.5f, 0.5f);

			Presentation.PresentationCameraController.FocusCameraAt(battleUnit.WorldPosition, cameraCenter2D, Presentation.PresentationCameraController.ZoomRatio, 1f);
		}

		/// <summary>
		/// Returns the index of the first deployed idle unit after the currently selected one, or
		/// -1. For example, with 5 units and the current unit at index 2, indices 3 and 4 are
		/// scanned. If the current unit is at index 4, the scan restarts at 0.
		/// </summary>
		private int GetNextIdleUnitIndex(List<PresentationBattleUnit> units)
        {
			// Get units count
			int unitsCount = units?.Count ?? 0;

			// A null or empty list yields -1.
			if (unitsCount <= 0)
            {
				return -1;
            }

			// Get current battle unit
			PresentationBattleUnit currentBattleUnit = null;
			BattleUnitCursor battleUnitCursor = Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;

			if (battleUnitCursor is not null)
            {
				currentBattleUnit = battleUnitCursor.BattleUnit;
			}

			// Find battle unit index
			int initialBattleUnitIndex = 0;

			// A guid of 0 or less is treated as no selection, leaving the start index at 0.
			if (currentBattleUnit != null && currentBattleUnit.SimulationEntityGuid > 0)
            {
				for (int i = 0; i < unitsCount; i++)
                {
					PresentationBattleUnit battleUnit = units[i];

					// Units are matched by simulation guid rather than by reference, and null
					// entries are skipped.
					if (battleUnit != null && currentBattleUnit.SimulationEntityGuid == battleUnit.SimulationEntityGuid)
                    {
						initialBattleUnitIndex = i;
						break;
                    }
                }
			}

			// Find next idle battle unit starting from the initial battle unit index
			for (int j = initialBattleUnitIndex >= unitsCount - 1 ? 0 : initialBattleUnitIndex + 1; j < unitsCount; j++)
            {
				PresentationBattleUnit battleUnit = units[j];

				// Null entries are skipped, and only deployed units that are still idle qualify.
				if (battleUnit != null && battleUnit.BattleUnitInfoRef.IsDeployedAndIdle == true)
                {
					return j;
                }
			}

			return -1;
		}

		#endregion

		#region User Input

		/// <summary>
		/// Action on the 'Move To In-Battle' button left click.
		/// </summary>
		private void MoveToInBattleButton_LeftClick()
        {
			if (Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor battleUnitCursor == true)
            {
				battleUnitCursor.SetMovementMode();
			}
		}

		/// <summary>
		/// Action on the 'Attack Unit' button left click.
		/// </summary>
		private void AttackUnitButton_LeftClick()
        {
			if (Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor battleUnitCursor == true)
            {
				battleUnitCursor.SetAttackMode();
			}
		}

		/// <summary>
		/// Action on the 'Skip One Round' button left click.
		/// </summary>
		private void SkipOneRoundButton_LeftClick()
        {
			// Skip needs a selected unit, because the order is posted on behalf of that unit's
			// empire.
			if (Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor battleUnitCursor && battleUnitCursor.BattleUnit != null)
            {
				PresentationBattleUnit selectedBattleUnit = battleUnitCursor.BattleUnit;

				// Translate the battle unit action to order
				Order order = new OrderBattleEndUnitRound(battleUnitCursor.BattleGuid, battleUnitCursor.BattleUnitGuid, true);

				// Post the order with a ticket
				this.skipOneRoundButtonOrderTicket = SandboxManager.PostAndTrackOrder(order, selectedBattleUnit.EmpireIndex);

				// Attach the callbacks
				this.skipOneRoundButtonOrderTicket.UponCompletion(this.OrderBattleEndUnitRound_UponCompletion);
				// Every outcome clears the ticket. Only completion moves on to the next idle unit.
				this.skipOneRoundButtonOrderTicket.UponCancel(this.OrderBattleEndUnitRound_UponCancel);
				this.skipOneRoundButtonOrderTicket.UponException(this.OrderBattleEndUnitRound_UponException);
			}
		}

		/// <summary>
		/// On order execution completion.
		/// </summary>
		private void OrderBattleEndUnitRound_UponCompletion()
        {
			// Release the ticket
			this.skipOneRoundButtonOrderTicket = null;

			// Send information/command to meta-screen
			this.SelectAndZoomToNextIdleUnit();
		}

		/// <summary>
		/// On order execution cancel.
		/// </summary>
		private void OrderBattleEndUnitRound_UponCancel()
        {
			// A cancelled skip leaves the selection where it is.
			this.skipOneRoundButtonOrderTicket = null;
		}

		/// <summary>
		/// On order execution exception.
		/// </summary>
		private void OrderBattleEndUnitRound_UponException(Exception exception)
        {
			this.skipOneRoundButtonOrderTicket = null;

			// A failed skip is only logged, and the selection does not move.
			Diagnostics.LogException(exception);
		}

		#endregion
	}
}
