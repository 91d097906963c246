/*
 * Base for an enum-keyed tab header in out-of-game menus. Bind looks up the value's UI mapper for
 * a localized title and tooltip; without a mapper it uses the enum name and an error tooltip.
 * Refresh writes the title, optionally with an entry count, and sizes the background line to the
 * text. Switching the toggle raises SwitchOn with the bound value, and subclasses supply
 * InvalidData to mark the tab unbound.
 */
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public abstract class OutgameMenusTab<TData> : UIComponent where TData : Enum
  {
    [SerializeField]
    private bool interactiveOnlyIfFilled = true;
    [SerializeField]
    private OutGameTabBackground background;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UITooltip tooltip;
    [SerializeField]
    private UIToggle toggle;
    private TData tab;
    private string localizedTitle;

    public event Action<TData> SwitchOn;

    public TData Tab
    {
        get 
        {
            return this.tab;
        }
    }

    public bool State
    {
      get => this.toggle.State;
      set => this.toggle.State = value;
    }

    public void Bind(TData tab)
    {
      this.tab = tab;
      UIMapper enumUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(tab);
      if ((UnityEngine.Object) enumUiMapper != (UnityEngine.Object) null)
      {
        this.localizedTitle = Utils.TextUtils.Localize(enumUiMapper.Title, false);
        this.tooltip.Message = enumUiMapper.Description;
      }
      else
      {
        this.localizedTitle = tab.ToString();
        this.tooltip.Message = (string) Utils.TextUtils.ErrorText("Missing UIMapper");
      }
    }

    public void Unbind()
    {
      this.tab = this.InvalidData;
    }

    public void Refresh(int numberOfEntries)
    {
      // For example, a title "Maps" with 3 entries reads "Maps (3)".
      this.title.Text = string.Format("{0} ({1})", (object) this.localizedTitle, (object) numberOfEntries);
      this.background.LineWidth = this.title.TextWidthWithMargins;
      this.UITransform.InteractiveSelf = !this.interactiveOnlyIfFilled || numberOfEntries != 0;
    }

    public void Refresh()
    {
      this.title.Text = this.localizedTitle;
      this.background.LineWidth = this.title.TextWidthWithMargins;
      // Without a count, the tab is always interactive.
      this.UITransform.InteractiveSelf = true;
    }

    protected override void Load()
    {
      this.toggle.LoadIfNecessary();
      base.Load();
      this.tab = this.InvalidData;
      this.toggle.Switch += new Action<IUIToggle, bool>(this.Toggle_Switch);
    }

    protected override void Unload()
    {
      this.toggle.Switch -= new Action<IUIToggle, bool>(this.Toggle_Switch);
      base.Unload();
    }

    /// <summary>
    /// Fires on every switch, whatever the state, passing the bound tab value.
    /// </summary>
    private void Toggle_Switch(IUIToggle source, bool state)
    {
      if (this.SwitchOn == null)
        return;
      this.SwitchOn(this.tab);
    }

    protected abstract TData InvalidData { get; }
  }
}
