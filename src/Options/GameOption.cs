/*
 * An option whose value can be set to a "random" marker. The marker is stored either as a
 * dedicated state named by the definition's RandomState or, when no state is named, as the null
 * state. The constructor looks up that state's index once. SetValue recognises the marker string,
 * stores the matching state and sets IsRandom, while any other value clears the flag.
 * IsValueResolved reports whether a concrete pick has since replaced the marker, and ResolveRandom
 * writes that pick. Visibility adds the Hosting flag whenever the session service reports no
 * hosted session.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Framework.Session;

namespace Cyrotor.Mercury.Options
{
    public class GameOption : Option<GameOptionDefinition>, IGameOption
    {
        // Methods
        public GameOption(GameOptionDefinition definition) : base(definition)
        {
            this.IsRandom = false;
            // A random state is looked up only when the definition names one; otherwise
            // randomStateIndex keeps NullIndex and the null state stands for "random".
            if (this.CanBeRandomized && !string.IsNullOrEmpty(definition.RandomState))
            {
                this.randomStateIndex = base.FindStateIndex(definition.RandomState);
            }
        }

        // Properties
        public override bool CanBeNull
        {
            get
            {
                // When the option is randomizable but names no random state, the null state
                // carries the random marker, so null must be accepted even if the base would
                // refuse it.
                return base.CanBeNull || (this.CanBeRandomized && string.IsNullOrEmpty(this.OptionDefinition.RandomState));
            }
        }

        public virtual bool CanBeRandomized
        {
            get
            {
                return this.OptionDefinition.CanBeRandomized;
            }
        }

        public virtual bool IsRandom { get; private set; }

        public virtual bool IsValueResolved
        {
            get
            {
                // A value that is not random counts as resolved straight away.
                if (this.IsRandom)
                {
                    // With no dedicated random state, the option was set to null when marked
                    // random, so any non-null value means a concrete pick has been stored.
                    if (this.randomStateIndex == Option<GameOptionDefinition>.NullIndex)
                    {
                        return base.IsNull == false;
                    }
                    // With a dedicated state, the value is resolved once the current state's value
                    // differs from the random state's value.
                    return base.CurrentState.Value != this.RandomState.Value;
                }
                return true;
            }
        }

        public virtual OptionState RandomState
        {
            get
            {
                return base.GetState(this.randomStateIndex);
            }
        }

        public virtual int RandomStateIndex
        {
            get
            {
                return this.randomStateIndex;
            }
        }

        // Fields
        public static readonly string RandomValue = "_Random_";
        private readonly int randomStateIndex = Option<GameOptionDefinition>.NullIndex;

        // Methods
        public bool IsRandomValue(string value)
        {
            // The marker string depends on setup: the definition's RandomState name when a
            // dedicated state exists, otherwise the shared "_Random_" constant.
            if (this.randomStateIndex != Option<GameOptionDefinition>.NullIndex)
            {
                return (value == this.OptionDefinition.RandomState);
            }
            return (value == GameOption.RandomValue);
        }

        public override OptionVisibilityState GetOptionVisibility()
        {
            OptionVisibilityState result = base.GetOptionVisibility();
            ISessionService service = Services.GetService<ISessionService>();
            // A missing service, a missing session or a session that is not hosting each add the
            // Hosting flag to the base visibility.
            if (service == null || service.Session == null || service.Session.IsHosting == false)
            {
                return result | OptionVisibilityState.Hosting;
            }
            return result;
        }

        public override bool SetValue(string value, bool checkVisibility, bool silent)
        {
            if (this.CanBeRandomized)
            {
                // With no dedicated state, "_Random_" maps to the null index; any other string
                // falls through to the ordinary path below.
                if (this.randomStateIndex == Option<GameOptionDefinition>.NullIndex)
                {
                    if (value == GameOption.RandomValue)
                    {
                        this.IsRandom = true;
                        return base.SetValue(Option<GameOptionDefinition>.NullIndex, checkVisibility, silent);
                    }
                }
                else if (value == this.OptionDefinition.RandomState)
                {
                    // IsRandom is set only if the base accepts the state; a rejected set returns
                    // false and leaves the flag unchanged.
                    if (base.SetValue(this.randomStateIndex, checkVisibility, silent))
                    {
                        this.IsRandom = true;
                        return true;
                    }
                    return false;
                }
            }
            // A value that is not the marker, or any value on an option that cannot be randomized,
            // clears IsRandom before the ordinary set.
            this.IsRandom = false;
            return base.SetValue(value, checkVisibility, silent);
        }

        internal void ResolveRandom(int index)
        {
            // Writes the picked state with false for both checkVisibility and silent. IsRandom is
            // left true, so IsValueResolved is what tells the picked value apart from the marker.
            base.SetValue(index, false, false);
        }
    }
}
