/*
 * Game option that holds free text instead of a choice among states: the value is stored as given,
 * may be null, and never takes part in random resolution, since it reports itself as not
 * randomizable, not random and already resolved.
 */
using System;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Data.GameOptions;

namespace Cyrotor.Mercury.Options
{
    public class TextGameOption : GameOption
    {
        public TextGameOption(TextGameOptionDefinition definition)
            : base(definition)
        {

        }

        public static readonly string RandomValueForRegistry = "Random";

        private string textValue = string.Empty;

        public override string CurrentValue { get { return this.textValue; } }
        public override bool CanBeNull { get { return true; } }
        public override bool CanBeRandomized { get { return false; } }
        public override bool IsRandom { get { return false; } }
        public override bool IsValueResolved { get { return true; } }
        public override OptionState RandomState { get { return OptionState.Null; } }
        public override int RandomStateIndex { get { return NullIndex; } }

        public override bool SetValue(string value, bool checkVisibility, bool silent)
        {
            // The Random marker becomes an empty string, so no stored text ever equals it.
            if (value == RandomValueForRegistry)
                value = string.Empty;

            this.textValue = value;
            this.OnOptionChanged(silent);
            return true;
        }
    }
}
