/*
 * Shows a two-state option as one toggle that maps to the strings "True" and "False". Refresh
 * switches the toggle on only when the current value, upper-cased, is "TRUE", so "true" and "True"
 * both count and any other value shows it off. Flipping the toggle writes "True" or "False"
 * through the option client.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Options;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
  public class ToggleOptionItem : OptionItem
  {
    [UnityEngine.SerializeField]
    private UIToggle toggle = null;

    public override void Bind(IGameOption option, OptionUIMapper optionUiMapper, IGameOptionClient optionUser)
    {
      base.Bind(option, optionUiMapper, optionUser);

      if (option.StatesCount == 0)
      {
        Diagnostics.LogWarning("The OptionDefinition '{0}' doesn't have any state", option.OptionDefinition.Name);
        return;
      }

      // An option without exactly two states leaves the toggle without a handler: it still shows a
      // state, but its flips are not written.
      if (option.OptionDefinition.States.Length != 2)
      {
        Diagnostics.LogWarning("Trying to show the OptionDefinition '{0}' as a toggle, but it has {1} states instead of 2.",
            option.OptionDefinition.Name, option.StatesCount);
        return;
      }

      this.toggle.Switch += this.Toggle_Switch;
    }

    public override void Unbind()
    {
      this.toggle.Switch -= this.Toggle_Switch;

      base.Unbind();
    }

    public override void Refresh(bool isReadonly = false)
    {
      base.Refresh(isReadonly: false);
      this.toggle.State = this.GameOption.CurrentValue.ToUpper() == "TRUE";
    }

    private void Toggle_Switch(IUIToggle uiToggle, bool state)
    {
      this.optionClient.SetGameOption(this.GameOption, state ? "True" : "False");
    }
  }
}
