/*
 * Drives one archetype card with left, balanced-centre and right toggles. Bind sets the title and
 * the side labels and descriptions from enum UI mappers. Refresh sets which toggle is on, whether
 * each side can be clicked, the side tooltips and the style tags, all from CurrentValue and the
 * per-side failure flags. A toggle switch reports its index, cast to PersonaArchetypeValue,
 * through OnItemChanged to the panel.
 */
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using System.Text;
using System;
using UnityEngine;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
  public class ProfilePersonaPanel_ArchetypeCard : UIComponent
  {
    public System.Action<ProfilePersonaPanel_ArchetypeCard, PersonaArchetypeValue> OnItemChanged;
    [Header("Center and background")]
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel modeLabel;
    [SerializeField]
    private UITransform archetypeTogglesTable;
    [SerializeField]
    private UILabel centerLabel;
    [SerializeField]
    private UITooltip[] centerTooltips;
    [SerializeField]
    private StyleAdditionalTagListeners styleTagsListeners;
    [Header("Left side")]
    [SerializeField]
    private UILabel leftLabel;
    [SerializeField]
    private UITooltip[] leftTooltips;
    [SerializeField]
    private StyleAdditionalTagListeners leftStyleTagsListeners;
    [Header("Right side")]
    [SerializeField]
    private UILabel rightLabel;
    [SerializeField]
    private UITooltip[] rightTooltips;
    [SerializeField]
    private StyleAdditionalTagListeners rightStyleTagsListeners;
    private UIToggle[] archetypeToggles;
    private PersonaArchetypeValue currentValue;
    /// <summary>
    /// Unlocalized description keys saved at Bind. Refresh builds the side tooltips from them.
    /// </summary>
    private string leftDescription;
    private string rightDescription;

    /// <summary>
    /// Position of the bound archetype in AvailableArchetypes. It is -1 while the card is unbound.
    /// </summary>
    public int ArchetypeIndex { get; private set; } = -1;

    public void Bind(
      int archetypeIndex,
      ref AvailableArchetype availableArchetype)
    {
      this.ArchetypeIndex = archetypeIndex;
      UIMapper uiMapper;
      // If no mapper exists for the category, the title shows error text with the category name.
      // The side labels and descriptions fall back to error text in the same way.
      if (Utils.DataUtils.EnumUIMappers.TryGetEnumUIMapper((System.Enum) availableArchetype.Category, out uiMapper))
      {
        string title = Utils.TextUtils.Localize(uiMapper.Title, false);
        this.titleLabel.Text = Utils.TextUtils.Localize("%PersonaMenu_ArchetypeCardTitle", title, false);
      }
      else
        this.titleLabel.Text = Utils.TextUtils.ErrorText(availableArchetype.Category.ToString());
      UIMapper leftMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) availableArchetype.LeftValue);
      this.leftLabel.Text = leftMapper?.Title ?? Utils.TextUtils.ErrorText(availableArchetype.LeftValue.ToString());
      this.leftDescription = leftMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper");
      UIMapper rightMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) availableArchetype.RightValue);
      this.rightLabel.Text = rightMapper?.Title ?? Utils.TextUtils.ErrorText(availableArchetype.RightValue.ToString());
      this.rightDescription = rightMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper");
      this.centerLabel.Text = "%PersonaMenu_ArchetypeCardBalancedToggleTitle";
      this.RefreshTooltipGroup(this.centerTooltips, "%ArchetypeNoneDescription");
    }

    public void Unbind()
    {
      this.titleLabel.Text = string.Empty;
      this.modeLabel.Text = string.Empty;
      this.leftLabel.Text = string.Empty;
      this.centerLabel.Text = string.Empty;
      this.rightLabel.Text = string.Empty;
      this.RefreshTooltipGroup(this.leftTooltips, string.Empty);
      this.RefreshTooltipGroup(this.centerTooltips, string.Empty);
      this.RefreshTooltipGroup(this.rightTooltips, string.Empty);
      this.ArchetypeIndex = -1;
    }

    /// <summary>
    /// The toggle whose index equals (int)CurrentValue is switched on and all others are switched
    /// off.
    /// </summary>
    public void Refresh(ref AvailableArchetype availableArchetype)
    {
      this.currentValue = availableArchetype.CurrentValue;
      int index = (int) availableArchetype.CurrentValue;
      // Failure flags are split into two groups: InPersonaIsFull marks the card as out of slots,
      // and any other flag locks that side.
      PersonaElementAvailableFailureFlag outOfSlotsFailure = PersonaElementAvailableFailureFlag.InPersonaIsFull;
      PersonaElementAvailableFailureFlag lockingFailures = ~PersonaElementAvailableFailureFlag.InPersonaIsFull;
      // Either side can trigger the out-of-slots state. For example, LeftFailureFlags equal to
      // InPersonaIsFull alone gives isOutOfSlots true and isLeftLocked false. The left toggle
      // still becomes non-interactive, because any flag at all disables it.
      bool isOutOfSlots = (availableArchetype.LeftFailureFlags & outOfSlotsFailure) != PersonaElementAvailableFailureFlag.None || (availableArchetype.RightFailureFlags & outOfSlotsFailure) != PersonaElementAvailableFailureFlag.None;
      bool isLeftLocked = false;
      bool isRightLocked = false;
      int length = this.archetypeToggles.Length;
      for (int toggleIndex = 0; toggleIndex < length; ++toggleIndex)
      {
        bool isToggleOn = toggleIndex == index;
        this.archetypeToggles[toggleIndex].State = isToggleOn;
        // Only toggles 0 and 2 are handled as the left and right sides. Any other toggle keeps its
        // interactivity and gets no tooltip here.
        if (toggleIndex == 0)
        {
          isLeftLocked = (availableArchetype.LeftFailureFlags & lockingFailures) != PersonaElementAvailableFailureFlag.None;
          this.archetypeToggles[toggleIndex].UITransform.InteractiveSelf = availableArchetype.LeftFailureFlags == PersonaElementAvailableFailureFlag.None;
          this.RefreshTooltipGroup(this.leftTooltips, this.GetTooltipMessage(this.leftDescription, availableArchetype.LeftFailureFlags));
        }
        else if (toggleIndex == 2)
        {
          isRightLocked = (availableArchetype.RightFailureFlags & lockingFailures) != PersonaElementAvailableFailureFlag.None;
          this.archetypeToggles[toggleIndex].UITransform.InteractiveSelf = availableArchetype.RightFailureFlags == PersonaElementAvailableFailureFlag.None;
          this.RefreshTooltipGroup(this.rightTooltips, this.GetTooltipMessage(this.rightDescription, availableArchetype.RightFailureFlags));
        }
      }
      bool isSelected = availableArchetype.CurrentValue != PersonaArchetypeValue.Balanced;
      if (isSelected)
        this.modeLabel.Text = "%PersonaMenu_ArchetypeCardEditedStateLabel";
      else
        this.modeLabel.Text = "%PersonaMenu_ArchetypeCardDefaultStateLabel";
      this.RefreshStyles(isSelected, isOutOfSlots, isLeftLocked, isRightLocked);
    }

    /// <summary>
    /// The toggle order returned by GetComponentsInChildren fixes the mapping from index to
    /// PersonaArchetypeValue, both in Refresh and in ArchetypeToggle_Switch.
    /// </summary>
    protected override void Load()
    {
      base.Load();
      this.archetypeToggles = this.archetypeTogglesTable.GetComponentsInChildren<UIToggle>();
      int length = this.archetypeToggles.Length;
      for (int index = 0; index < length; ++index)
        this.archetypeToggles[index].Switch += new System.Action<IUIToggle, bool>(this.ArchetypeToggle_Switch);
      this.styleTagsListeners.Reload();
      this.leftStyleTagsListeners.Reload();
      this.rightStyleTagsListeners.Reload();
    }

    protected override void Unload()
    {
      this.styleTagsListeners.Unload();
      this.leftStyleTagsListeners.Unload();
      this.rightStyleTagsListeners.Unload();
      int length = this.archetypeToggles.Length;
      for (int index = 0; index < length; ++index)
        this.archetypeToggles[index].Switch -= new System.Action<IUIToggle, bool>(this.ArchetypeToggle_Switch);
      base.Unload();
    }

    /// <summary>
    /// The whole card is styled Locked only when both sides are locked. Each side also gets its own
    /// Locked tag. Every listener is cleared before its tags are added, so tags from an earlier
    /// refresh never remain.
    /// </summary>
    private void RefreshStyles(bool isSelected, bool isOutOfSlots, bool isLeftLocked, bool isRightLocked)
    {
      this.styleTagsListeners.ClearTags(false, false);
      if (isSelected)
        this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Selected, false, false);
      if (isOutOfSlots)
        this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Unavailable, false, false);
      if (isLeftLocked & isRightLocked)
        this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked, false, false);
      this.styleTagsListeners.ApplyTags(false);
      this.leftStyleTagsListeners.ClearTags(false, false);
      this.rightStyleTagsListeners.ClearTags(false, false);
      if (isLeftLocked)
        this.leftStyleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked, false, false);
      if (isRightLocked)
        this.rightStyleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked, false, false);
      this.leftStyleTagsListeners.ApplyTags(false);
      this.rightStyleTagsListeners.ApplyTags(false);
    }

    private void RefreshTooltipGroup(UITooltip[] tooltips, string message)
    {
      int length = tooltips.Length;
      for (int index = 0; index < length; ++index)
        tooltips[index].Message = message;
    }

    /// <summary>
    /// Without any translated failure text, the description key is returned as it is. Otherwise the
    /// localized description is followed by the failures on a new line. The shared StringBuilder is
    /// cleared first, so leftover text from another use is dropped.
    /// </summary>
    private string GetTooltipMessage(
      string descriptionKey,
      PersonaElementAvailableFailureFlag failureFlags)
    {
      string str = ((IFailureWorker) FailureUtils.GenerateFailures<PersonaElementAvailableFailureFlag>(failureFlags)).Translate(true);
      if (string.IsNullOrEmpty(str))
        return descriptionKey;
      Utils.GameUtils.StringBuilder.Clear();
      Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize(descriptionKey, false));
      Utils.GameUtils.StringBuilder.AppendInNewLine(str, "\n");
      return Utils.GameUtils.StringBuilder.ToString();
    }

    /// <summary>
    /// Fires on every switch, whether on or off, with the toggle's index as the new value.
    /// </summary>
    private void ArchetypeToggle_Switch(IUIToggle toggle, bool state)
    {
      int toggleIndex = Array.IndexOf<IUIToggle>(this.archetypeToggles, toggle);
      this.OnItemChanged(this, (PersonaArchetypeValue) toggleIndex);
    }
  }
}
