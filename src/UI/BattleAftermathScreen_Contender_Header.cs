/*
 * Builds the header for the contender being shown. It sets the title and advice texts, an empire
 * portrait on the empire's colour gradient, an "n / total" position label, and previous and next
 * buttons that step through the battle's contenders. Contenders share one index across both sides,
 * with attackers first and then defenders. The selected contender comes from the
 * IBattleAftermathScreen given in PostLoad. Refresh rebinds whenever the contender's empire
 * differs from the stored empireIndex. The button clicks find the battle's notification by the
 * screen's last battle GUID and ask the screen to select the neighbouring contender.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class BattleAftermathScreen_Contender_Header : UIComponent
  {
    /// <summary>
    /// Empire shown by the header, or -1 when unbound. Refresh compares it with the incoming
    /// contender to decide whether to rebind.
    /// </summary>
    int empireIndex = -1;

    /// <summary>
    /// Tooltip data for the previous button. Its description is set once in PostLoad, and its
    /// failures are rewritten on each refresh.
    /// </summary>
    TitleAndDescription previousContenderButtonTooltipTarget = new TitleAndDescription();

    TitleAndDescription nextContenderButtonTooltipTarget = new TitleAndDescription();

    #region Serialized Unity Fields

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

    [SerializeField]
    private UILabel adviceLabel;

    #endregion

    private IBattleAftermathScreen battleAftermathScreen;

    public void PostLoad(IBattleAftermathScreen battleAftermathScreen)
    {
      this.battleAftermathScreen = battleAftermathScreen;

      // PreUnload removes these handlers and clears the tooltips set here.
      previousContenderButton.LeftClick += PreviousContenderButton_LeftClick;
      nextContenderButton.LeftClick += NextContenderButton_LeftClick;

      previousContenderButtonTooltipTarget.Description = "%BattleArmyScreenPreviousContenderButtonDescription";
      nextContenderButtonTooltipTarget.Description = "%BattleArmyScreenNextContenderButtonDescription";

      previousContenderButtonTooltip.Bind(TooltipUtils.TitleAndDescription, this.previousContenderButtonTooltipTarget);
      nextContenderButtonTooltip.Bind(TooltipUtils.TitleAndDescription, this.nextContenderButtonTooltipTarget);
    }

    public void PreUnload()
    {
      this.battleAftermathScreen = default(IBattleAftermathScreen);

      previousContenderButton.LeftClick -= PreviousContenderButton_LeftClick;
      nextContenderButton.LeftClick -= NextContenderButton_LeftClick;

      this.previousContenderButtonTooltip.Unbind();
      this.nextContenderButtonTooltip.Unbind();

      this.previousContenderButtonTooltipTarget.Clear();
      this.nextContenderButtonTooltipTarget.Clear();
    }

    public void Bind(int empireIndex, ArmyFlags armyFlags = 0)
    {
      // The "My" texts are used when the contender is the local empire, and the "Their" texts
      // otherwise.
      bool isMyDefense = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == empireIndex;

      this.headerTitle.Text = isMyDefense ? "%BattleAftermathScreenMyContenderHeaderTitle" : "%BattleAftermathScreenTheirContenderHeaderTitle";
      this.adviceLabel.Text = isMyDefense ? "%BattleAftermathScreenMyContenderHeaderAdviceTitle" : "%BattleAftermathScreenTheirContenderHeaderAdviceTitle";

      this.currentContenderPortrait.Bind(empireIndex, armyFlags);
      this.currentContenderPortrait.UITransform.VisibleSelf = true;
      GameUtils.FillEmpireGradient(empireIndex, currentContenderBackground.Gradient);

      this.empireIndex = empireIndex;
    }

    public void Unbind()
    {
      this.currentContenderPortrait.Unbind();
      this.currentContenderPortrait.UITransform.VisibleSelf = false;

      this.empireIndex = -1;
    }

    public void Refresh(ref BattleAftermathInfo battleAftermathInfo, ref BattleContenderAftermathInfo battleContenderAftermathInfo)
    {
      // Rebinding happens only when the contender's empire has changed since the last Bind.
      if (empireIndex != battleContenderAftermathInfo.EmpireIndex)
      {
        Unbind();

        ArmyFlags battleAftermathContenderArmyFlags = 0;

        int indexOfMainParticipant = battleContenderAftermathInfo.IndexOfMainParticipant();
        if (indexOfMainParticipant >= 0)
        {
          battleAftermathContenderArmyFlags = battleContenderAftermathInfo.ParticipantAftermathInfos[indexOfMainParticipant].ArmyFlags;
        }
        else
        {
          // Without a main participant, the method returns after Unbind. The header stays unbound
          // at -1, and the counter and buttons are not updated.
          Diagnostics.LogError($"Couldn't find any main participant for the contender from the empire: '{battleContenderAftermathInfo.EmpireIndex}'");
          return;
        }

        Bind(battleContenderAftermathInfo.EmpireIndex, battleAftermathContenderArmyFlags);
      }

      // The diplomatic state is shown only for a major empire other than the local one. The
      // relation summaries are indexed directly by empire index.
      if (GameUtils.IsMajorEmpire(empireIndex) && Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex != empireIndex)
      {
        this.currentContenderPortrait.RefreshDiplomaticState(ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[empireIndex]);
      }

      int currentContenderIndex = this.GetCurrentContenderIndex(ref battleAftermathInfo);
      // Shows a one-based position. If the selected empire is not found, the index is -1 and the
      // counter shows 0 over the total.
      this.currentContenderLabel.Text = FormatUtils.FormatRatio(currentContenderIndex + 1, battleAftermathInfo.ContendersCount);

      RefreshContenderButton(ref battleAftermathInfo, previousContenderButton, previousContenderButtonTooltipTarget, currentContenderIndex, -1);
      RefreshContenderButton(ref battleAftermathInfo, nextContenderButton, nextContenderButtonTooltipTarget, currentContenderIndex, 1);
    }

    private void RefreshContenderButton(ref BattleAftermathInfo battleAftermathInfo, UIButton button, TitleAndDescription tooltipTarget, int currentContenderIndex, int delta)
    {
      UIFailureFlags buttonFailureFlags = UIFailureFlags.None;

      // A neighbour index below 0 means there is no contender in that direction. The button is
      // made non-interactive, and the matching failure, chosen by the sign of delta, is translated
      // into its tooltip.
      if (GetNextContenderEmpireIndex(ref battleAftermathInfo, currentContenderIndex, delta) < 0)
      {
        buttonFailureFlags |= delta > 0 ? UIFailureFlags.Button_NoNextContender : UIFailureFlags.Button_NoPreviousContender;
      }

      button.UITransform.InteractiveSelf = (buttonFailureFlags == UIFailureFlags.None);
      tooltipTarget.Failures = buttonFailureFlags.GenerateFailures().Translate();
    }

    /// <summary>
    /// Returns the empire index of the contender delta steps from the current one, or -1 when that
    /// index falls outside 0 to ContendersCount - 1. Attackers take the first indices and defenders
    /// the rest. With 2 attackers, index 3 maps to defender entry 1.
    /// </summary>
    private int GetNextContenderEmpireIndex(ref BattleAftermathInfo battleAftermathInfo, int currentContenderIndex, int delta)
    {
      int nextContenderIndex = currentContenderIndex + delta;

      // Cheapest check
      if (nextContenderIndex < 0)
      {
        return -1;
      }

      // More expensive check
      int nbOfContenders = battleAftermathInfo.ContendersCount;
      if (nextContenderIndex >= nbOfContenders)
      {
        return -1;
      }

      int nbOfAttackerContenders = battleAftermathInfo.Attacker.BattleContenderAftermathInfos?.Length ?? 0;

      if (nextContenderIndex >= nbOfAttackerContenders)
      {
        return battleAftermathInfo.Defender.BattleContenderAftermathInfos[nextContenderIndex - nbOfAttackerContenders].EmpireIndex;
      }

      return battleAftermathInfo.Attacker.BattleContenderAftermathInfos[nextContenderIndex].EmpireIndex;
    }

    /// <summary>
    /// Returns the shared index of the screen's selected contender empire. Attackers are searched
    /// first, and defender positions are offset by the attacker count. It returns -1 when neither
    /// side contains that empire.
    /// </summary>
    private int GetCurrentContenderIndex(ref BattleAftermathInfo battleAftermathInfo)
    {
      int result = -1;

      int nbOfAttackerContenders = battleAftermathInfo.Attacker.BattleContenderAftermathInfos?.Length ?? 0;

      for (int i = 0; i < nbOfAttackerContenders; i++)
      {
        if (battleAftermathInfo.Attacker.BattleContenderAftermathInfos[i].EmpireIndex == battleAftermathScreen.SelectedBattleAftermathContenderEmpireIndex)
        {
          return i;
        }
      }

      int nbOfDefenderContenders = battleAftermathInfo.Defender.BattleContenderAftermathInfos?.Length ?? 0;

      for (int i = 0; i < nbOfDefenderContenders; i++)
      {
        if (battleAftermathInfo.Defender.BattleContenderAftermathInfos[i].EmpireIndex == battleAftermathScreen.SelectedBattleAftermathContenderEmpireIndex)
        {
          return i + nbOfAttackerContenders;
        }
      }

      return result;
    }

    private void PreviousContenderButton_LeftClick(IUIButton button)
    {
      // The click reads the aftermath info again from the notification that matches the screen's
      // last battle. It does not keep data from the last Refresh.
      int index = Snapshots.NotificationBannerSnapshot.PresentationData.IndexOfBattleAftermath(battleAftermathScreen.LastBattleGuid);
      ref BattleAftermathInfo battleAftermathInfo = ref (Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[index] as Notification<BattleAftermathNotificationData>).Data.BattleAftermathInfo;
      int currentContenderIndex = GetCurrentContenderIndex(ref battleAftermathInfo);

      int nextContenderEmpireIndex = GetNextContenderEmpireIndex(ref battleAftermathInfo, currentContenderIndex, -1);

      // The button is non-interactive when no previous contender exists, because
      // RefreshContenderButton disables it when the neighbour lookup gives -1.
      this.battleAftermathScreen.SelectBattleAftermathContender(ref battleAftermathInfo, nextContenderEmpireIndex);
    }

    private void NextContenderButton_LeftClick(IUIButton button)
    {
      int index = Snapshots.NotificationBannerSnapshot.PresentationData.IndexOfBattleAftermath(battleAftermathScreen.LastBattleGuid);
      ref BattleAftermathInfo battleAftermathInfo = ref (Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[index] as Notification<BattleAftermathNotificationData>).Data.BattleAftermathInfo;
      int currentContenderIndex = GetCurrentContenderIndex(ref battleAftermathInfo);

      // Same lookup as the previous button, stepping forward by one contender.
      int nextContenderEmpireIndex = GetNextContenderEmpireIndex(ref battleAftermathInfo, currentContenderIndex, 1);

      this.battleAftermathScreen.SelectBattleAftermathContender(ref battleAftermathInfo, nextContenderEmpireIndex);
    }
  }
}
