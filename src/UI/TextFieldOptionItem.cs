/*
 * Binds a text option to a text field and applies the definition's white and black lists to the
 * field. Edits reach the option on each text change, on validation and on focus loss, and each
 * time only when the text differs from the option's current value. After any attempt the field is
 * rewritten with the option's current value, so rejected input is replaced by what the option
 * holds.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Options;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
  public class TextFieldOptionItem : OptionItem
  {
    [UnityEngine.SerializeField]
    private UITextField textField = null;

    public override void Bind(IGameOption option, OptionUIMapper optionUiMapper, IGameOptionClient optionUser)
    {
      base.Bind(option, optionUiMapper, optionUser);

      textField.TextChange += TextField_TextChange;
      textField.TextValidation += TextField_TextValidation;
      textField.FocusLoss += TextField_FocusLoss;
      // The as cast yields null for any other definition type, and the next lines read from it, so
      // this item needs a TextGameOptionDefinition.
      TextGameOptionDefinition textGameOptionDefinition = option.OptionDefinition as TextGameOptionDefinition;
      textField.WhiteList = textGameOptionDefinition.WhiteList;
      textField.BlackList = textGameOptionDefinition.BlackList;
    }

    public override void Unbind()
    {
      textField.TextChange -= TextField_TextChange;
      textField.TextValidation -= TextField_TextValidation;
      textField.FocusLoss -= TextField_FocusLoss;

      base.Unbind();
    }

    public override void Refresh(bool isReadonly = false)
    {
      base.Refresh(isReadonly);
      textField.ReplaceText(this.GameOption.CurrentValue);
    }

    private void TryToSetGameOption(string newSeed)
    {
      const OptionUIMapper.Flags numbersOnly = OptionUIMapper.Flags.NumbersOnly;

      // With the NumbersOnly flag the text must parse as an int to be sent, but the original text
      // is sent, not the parsed number. For example "007" passes and is sent as "007", while "12a"
      // or a number beyond the int range is dropped.
      if((OptionFlags & numbersOnly) != 0)
      {
        if (int.TryParse(newSeed, out int intSeed))
        {
          optionClient.SetGameOption(GameOption, newSeed);
        }
      }
      else
      {
        this.optionClient.SetGameOption(GameOption, newSeed);
      }

      // Whether or not the change took, the field now shows the option's CurrentValue as read
      // after the attempt.
      textField.ReplaceText(GameOption.CurrentValue);
    }

    private void TextField_TextChange(IUITextField textField, string newSeed)
    {
      if (GameOption.CurrentValue != newSeed)
      {
        TryToSetGameOption(newSeed);
      }
    }

    private void TextField_TextValidation(IUITextField textField, string newSeed)
    {
      if (GameOption.CurrentValue != newSeed)
      {
        TryToSetGameOption(newSeed);
      }
    }

    private void TextField_FocusLoss(IUIControl textField)
    {
      // Reads the field's own text, because the focus loss event carries no text.
      string currentSeed = this.textField.Text;

      if (GameOption.CurrentValue != currentSeed)
      {
        TryToSetGameOption(currentSeed);
      }
    }
  }
}
