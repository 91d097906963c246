/*
 * Shows a two-state option as a pair of toggles that act like radio buttons, one for "False" and
 * one for "True". Refresh turns each toggle on by a case-insensitive match against the current
 * value, so a value that is neither leaves both off. Switching either toggle writes its own string
 * through the option client and forces the other toggle off.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Options;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
  public class TogglesOptionItem : OptionItem
  {
    [UnityEngine.SerializeField]
    private UIToggle toggleOff = null;

    [UnityEngine.SerializeField]
    private UIToggle toggleOn = null;

    public override void Bind(IGameOption option, OptionUIMapper optionUiMapper, IGameOptionClient optionUser)
    {
      base.Bind(option, optionUiMapper, optionUser);

      if (option.StatesCount == 0)
      {
        Diagnostics.LogWarning("The OptionDefinition '{0}' doesn't have any state", option.OptionDefinition.Name);
        return;
      }

      // Unless there are exactly two states, both toggles are left without handlers, so switching
      // them writes nothing.
      if (option.OptionDefinition.States.Length != 2)
      {
        Diagnostics.LogWarning("Trying to show the OptionDefinition '{0}' as a toggle, but it has {1} states instead of 2.",
            option.OptionDefinition.Name, option.StatesCount);
        return;
      }

      this.toggleOff.Switch += this.ToggleOff_Switch;
      this.toggleOn.Switch += this.ToggleOn_Switch;
    }

    public override void Unbind()
    {
      this.toggleOff.Switch -= this.ToggleOff_Switch;
      this.toggleOn.Switch -= this.ToggleOn_Switch;

      base.Unbind();
    }

    public override void Refresh(bool isReadonly = false)
    {
      base.Refresh(isReadonly);
      this.toggleOff.State = this.GameOption.CurrentValue.ToUpper() == "FALSE";
      this.toggleOn.State = this.GameOption.CurrentValue.ToUpper() == "TRUE";
    }

    private void ToggleOff_Switch(IUIToggle uiToggle, bool state)
    {
      // The state argument is not read: any switch event on this toggle sets the option to
      // "False".
      this.optionClient.SetGameOption(this.GameOption, "False");
      this.toggleOn.State = false;
    }

    private void ToggleOn_Switch(IUIToggle uiToggle, bool state)
    {
      this.optionClient.SetGameOption(this.GameOption, "True");
      this.toggleOff.State = false;
    }
  }
}
