/*
 * Shows which battle contender's army is on screen and lets the player step between contenders.
 * PostLoad wires the previous/next buttons and their tooltips, and PreUnload undoes that wiring.
 * On each Refresh, the panel rebinds its title, portrait and gradient only when the contender's
 * empire index differs from the one it holds. It then updates the diplomatic portrait, the "n of
 * m" label, and the enabled state of both buttons. The buttons change the selection by asking the
 * battle screen to select the neighbouring contender's empire index.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI;

public class BattleArmyScreen_HeaderPanel : UIComponent
{
	[Header("Header")]
	[SerializeField]
	private UILabel headerTitle;

	[SerializeField]
	private UIAbstractImage currentContenderBackground;

	[SerializeField]
	private UIButton previousContenderButton;

	[SerializeField]
	private UITooltip previousContenderButtonTooltip;

	[SerializeField]
	private UIButton nextContenderButton;

	[SerializeField]
	private UITooltip nextContenderButtonTooltip;

	[SerializeField]
	private UILabel currentContenderLabel;

	[SerializeField]
	private BattleDiplomaticPortrait currentContenderPortrait;

	private IBattleArmyScreen battleArmyScreen;

	/// <summary>
	/// -1 means no contender is bound, so the first Refresh after Unbind rebinds for any
	/// non-negative empire index.
	/// </summary>
	private int currentContenderEmpireIndex = -1;

	/// <summary>
	/// Kept as fields because the tooltips are bound to these exact objects in PostLoad, and
	/// RefreshContenderButton later rewrites their Failures in place.
	/// </summary>
	private TitleAndDescription previousContenderButtonTooltipTarget = new TitleAndDescription();

	private TitleAndDescription nextContenderButtonTooltipTarget = new TitleAndDescription();

	public void PostLoad(IBattleArmyScreen battleArmyScreen)
	{
		this.battleArmyScreen = battleArmyScreen;
		previousContenderButton.LeftClick += PreviousContenderButton_LeftClick;
		nextContenderButton.LeftClick += NextContenderButton_LeftClick;
		previousContenderButtonTooltipTarget.Description = "%BattleArmyScreenPreviousContenderButtonDescription";
		nextContenderButtonTooltipTarget.Description = "%BattleArmyScreenNextContenderButtonDescription";
		previousContenderButtonTooltip.Bind(TooltipUtils.TitleAndDescription, previousContenderButtonTooltipTarget);
		nextContenderButtonTooltip.Bind(TooltipUtils.TitleAndDescription, nextContenderButtonTooltipTarget);
	}

	/// <summary>
	/// Mirrors PostLoad step for step; skipping it would leave the click handlers subscribed a
	/// second time after the next PostLoad.
	/// </summary>
	public void PreUnload()
	{
		battleArmyScreen = null;
		previousContenderButton.LeftClick -= PreviousContenderButton_LeftClick;
		nextContenderButton.LeftClick -= NextContenderButton_LeftClick;
		previousContenderButtonTooltip.Unbind();
		nextContenderButtonTooltip.Unbind();
		previousContenderButtonTooltipTarget.Clear();
		nextContenderButtonTooltipTarget.Clear();
	}

	/// <summary>
	/// The header title depends on whether the contender is the local empire. The index is stored
	/// last so that Refresh treats this contender as bound.
	/// </summary>
	public void Bind(int empireIndex, ArmyFlags armyFlags)
	{
		bool isLocalEmpire = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == empireIndex;
		headerTitle.Text = (isLocalEmpire ? "%BattleArmyScreenMyBattleManagementTitle" : "%BattleArmyScreenTheirBattleManagementTitle");
		currentContenderPortrait.Bind(empireIndex, armyFlags);
		currentContenderPortrait.UITransform.VisibleSelf = true;
		Utils.GameUtils.FillEmpireGradient(empireIndex, currentContenderBackground.Gradient, useGreyscale: false);
		currentContenderEmpireIndex = empireIndex;
	}

	public void Unbind()
	{
		currentContenderPortrait.Unbind();
		currentContenderPortrait.UITransform.VisibleSelf = false;
		currentContenderEmpireIndex = -1;
	}

	/// <summary>
	/// Example: with 3 contenders and selected index 0, the label reads FormatRatio(1, 3), the
	/// previous button is disabled because index -1 is out of range, and the next button stays
	/// enabled.
	/// </summary>
	public void Refresh(PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender)
	{
		if (currentContenderEmpireIndex != presentationBattleContender.EmpireIndex)
		{
			Unbind();
			// Only Attacker and Defender map to army flags. Any other role logs and returns after
			// Unbind has already run, which leaves the panel empty and the label and buttons
			// unrefreshed.
			ArmyFlags armyFlags = (ArmyFlags)0;
			if (presentationBattleContender.Role == BattleGroupRoleType.Attacker)
			{
				armyFlags = presentationBattle.Attacker.ArmyFlags;
			}
			else if (presentationBattleContender.Role == BattleGroupRoleType.Defender)
			{
				armyFlags = presentationBattle.Defender.ArmyFlags;
			}
			else
			{
				Diagnostics.LogError("BattleGroupRoleType: '" + presentationBattleContender.Role.ToString() + "' is not handled correctly!");
				return;
			}
			Bind(presentationBattleContender.EmpireIndex, armyFlags);
		}
		RefreshCurrentContenderPortrait();
		int contenderCount = presentationBattle.Contenders?.Length ?? 0;
		currentContenderLabel.Text = Utils.FormatUtils.FormatRatio(battleArmyScreen.BattleScreen.SelectedBattleContenderIndex + 1, contenderCount);
		RefreshContenderButton(presentationBattle, previousContenderButton, previousContenderButtonTooltipTarget, -1);
		RefreshContenderButton(presentationBattle, nextContenderButton, nextContenderButtonTooltipTarget, 1);
	}

	/// <summary>
	/// Only major empires other than the local one get a diplomatic state. It is read from the
	/// local empire's relation summaries, indexed by the contender's empire index.
	/// </summary>
	private void RefreshCurrentContenderPortrait()
	{
		ref readonly LocalEmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;
		if (Utils.GameUtils.IsMajorEmpire(currentContenderEmpireIndex))
		{
			if (localEmpireInfo.EmpireIndex != currentContenderEmpireIndex)
			{
				currentContenderPortrait.RefreshDiplomaticState(ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[currentContenderEmpireIndex]);
			}
		}
	}

	/// <summary>
	/// Disables the button when its neighbour is out of range and puts the matching failure into
	/// the tooltip, so the disabled state comes with its reason.
	/// </summary>
	private void RefreshContenderButton(PresentationBattle presentationBattle, UIButton button, TitleAndDescription tooltipTarget, int delta)
	{
		UIFailureFlags failures = UIFailureFlags.None;
		if (GetNextContenderEmpireIndex(presentationBattle, delta) < 0)
		{
			failures |= ((delta > 0) ? UIFailureFlags.BattleArmyScreenNextContenderButton_OutOfRange : UIFailureFlags.BattleArmyScreenPreviousContenderButton_OutOfRange);
		}
		button.UITransform.InteractiveSelf = failures == UIFailureFlags.None;
		tooltipTarget.Failures = FailureUtils.GenerateFailures(failures).Translate();
	}

	/// <summary>
	/// Returns the empire index of the contender at the selected index plus delta, or -1 when out
	/// of range. Example: 2 contenders, selected index 1 and delta +1 give 2 &gt;= 2, so the result
	/// is -1. A null Contenders array counts as 0, so every delta returns -1.
	/// </summary>
	private int GetNextContenderEmpireIndex(PresentationBattle presentationBattle, int delta)
	{
		int contenderCount = presentationBattle.Contenders?.Length ?? 0;
		int contenderIndex = battleArmyScreen.BattleScreen.SelectedBattleContenderIndex + delta;
		if (contenderIndex < 0)
		{
			return -1;
		}
		if (contenderIndex >= contenderCount)
		{
			return -1;
		}
		return presentationBattle.Contenders.Data[contenderIndex].EmpireIndex;
	}

	/// <summary>
	/// Recomputed at click time from the screen's current battle. What is passed is an empire
	/// index, not a contender index.
	/// </summary>
	private void PreviousContenderButton_LeftClick(IUIButton button)
	{
		int nextContenderEmpireIndex = GetNextContenderEmpireIndex(battleArmyScreen.BattleScreen.PresentationBattle, -1);
		battleArmyScreen.BattleScreen.SelectBattleContender(nextContenderEmpireIndex);
	}

	private void NextContenderButton_LeftClick(IUIButton button)
	{
		int nextContenderEmpireIndex = GetNextContenderEmpireIndex(battleArmyScreen.BattleScreen.PresentationBattle, 1);
		battleArmyScreen.BattleScreen.SelectBattleContender(nextContenderEmpireIndex);
	}
}
