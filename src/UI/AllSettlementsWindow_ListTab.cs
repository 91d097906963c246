/*
 * A tab for one settlement list mode. Bind stores the mode, sets the title and tooltip text from
 * the enum's UI mapper with error-text fallbacks, and applies First or Last style tags by
 * position. RefreshCount shows the mode's count, and SetState sets the toggle from outside. Any
 * toggle switch raises Switch with the stored mode, and Mode.Count marks an unbound tab.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class AllSettlementsWindow_ListTab : UIComponent
  {
    /// <summary>
    /// Count is used as the "no mode" value. It is the starting value and the one Unbind restores.
    /// </summary>
    private AllSettlementsWindow_SettlementsList.Mode mode = AllSettlementsWindow_SettlementsList.Mode.Count;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel count;
    [SerializeField]
    private StyleAdditionalTagListeners styleTagsListeners;
    [SerializeField]
    private UIToggle toggle;
    [SerializeField]
    private UITooltip tooltip;

    /// <summary>
    /// Raised with this tab's mode on every toggle switch, whether it turns on or off. The new
    /// toggle state is not passed on.
    /// </summary>
    public event Action<AllSettlementsWindow_SettlementsList.Mode> Switch;

    public AllSettlementsWindow_SettlementsList.Mode Mode
    {
      get
      {
        return this.mode;
      }
    }

    public void Bind(AllSettlementsWindow_SettlementsList.Mode mode, bool isFirst, bool isLast)
    {
      this.mode = mode;
      UIMapper forEnumValue = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((Enum) mode);
      UILabel titleLabel = this.title;
      string title = forEnumValue != null ? forEnumValue.Title : (string) null;
      if (title == null)
        title = mode.ToString().ErrorText();
      titleLabel.Text = title;
      UITooltip tabTooltip = this.tooltip;
      string description = forEnumValue != null ? forEnumValue.Description : (string) null;
      if (description == null)
        description = ("Missing UIMapper 'AllSettlementsMode" + mode.ToString() + "'").ErrorText();
      tabTooltip.Message = description;
      // Tags from an earlier Bind are cleared first, then applied once after First and Last are
      // added. A tab that is both first and last gets both tags.
      this.styleTagsListeners.ClearTags(false, false);
      if (isFirst)
        this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.First, false, false);
      if (isLast)
        this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Last, false, false);
      this.styleTagsListeners.ApplyTags(true);
    }

    public void Unbind()
    {
      this.mode = AllSettlementsWindow_SettlementsList.Mode.Count;
    }

    public void SetState(bool value)
    {
      this.toggle.State = value;
    }

    public void RefreshCount(int count)
    {
      // For example, a count of 7 is shown as "(7)".
      this.count.Text = string.Format("({0})", (object) count);
    }

    protected override void Load()
    {
      this.toggle.LoadIfNecessary();
      base.Load();
      // Style tags are reloaded after base.Load and released in Unload before base.Unload.
      this.styleTagsListeners.Reload();
      this.toggle.Switch += new Action<IUIToggle, bool>(this.Toggle_Switch);
    }

    protected override void Unload()
    {
      this.toggle.Switch -= new Action<IUIToggle, bool>(this.Toggle_Switch);
      this.styleTagsListeners.Unload();
      base.Unload();
    }

    private void Toggle_Switch(IUIToggle source, bool state)
    {
      // The delegate is copied to a local before invoking, and the null-conditional call skips the
      // event when nothing is subscribed.
      Action<AllSettlementsWindow_SettlementsList.Mode> handler = this.Switch;
      handler?.Invoke(this.mode);
    }
  }
}
