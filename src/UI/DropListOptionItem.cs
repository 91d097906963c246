/*
 * Shows a game option as a drop list with one entry per option state, and writes the picked state
 * back through the option client. Bind hands the states to the drop list and subscribes to
 * selection changes. Load sets how each entry is filled, and Refresh selects the current state and
 * enables only the entries whose state visibility is valid. Entry labels and tooltips are
 * localization keys built from the option name cached at Bind, so entries must be filled while the
 * item is bound. Unbind reverses Bind and clears the cached name.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Options;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using System.Collections.Generic;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
  public partial class DropListOptionItem : OptionItem
  {
    [UnityEngine.SerializeField]
    private UIDropList dropList = null;

    private IGameOptionsService gameOptionsService;
    private string optionName = string.Empty;
    private List<int> invalidErasIndexes = new List<int>();

    public override void Bind(IGameOption option, OptionUIMapper optionUiMapper, IGameOptionClient optionUser)
    {
      base.Bind(option, optionUiMapper, optionUser);
      gameOptionsService = Services.GetService<IGameOptionsService>();

      // With no states the drop list is unbound and no selection handler is attached, so the list
      // stays empty and nothing is ever written.
      if (option.StatesCount == 0)
      {
        Diagnostics.LogWarning("The OptionDefinition '{0}' doesn't have any state", option.OptionDefinition.Name);
        dropList.Unbind();
        return;
      }

      optionName = option.OptionDefinition.Name.ToString();

      dropList.Bind(option.OptionDefinition.States);
      dropList.SelectionChange += this.DropList_SelectionChange;
    }

    public override void Unbind()
    {
      this.dropList.SelectionChange -= this.DropList_SelectionChange;
      this.dropList.Unbind();

      optionName = string.Empty;
      gameOptionsService = null;

      invalidErasIndexes.Clear();
      base.Unbind();
    }

    public override void Refresh(bool isReadonly = false)
    {
      base.Refresh(isReadonly);
      this.dropList.SelectEntry(this.GameOption.CurrentState, true, true);

      int stateCount = GameOption.StatesCount;
      // Each index is both a state index and a drop list entry index, as DropList_SelectionChange
      // also relies on when it reads States[selectedIndex].
      for (int index = 0; index < stateCount; index++)
      {
        OptionVisibilityState optionState = GameOption.GetStateVisibility(index);
        this.dropList.EnableIndex(index, VisibilityHelper.IsValid(optionState));
      }
    }

    protected override void Load()
    {
      this.dropList.LoadIfNecessary();

      base.Load();
      this.dropList.Configure(this.BindDropListItem, this.UnbindDropListItem);
    }

    /// <summary>
    /// The state picked in the list becomes the value of the option, through its client.
    /// </summary>
    private void DropList_SelectionChange(IUIDropList dropList, int selectedIndex)
    {
      // Indexes outside 0 to StatesCount - 1 are dropped without a warning. An index inside the
      // range writes the Value of that state from the definition.
      if (selectedIndex < 0 || selectedIndex >= this.GameOption.StatesCount)
      {
        return;
      }
      this.optionClient.SetGameOption(this.GameOption, this.GameOption.OptionDefinition.States[selectedIndex].Value);
    }

    private void BindDropListItem(UITransform item, object entry)
    {
      DropListItemText dropListItem = item.GetComponent<DropListItemText>();
      OptionState optionState = (OptionState)entry;

      // The keys join the option name and the state value with no separator: option "Speed" with
      // state value "Fast" gives "%SpeedFastTitle" and "%SpeedFastDescription".
      string optionValue = optionName + optionState.Value;
      dropListItem.Label.Text = string.Format("%{0}Title", optionValue);
      // The tooltip is optional on the entry prefab, so it is checked here and again when the
      // entry is unbound.
      if (dropListItem.Tooltip != null)
      {
        dropListItem.Tooltip.Message = string.Format("%{0}Description", optionValue);
      }
    }

    private void UnbindDropListItem(UITransform item)
    {
      DropListItemText dropListItem = item.GetComponent<DropListItemText>();
      // Clears what BindDropListItem wrote, so the entry carries no text after it is unbound.
      dropListItem.Label.Text = string.Empty;
      if (dropListItem.Tooltip != null)
      {
        dropListItem.Tooltip.Message = string.Empty;
      }
    }
  }
}
