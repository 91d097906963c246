/*
 * Shows a game option as a stepped slider where each integer position is a state index, and draws
 * one marking per state in a table. Bind sets the range and subscribes to value changes. Refresh
 * moves the thumb to the current state index, and a value change writes the matching state's Value
 * through the option client. With no states, Bind only logs a warning and leaves the slider
 * unconfigured and unsubscribed.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Options;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
  public class SliderOptionItem : OptionItem
  {
    [UnityEngine.SerializeField]
    private UISlider slider = null;

    [UnityEngine.SerializeField]
    private UITransform markingsTable = null;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform markingPrefab = null;

    public override void Bind(IGameOption option, OptionUIMapper optionUiMapper, IGameOptionClient optionUser)
    {
      base.Bind(option, optionUiMapper, optionUser);

      if (option.StatesCount == 0)
      {
        Diagnostics.LogWarning("The OptionDefinition '{0}' doesn't have any state", option.OptionDefinition.Name);
        return;
      }

      this.slider.Min = 0;
      // An option with 4 states gives a range of 0 to 3 in steps of 1.
      this.slider.Max = option.StatesCount - 1;
      this.slider.Step = 1;
      this.slider.ValueChange += this.Slider_ValueChange;

      ShowMarkings();
    }

    public override void Unbind()
    {
      this.slider.ValueChange -= this.Slider_ValueChange;

      base.Unbind();
    }

    public override void Refresh(bool isReadonly = false)
    {
      base.Refresh(isReadonly: false);
      this.slider.SetCurrentValue(this.GameOption.CurrentStateIndex, false, true);
    }

    private void ShowMarkings()
    {
      int statesCount = this.GameOption.OptionDefinition.States.Length;

      // The table can hold more children than there are states, so the extra children are hidden
      // below rather than removed.
      this.markingsTable.ReserveChildren(statesCount, this.markingPrefab, "Marking");

      for (int index = 0; index < statesCount; index++)
      {
        this.markingsTable.Children.Data[index].VisibleSelf = true;
      }

      for (int index = statesCount, childrenCount = this.markingsTable.Children.Count; index < childrenCount; index++)
      {
        this.markingsTable.Children.Data[index].VisibleSelf = false;
      }
    }

    private void Slider_ValueChange(IUISlider slider, float value)
    {
      // The index comes from the slider's current value cast to int, which truncates toward zero
      // (2.9 becomes 2). The value argument is not read.
      int stateIndex = (int)this.slider.CurrentValue;
      // An index outside the states logs an error and writes nothing.
      if (stateIndex < 0 || stateIndex >= this.GameOption.OptionDefinition.States.Length)
      {
        Diagnostics.LogError("Selected an out-of-bound value in '{0}'", this.GameOption.OptionDefinition.Name);
        return;
      }

      this.optionClient.SetGameOption(this.GameOption, this.GameOption.GetState(stateIndex).Value);
    }
  }
}
