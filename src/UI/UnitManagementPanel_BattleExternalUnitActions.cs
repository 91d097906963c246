/*
 * Shows the bombard, air strike and missile strike buttons for a battle's external support.
 * PostLoad wires the click handlers and binds each button to its action type with hiding flags,
 * and PreUnload undoes both. Refresh does nothing unless the support is valid for the local
 * empire; otherwise it sets each button's visibility from its failure flags and, if the button is
 * visible, its activation feedback, interactivity and failures. Every click asks the battle army
 * screen to switch to the external support cursor for the collection currently selected in the
 * external support snapshot.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class UnitManagementPanel_BattleExternalUnitActions : UIComponent
	{
		/// <summary>
		/// Part1 flags are combined, then cast to the full army flag type; this and the squadron
		/// set are passed to Bind as the hiding flags.
		/// </summary>
		private static readonly ArmyActionFailureFlags DefaultHidingFailureFlags = (ArmyActionFailureFlags)(ArmyActionFailureFlags_Part1.InvalidDestination | ArmyActionFailureFlags_Part1.TrespassingRules);

		private static readonly SquadronActionFailureFlags DefaultHidingFailureFlagsSquadron = SquadronActionFailureFlags.InvalidDestination | SquadronActionFailureFlags.Docking;

		[SerializeField]
		private ArmyActionItem_Button bombardButton;

		[SerializeField]
		private SquadronActionItem_Button airStrikeButton;

		[SerializeField]
		private SquadronActionItem_Button missileStrikeButton;

		private IBattleArmyScreen battleArmyScreen;

		public void PostLoad(IBattleArmyScreen battleArmyScreen)
		{
			this.battleArmyScreen = battleArmyScreen;
			bombardButton.LeftClick += BombardButton_LeftClick;
			airStrikeButton.LeftClick += AirStrikeButton_LeftClick;
			missileStrikeButton.LeftClick += MissileStrikeButton_LeftClick;
			bombardButton.Bind(ArmyActionType.Bombard, ActionItemTooltipAutoFill.All, default(ArmyActionFailureFlags), DefaultHidingFailureFlags);
			airStrikeButton.Bind(SquadronActionType.AirStrike, ActionItemTooltipAutoFill.All, (SquadronActionFailureFlags)0, DefaultHidingFailureFlagsSquadron);
			missileStrikeButton.Bind(SquadronActionType.MissileStrike, ActionItemTooltipAutoFill.All, (SquadronActionFailureFlags)0, DefaultHidingFailureFlagsSquadron);
		}

		public void PreUnload()
		{
			bombardButton.LeftClick -= BombardButton_LeftClick;
			airStrikeButton.LeftClick -= AirStrikeButton_LeftClick;
			missileStrikeButton.LeftClick -= MissileStrikeButton_LeftClick;
			bombardButton.Unbind();
			airStrikeButton.Unbind();
			missileStrikeButton.Unbind();
			this.battleArmyScreen = null;
		}

		public void Refresh(BattleExternalSupportSnapshot.Data externalSupportData, ref BattleExternalSupport battleExternalSupport)
		{
			// When the support is not valid for the local empire, the buttons keep whatever state
			// they had.
			if (battleExternalSupport.IsValidForEmpire((int)Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex))
			{
				// A single selection check is shared by all three buttons.
				bool isSelected = battleArmyScreen.IsExternalEntitySelected(externalSupportData.SelectedCollectionGUID);
				RefreshArmyActionButton(bombardButton, ref battleExternalSupport.BombardAction, isSelected);
				RefreshSquadronActionButton(airStrikeButton, ref battleExternalSupport.AirStrikeAction, isSelected);
				RefreshSquadronActionButton(missileStrikeButton, ref battleExternalSupport.MissileStrikeAction, isSelected);
			}
		}

		/// <summary>
		/// Stops after UpdateVisibility if it returns false; the activation feedback appendix is
		/// optional, and the button is interactive only when no failure flag is set.
		/// </summary>
		private void RefreshArmyActionButton(ArmyActionItem_Button button, ref ArmyActionInfo armyActionInfo, bool isSelected)
		{
			if (!button.UpdateVisibility(armyActionInfo.ArmyAction, armyActionInfo.FailureFlags, ref armyActionInfo.ActionUnlockInfo))
			{
				return;
			}
			button.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isSelected);
			button.SetInteractive(armyActionInfo.FailureFlags == ArmyActionFailureFlags.None);
			button.SetFailures(ref armyActionInfo.FailureFlags);
		}

		/// <summary>
		/// Same steps as the army version, except that visibility depends only on the squadron
		/// failure flags and no unlock info is passed.
		/// </summary>
		private void RefreshSquadronActionButton(SquadronActionItem_Button button, ref SquadronActionInfo squadronActionInfo, bool isSelected)
		{
			if (!button.UpdateVisibility(squadronActionInfo.FailureFlags))
			{
				return;
			}
			button.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isSelected);
			button.SetInteractive(squadronActionInfo.FailureFlags == (SquadronActionFailureFlags)0);
			button.SetFailures(squadronActionInfo.FailureFlags);
		}

		/// <summary>
		/// The three click handlers are identical and read the selected collection from the
		/// snapshot's presentation data, not from the data given to Refresh.
		/// </summary>
		private void BombardButton_LeftClick()
		{
			battleArmyScreen.ChangeToBattleExternalSupportCursorIfNecessary(Snapshots.BattleExternalSupportSnapshot.PresentationData.SelectedCollectionGUID);
		}

		private void AirStrikeButton_LeftClick()
		{
			battleArmyScreen.ChangeToBattleExternalSupportCursorIfNecessary(Snapshots.BattleExternalSupportSnapshot.PresentationData.SelectedCollectionGUID);
		}

		private void MissileStrikeButton_LeftClick()
		{
			battleArmyScreen.ChangeToBattleExternalSupportCursorIfNecessary(Snapshots.BattleExternalSupportSnapshot.PresentationData.SelectedCollectionGUID);
		}
	}
}
