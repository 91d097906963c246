/*
 * Manages the game's options: it loads their values from the application registry, the session
 * metadata, a saved game's metadata, a compact option summary or a metadata array, keeps session
 * metadata in step with option changes in both directions, resolves options set to Random into
 * concrete states, and fills world generator options from the current option values. Loading
 * methods set values inside the scope returned by CreateSilentScope and refresh all options; most
 * of them then copy every current value into the session metadata. Random resolution first settles
 * the Seed, then makes up to five attempts. Each attempt shuffles the random options and picks,
 * for each one, a state that avoids triggering constraints that would hide an already-settled
 * option's current value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Options;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.WorldGenerator;

namespace Cyrotor.Mercury.Options
{
    /// <summary>
    /// Registered as both IGameOptionsService and IWorldGeneratorService in DoBindServices; option
    /// storage and lookup come from the OptionsManager base.
    /// </summary>
    public class GameOptionsManager : OptionsManager<GameOptionDefinition>, IGameOptionsService, IService, IWorldGeneratorService
    {
        /// <summary>
        /// Prefix for registry keys; BuildRegistryPath joins it with an option name, so
        /// GameOption_Seed is stored under GameOptions/GameOption_Seed.
        /// </summary>
        public static readonly string RegistryPath = "GameOptions";
        /// <summary>
        /// Option names used as lookup keys; ResolveAllRandomOptions and LoadFromRegistry use
        /// SeedOptionName to treat the seed specially.
        /// </summary>
        public static readonly StaticString WorldSizeOptionName = new StaticString("GameOption_WorldSize");
        public static readonly StaticString GameSpeedOptionName = new StaticString("GameOption_GameSpeed");
        public static readonly StaticString GameDifficultyOptionName = new StaticString("GameOption_GameDifficulty");
        public static readonly StaticString StartingEraOptionName = new StaticString("GameOption_StartingEra");
        public static readonly StaticString SeedOptionName = new StaticString("GameOption_Seed");
        public static readonly StaticString EndGameConditionOptionName = new StaticString("GameOption_EndGameConditions");

        /// <summary>
        /// A single generator shared by seed creation, the shuffle in BuildRandomOptionsList and
        /// PickRandomState.
        /// </summary>
        private Random rng = new Random();
        /// <summary>
        /// Scratch list filled by BuildRandomOptionsList and emptied at the end of each
        /// TryResolveAllRandomOptions; it must be empty before filling because
        /// BuildRandomOptionsList only appends.
        /// </summary>
        private List<GameOption> randomOptions = new List<GameOption>();
        /// <summary>
        /// Collects the options resolved during one attempt; it is cleared at the start of each
        /// attempt.
        /// </summary>
        private List<GameOption> resolvedRandomOptions = new List<GameOption>();
        /// <summary>
        /// Reusable buffer for GetImpactedOptions, cleared before and after each use in
        /// RefineStatesAppraisal.
        /// </summary>
        private List<Option<GameOptionDefinition>> impactedOptionsCache = new List<Option<GameOptionDefinition>>();

        /// <summary>
        /// GameOptionChange is raised from OnOptionChanged with the changed option, while
        /// GameOptionChanged is raised from Session_MetadataChange when session metadata differed
        /// from an option's value.
        /// </summary>
        public event Action<IGameOption> GameOptionChange;
        public event Action GameOptionChanged;

        /// <summary>
        /// Excluded from serialization; it holds whatever output was last assigned through the
        /// property.
        /// </summary>
        [NonSerialized]
        private WorldGeneratorOutput worldGeneratorOutput;

        public WorldGeneratorOutput WorldGeneratorOutput
        {
            get
            {
                return this.worldGeneratorOutput;
            }
            set
            {
                this.worldGeneratorOutput = value;
            }
        }

        /// <summary>
        /// Lazily casts each base option to IGameOption; an option that does not implement it
        /// throws InvalidCastException while the sequence is being enumerated.
        /// </summary>
        public IEnumerable<IGameOption> AllGameOptions
        {
            get
            {
                foreach (var option in this.AllOptions)
                    yield return (IGameOption)option;
            }
        }

        public static string BuildRegistryPath(string optionKey)
        {
            return string.Format("{0}/{1}", GameOptionsManager.RegistryPath, optionKey);
        }

        /// <summary>
        /// Wraps the base lookup so callers get an IGameOption, or null when no option has that
        /// name.
        /// </summary>
        public IGameOption GetOption(StaticString optionName)
        {
            IOption<GameOptionDefinition> option = base.GetOption(optionName);
            if (option == null)
            {
                return null;
            }
            return (IGameOption)option;
        }

        /// <summary>
        /// Order matters: the seed is settled before any other random option is resolved.
        /// </summary>
        public void ResolveAllRandomOptions()
        {
            foreach (var option in ((IGameOptionsService)this).AllGameOptions)
            {
                if (option.OptionDefinition.Name == GameOptionsManager.SeedOptionName)
                {
                    // We force to resolve the Seed in order for the other options to be randomized correctly if needed.
                    int valueAsInt;
                    // A missing, non-numeric, zero or negative seed is replaced. rng.Next(1,
                    // int.MaxValue) yields a value from 1 to int.MaxValue - 1, so the new seed
                    // always passes this same check; "42" is kept, while "-3" or "" is replaced.
                    if (!int.TryParse(option.CurrentValue, out valueAsInt) || valueAsInt <= 0)
                    {
                        this.SetOption(option.OptionDefinition.Name, this.rng.Next(1, int.MaxValue).ToString());
                    }
                }
            }

            // Each attempt reshuffles the random options, so an order whose picks left a later
            // option with no viable state can succeed on a retry. After five failures, the options
            // stay as the last failed attempt restored them and only an error is logged.
            int tryIndex = 0;
            while (tryIndex < 5)
            {
                ++tryIndex;
                if (this.TryResolveAllRandomOptions())
                {
                    Diagnostics.Log("[GameOptions] Random Options resolved after '{0}' tries.", tryIndex);
                    return;
                }
            }

            Diagnostics.LogError("[GameOptions] Random Options could not be resolved.");
        }

        /// <summary>
        /// Non-preset options are loaded first and preset options second, so preset options are set
        /// only after every non-preset option has received its stored value.
        /// </summary>
        public void LoadFromRegistry()
        {
            var registry = Framework.Application.Registry;

            // The changes below are made inside the scope from CreateSilentScope, which is
            // disposed before the values are copied to the session metadata.
            using (this.CreateSilentScope())
            {
                // Reset Seed value.
                this.SetOption(SeedOptionName, string.Empty);

                // Load GameOption values from Registry
                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    // Preset options are skipped here and handled in the second loop.
                    if (option.OptionDefinition.HasPreset)
                        continue;

                    var keyName = BuildRegistryPath(option.OptionDefinition.Name.ToString());
                    var registryValue = string.Empty;
                    // Options with no stored key keep their current value; the registry is written
                    // back only when a stored value is rejected.
                    if (registry.TryGetValue(keyName, out registryValue))
                    {
                        // When the stored value cannot be set, the registry entry is overwritten
                        // with the value actually in effect, so the rejected entry is not read
                        // again on the next load.
                        if (false == this.SetOption(option.OptionDefinition.Name, false, registryValue))
                        {
                            registry.SetValue(keyName, option.CurrentValue);
                        }
                    }
                }

                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    if (option.OptionDefinition.HasPreset)
                    {
                        var keyName = BuildRegistryPath(option.OptionDefinition.Name.ToString());
                        var registryValue = string.Empty;
                        if (registry.TryGetValue(keyName, out registryValue))
                        {
                            // Each preset option is first put on its fallback state and then set
                            // to the stored value; if that fails, the registry again receives the
                            // option's resulting current value.
                            this.SetOption(option.OptionDefinition.Name, option.PresetFallbackState.Value);

                            if (false == this.SetOption(option.OptionDefinition.Name, false, registryValue))
                            {
                                registry.SetValue(keyName, option.CurrentValue);
                            }
                        }
                    }
                }

                // The refresh runs once, after all values are set, rather than once per option.
                this.RefreshAllOptions();
            }

            // Every option's current value is copied into the session metadata, including the
            // empty seed when no stored value replaced it. Session_MetadataChange skips keys whose
            // value already matches, so this copy does not set the options again.
            var sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
            if (sessionService.Session != null)
            {
                IMetadataController metaData = sessionService.Session.Metadata;
                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    metaData.SetMetadata(option.OptionDefinition.Name.ToString(), option.CurrentValue);
                }
            }
        }

        /// <summary>
        /// Mirrors LoadFromRegistry's two passes but reads from the current session's metadata. It
        /// logs a warning and returns when there is no session, and it only logs values that cannot
        /// be set instead of writing anything back.
        /// </summary>
        public void LoadFromSession()
        {
            var sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
            if (sessionService.Session == null)
            {
                Diagnostics.LogWarning("[GameOptions] GameOptionsManager could not load the Session's Metadata because there's apparently no Session.");
                return;
            }

            using (this.CreateSilentScope())
            {
                IMetadataController metaData = sessionService.Session.Metadata;
                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    if (option.OptionDefinition.HasPreset)
                        continue;

                    var value = string.Empty;
                    // Options without a metadata entry keep their current value.
                    if (metaData.TryGetMetadata(option.OptionDefinition.Name.ToString(), out value))
                    {
                        if (false == this.SetOption(option.OptionDefinition.Name, false, value))
                        {
                            Diagnostics.LogError("[GameOptions] GameOption '{0}' Value '{1}' (taken from the Session) could not be set.", option.OptionDefinition.Name.ToString(), value);
                        }
                    }
                }

                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    if (option.OptionDefinition.HasPreset)
                    {
                        var value = string.Empty;
                        if (metaData.TryGetMetadata(option.OptionDefinition.Name.ToString(), out value))
                        {
                            if (false == this.SetOption(option.OptionDefinition.Name, false, value))
                            {
                                Diagnostics.LogError("[GameOptions] GameOption '{0}' Value '{1}' (taken from the Session) could not be set.", option.OptionDefinition.Name.ToString(), value);
                            }
                        }
                    }
                }

                this.RefreshAllOptions();
            }
        }

        /// <summary>
        /// Unlike the registry and session loaders, this one first resets every option to its
        /// default, so options missing from the save's metadata do not keep values from a previous
        /// load.
        /// </summary>
        public void LoadFromGameSaveDescriptor(Cyrotor.Mercury.Game.GameSaveDescriptor gameSaveDescriptor)
        {
            using (this.CreateSilentScope())
            {
                // First we select the fallback values so there's no waterfall...
                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    this.SetOption(option.OptionDefinition.Name, false, option.OptionDefinition.Default);
                }

                // ... then we replace the fallback values with the actual value of the saved game.

                var metadatas = gameSaveDescriptor.GameSaveSessionDescriptor.Metadata;
                // Keys that name no known option are skipped; a value that cannot be set is logged
                // and the option's default is applied again.
                for (int i = 0; i < metadatas.Length; ++i)
                {
                    var key = metadatas[i].Key;
                    var optionName = new StaticString(key);
                    var option = this.GetOption(optionName);
                    if (option == null)
                    {
                        continue;
                    }

                    var value = metadatas[i].Value;
                    if (false == this.SetOption(optionName, false, value))
                    {
                        Diagnostics.LogError("Cannot set the game option '" + key + "' to '" + value + "' from the save metadata.");
                        this.SetOption(optionName, false, option.OptionDefinition.Default);
                    }
                }

                this.RefreshAllOptions();
            }

            // As in LoadFromRegistry, the loaded values are then copied into the session metadata.
            var sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
            if (sessionService.Session != null)
            {
                IMetadataController metaData = sessionService.Session.Metadata;
                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    metaData.SetMetadata(option.OptionDefinition.Name.ToString(), option.CurrentValue);
                }
            }
        }

        /// <summary>
        /// Reads options from a summary that holds option ids and one choice byte per id; options
        /// missing from the summary, or whose choice is rejected, get their default value.
        /// </summary>
        public void LoadFromGameOptionSummary(ref GameOptionSummary gameOptionSummary)
        {
            using (this.CreateSilentScope())
            {
                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    GameOption concreteOption = option as GameOption;

                    // Only the first GameOptionCount ids are searched, so entries beyond the count
                    // are ignored; IndexOf returns -1 when the option's key is absent.
                    int indexOfOptionId = System.Array.IndexOf(gameOptionSummary.GameOptionIds, concreteOption.OptionDefinition.Key, 0, gameOptionSummary.GameOptionCount);
                    if (indexOfOptionId >= 0)
                    {
                        byte optionChoice = gameOptionSummary.GetOptionChoiceAt(indexOfOptionId);
                        // SetValue takes the byte choice directly, with visibility checks off and
                        // silent; a successful set skips the default assignment below.
                        if (concreteOption.SetValue(optionChoice, checkVisibility: false, silent: true))
                        {
                            continue;
                        }
                    }
                    // Set default value
                    this.SetOption(option.OptionDefinition.Name, option.OptionDefinition.Default);
                }
            }

            var sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
            if (sessionService.Session != null)
            {
                IMetadataController metaData = sessionService.Session.Metadata;
                foreach (var option in ((IGameOptionsService)this).AllGameOptions)
                {
                    metaData.SetMetadata(option.OptionDefinition.Name.ToString(), option.CurrentValue);
                }
            }
        }

        public void LoadFromMetadatas(Metadata[] allMetadata)
        {
            using (this.CreateSilentScope())
            {
                // A null array counts as zero entries.
                int metadataCount = allMetadata != null ? allMetadata.Length : 0;
                for (int i = 0; i < metadataCount; ++i)
                {
                    ref Metadata metadata = ref allMetadata[i];
                    StaticString optionName = new StaticString(metadata.Key);
                    IGameOption option = this.GetOption(optionName);
                    // Unknown keys and values equal to the current one are skipped, so identical
                    // metadata causes no change; values that cannot be set are logged.
                    if (option != null && option.CurrentValue != metadata.Value)
                    {
                        if (false == this.SetOption(optionName, false, metadata.Value))
                        {
                            Diagnostics.LogError("Cannot set the game option '" + metadata.Key + "' to '" + metadata.Value + "' from the current metadata.");
                        }
                    }
                }

                this.RefreshAllOptions();
            }
        }

        // <IWorldGeneratorService>

        public WorldGeneratorOptions LastGeneratorOptions { get; set; }
        public WorldGeneratorOptions ForcedGeneratorOptions { get; set; }

        // </IWorldGeneratorService>

        public WorldGeneratorInput CreateDefaultWorldGeneratorInput()
        {
            // Both factory methods read the database entry named Default and give the input
            // Clone() results of its Settings and Options.
            var worldGeneratorSetting = Framework.Databases.GetDatabase<WorldGenerator.Generator.WorldGeneratorSettingCollectionElement>().GetValue(new StaticString("Default"));

            var input = new WorldGeneratorInput
            {
                Settings = worldGeneratorSetting.Settings.Clone(),
                Options = worldGeneratorSetting.Options.Clone()
            };

            return input;
        }

        /// <summary>
        /// Starts from the same Default setting as CreateDefaultWorldGeneratorInput, then
        /// overwrites fields of input.Options from the current option values.
        /// </summary>
        public WorldGeneratorInput CreateWorldGeneratorFromGameOptions()
        {
            var worldGeneratorSetting = Framework.Databases.GetDatabase<WorldGenerator.Generator.WorldGeneratorSettingCollectionElement>().GetValue(new StaticString("Default"));

            var input = new WorldGeneratorInput
            {
                Settings = worldGeneratorSetting.Settings.Clone(),
                Options = worldGeneratorSetting.Options.Clone()
            };

            // Values are read through the registered IGameOptionsService rather than from this
            // instance directly.
            var gameOptionsService = Framework.Services.GetService<IGameOptionsService>();
            var gameOptionsDictionary = new Dictionary<string, string>();

            foreach (var gameOption in gameOptionsService.AllGameOptions)
            {
                // The dictionary maps each option name to its current value and then adds the
                // current state's KeyValuePairs. A pair whose key already exists replaces that
                // value, so later options' pairs win over earlier entries with the same key.
                gameOptionsDictionary.Add(gameOption.OptionDefinition.Name.ToString(), gameOption.CurrentValue);

                if (gameOption.CurrentState.KeyValuePairs != null)
                    foreach (var entry in gameOption.CurrentState.KeyValuePairs)
                    {
                        if (gameOptionsDictionary.ContainsKey(entry.Key))
                            gameOptionsDictionary[entry.Key] = entry.Value;
                        else
                            gameOptionsDictionary.Add(entry.Key, entry.Value);
                    }
            }

            // Only public fields of WorldGeneratorOptions that carry exactly one
            // GameOptionDescriptorAttribute are filled. Each field is looked up by its own name
            // unless the attribute gives a non-empty OverridedName; a field named Foo with no
            // override reads the key "Foo".
            foreach (var field in typeof(WorldGeneratorOptions).GetFields())
            {
                var attrs = field.GetCustomAttributes(typeof(GameOptionDescriptorAttribute), true);
                if (attrs != null && attrs.Length == 1)
                {
                    var attr = attrs[0] as GameOptionDescriptorAttribute;

                    var gameOptionName = field.Name;

                    if (!string.IsNullOrEmpty(attr.OverridedName))
                        gameOptionName = attr.OverridedName;

                    var value = string.Empty;
                    if (gameOptionsDictionary.TryGetValue(gameOptionName, out value))
                    {
                        try
                        {
                            // Enum fields are parsed from the value text by member name or numeric
                            // text. Other types go through Convert.ChangeType with invariant
                            // number formatting, so "0.5" converts to 0.5 whatever the machine's
                            // culture.
                            if (field.FieldType.IsEnum)
                            {
                                object enumValue = System.Enum.Parse(field.FieldType, value);
                                field.SetValue(input.Options, enumValue);
                            }
                            else
                            {
                                object convertedValue = System.Convert.ChangeType(value, field.FieldType, System.Globalization.NumberFormatInfo.InvariantInfo);
                                field.SetValue(input.Options, convertedValue);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // A value that fails to parse or convert is logged, the field keeps
                            // the value from the Default setting, and the remaining fields are
                            // still processed.
                            Diagnostics.LogException(ex);
                        }
                    }
                }
            }

            return input;
        }

        /// <summary>
        /// One resolution attempt. For each shuffled random option it builds the set of visible
        /// candidate states, removes states that would trigger a constraint hiding an
        /// already-settled option's current value, and picks uniformly among the rest. It returns
        /// false at the first option left with nothing to pick.
        /// </summary>
        private bool TryResolveAllRandomOptions()
        {
            this.resolvedRandomOptions.Clear();
            bool success = true;

            this.BuildRandomOptionsList();
            // Walking the shuffled list gives a random resolution order; options resolved earlier
            // in this loop count as settled when later ones are refined.
            for (int optionIndex = this.randomOptions.Count - 1; optionIndex >= 0; --optionIndex)
            {
                var option = this.randomOptions[optionIndex];
                if (option.IsRandom)
                {
                    bool[] statesAppraisal = this.BuildInitialStatesAppraisal(option);
                    if (statesAppraisal == null)
                    {
                        Diagnostics.LogWarning("[GameOptions] Option '{0}' set to Random has no viable State and cannot be resolved.", option.OptionDefinition.Name);
                        success = false;
                        break;
                    }
                    this.RefineStatesAppraisal(option, statesAppraisal);
                    // PickRandomState returns NullIndex when refinement removed every candidate.
                    int pickedStateIndex = this.PickRandomState(statesAppraisal);
                    if (pickedStateIndex == Option<GameOptionDefinition>.NullIndex)
                    {
                        // RefineStatesAppraisal fails to detect some complex cases (unsupported, or badly done?) so when the last state/value left is 'Random', then we fail to resolve this Random (unless there's a Preset).
                        success = false;
                        break;
                    }

                    option.ResolveRandom(pickedStateIndex);

                    resolvedRandomOptions.Add(option);
                }
            }

            // On failure, every option in this attempt's list is set back to its Random value: the
            // state value at RandomStateIndex, or GameOption.RandomValue when it has none. Options
            // resolved before the failure are therefore returned to Random for the next attempt.
            if (false == success)
            {
                foreach (var randomOption in this.randomOptions)
                {
                    var valueForRegistry = randomOption.RandomStateIndex != Option<GameOptionDefinition>.NullIndex ? randomOption.RandomState.Value : GameOption.RandomValue;
                    this.SetOption(randomOption.OptionDefinition.Name, valueForRegistry);
                }
            }

            // Emptied so the next BuildRandomOptionsList starts from nothing.
            this.randomOptions.Clear();
            return success;
        }

        /// <summary>
        /// Appends every option that is currently random, then shuffles the list in place.
        /// </summary>
        private void BuildRandomOptionsList()
        {
            foreach (GameOption option in this.AllOptions)
            {
                if (option.IsRandom)
                    this.randomOptions.Add(option);
            }

            // Randomize the List
            int optionsCount = this.randomOptions.Count;
            // Fisher-Yates shuffle: position i swaps with a random position from i to the end,
            // because rng.Next's upper bound is exclusive. With three options, index 0 swaps with
            // 0, 1 or 2, index 1 with 1 or 2, and index 2 with itself.
            for (int optionIndex = 0; optionIndex < optionsCount; ++optionIndex)
            {
                int randomOptionIndex = this.rng.Next(optionIndex, optionsCount);
                var tempValue = this.randomOptions[optionIndex];
                this.randomOptions[optionIndex] = this.randomOptions[randomOptionIndex];
                this.randomOptions[randomOptionIndex] = tempValue;
            }
        }

        /// <summary>
        /// Marks as candidates the states whose visibility is valid after RefreshVisibilityStates,
        /// excluding the Random state itself and the preset fallback state, and returns null when
        /// none remain. For states [Small, Medium, Random] with Medium hidden and Random at index
        /// 2, the result is [true, false, false].
        /// </summary>
        private bool[] BuildInitialStatesAppraisal(GameOption randomOption)
        {
            var statesCount = randomOption.StatesCount;
            bool[] statesAppraisal = new bool[statesCount];
            randomOption.RefreshVisibilityStates();
            int visibleStatesCount = 0;
            for (int stateIndex = 0; stateIndex < statesCount; ++stateIndex)
            {
                bool isVisibleState = VisibilityHelper.IsValid(randomOption.GetStateVisibility(stateIndex))
                    && stateIndex != randomOption.RandomStateIndex
                    && stateIndex != randomOption.PresetFallbackIndex;

                statesAppraisal[stateIndex] = isVisibleState;
                if (isVisibleState)
                    ++visibleStatesCount;
            }
            if (visibleStatesCount <= 0)
            {
                // This option set to Random is impossible!
                return null;
            }
            return statesAppraisal;
        }

        /// <summary>
        /// Only options impacted by randomOption are examined. Impacted options that are still
        /// random and unresolved are skipped because they get their own turn, so constraints
        /// protect only options whose value is already settled.
        /// </summary>
        private void RefineStatesAppraisal(GameOption randomOption, bool[] stateAppraisal)
        {
            if (stateAppraisal == null || stateAppraisal.Length == 0)
            {
                Diagnostics.LogWarning("[GameOptions] Invalid StateAppraisal.");
                return;
            }

            this.impactedOptionsCache.Clear();
            randomOption.GetImpactedOptions(this.impactedOptionsCache);

            foreach (GameOption impactedOption in this.impactedOptionsCache)
            {
                if (impactedOption.IsRandom && !impactedOption.IsValueResolved)
                {
                    // Nothing to do, we'll treat this GameOption next.
                    continue;
                }

                // Every constraint of a settled impacted option is checked against the candidate
                // states.
                foreach (OptionConstraint constraint in impactedOption.OptionDefinition.Constraints)
                {
                    this.RefineStateAppraisalToPreventConstraint(constraint, randomOption, impactedOption, stateAppraisal);
                }
            }
            this.impactedOptionsCache.Clear();
        }
        /// <summary>
        /// Acts only when the constraint can hide the impacted option's current value; And and Or
        /// constraints are refined differently, and other operators are ignored.
        /// </summary>
        private void RefineStateAppraisalToPreventConstraint(OptionConstraint constraint, GameOption randomOption, GameOption impactedGameOption, bool[] stateAppraisal)
        {
            if (!this.IsConstraintSensitive(constraint, impactedGameOption))
                return;

            switch (constraint.Operator)
            {
                case OptionConstraint.Operators.And:
                    this.RefineStatesAppraisal_And(constraint, randomOption, stateAppraisal);
                    break;
                case OptionConstraint.Operators.Or:
                    this.RefineStateAppraisal_Or(constraint, randomOption, stateAppraisal);
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Under Or, any single condition naming the random option is enough to trigger the
        /// constraint, so each such condition's state is removed from the candidates. Conditions
        /// naming a state that does not exist are logged and skipped.
        /// </summary>
        private void RefineStateAppraisal_Or(OptionConstraint constraint, GameOption randomOption, bool[] stateAppraisal)
        {
            foreach (var condition in constraint.Conditions)
            {
                if (condition.OtherOptionName == randomOption.OptionDefinition.Name)
                {
                    int pickedStateIndex = randomOption.FindStateIndex(condition.Value);
                    if (pickedStateIndex == Option<GameOptionDefinition>.NullIndex)
                    {
                        Diagnostics.LogError("[GameOptions] Invalid Constraint while resolving Option '{0}' randomness - State '{1}' is forbidden somehow but does not exist.", randomOption.OptionDefinition.Name, condition.Value);
                        continue;
                    }
                    Diagnostics.Log("[GameOptions] RandomOption '{0}' - State {1} is forbidden.", randomOption.OptionDefinition.Name, condition.Value);
                    stateAppraisal[pickedStateIndex] = false;
                }
            }
        }
        /// <summary>
        /// Under And, the constraint triggers only if all conditions hold. Conditions on settled
        /// options are evaluated now, and if any is false, nothing is forbidden. Conditions naming
        /// the random option collect the states they require, while conditions on other unsettled
        /// options are ignored.
        /// </summary>
        private void RefineStatesAppraisal_And(OptionConstraint constraint, GameOption randomOption, bool[] stateAppraisal)
        {
            // Sized to the state count, with one slot per collected condition state;
            // forbiddenStatesCount tracks how many slots are in use.
            int[] forbiddenStateIndexes = new int[randomOption.StatesCount];
            int forbiddenStatesCount = 0;

            foreach (var condition in constraint.Conditions)
            {
                var option = this.GetOption(condition.OtherOptionName);
                if (option == null)
                {
                    Diagnostics.LogError("[GameOption] Option '{0}' does not exist", condition.OtherOptionName);
                    continue;
                }

                if (option.IsValueResolved)
                {
                    bool stateIsValid = OptionConstraint.CheckCondition<GameOptionDefinition>(condition, this as Cyrotor.Framework.Options.IOptionsProvider<GameOptionDefinition>);
                    if (stateIsValid)
                    {
                        // Constraint is not met, but it's okay! the random State is disclosed.
                        continue;
                    }
                    // Resetting the count here means nothing is forbidden below, whatever was
                    // collected earlier.
                    forbiddenStatesCount = 0;
                    // The Constraint cannot be met and there's no point in refining 'forbiddenStateIndexes'.
                    break;
                }

                if (randomOption == option)
                {
                    int pickedStateIndex = randomOption.FindStateIndex(condition.Value);
                    if (pickedStateIndex == Option<GameOptionDefinition>.NullIndex)
                    {
                        Diagnostics.LogError("[GameOption] Option '{0}' - Value '{1}' does not exist", condition.OtherOptionName, condition.Value);
                        continue;
                    }

                    forbiddenStateIndexes[forbiddenStatesCount++] = pickedStateIndex;
                }
            }

            // Duplicates are removed by marking later slots with NullIndex and decrementing the
            // count, which leaves slot 0 holding one of the distinct states. For collected [A, B,
            // A], slot 2 matches slot 0 and is cleared, slot 1 differs, and the count ends at 2.
            if (forbiddenStatesCount > 1)
            {
                // Only useful in the case where multiple Conditions refer to randomOption.
                for (int iConditionLhs = forbiddenStatesCount - 1; iConditionLhs > 0; --iConditionLhs)
                {
                    for (int iConditionRhs = iConditionLhs - 1; iConditionRhs >= 0; --iConditionRhs)
                    {
                        if (forbiddenStateIndexes[iConditionLhs] == forbiddenStateIndexes[iConditionRhs])
                        {
                            // Remove the duplicated condition from the list.
                            forbiddenStateIndexes[iConditionLhs] = Option<GameOptionDefinition>.NullIndex;
                            --forbiddenStatesCount;
                            break;
                        }
                    }
                }
            }

            // A state is forbidden only when exactly one distinct state was required, since two
            // different required states of the same option can never both hold. For [A, A] the
            // count drops to 1 and A is removed; for [A, B] it stays 2 and nothing is removed.
            if (forbiddenStatesCount == 1)
            {
                int forbiddenStateIndex = forbiddenStateIndexes[0];
                stateAppraisal[forbiddenStateIndex] = false;
            }
        }

        /// <summary>
        /// True when some consequence of the constraint sets an invalid visibility on the value the
        /// impacted option currently holds, meaning that triggering it would hide that value.
        /// </summary>
        private bool IsConstraintSensitive(OptionConstraint constraint, GameOption impactedGameOption)
        {
            foreach (var consequence in constraint.Consequences)
            {
                if (!VisibilityHelper.IsValid(consequence.Visibility) && consequence.Value == impactedGameOption.CurrentValue)
                {
                    // This Consequence will impact our Odds, good to go.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Picks uniformly among the true entries: it counts them, draws a number below that count
        /// and returns the entry at that rank. For [true, false, true, true] the count is 3, and a
        /// draw of 1 skips index 0, ignores index 1 and returns index 2. Returns NullIndex when no
        /// entry is true.
        /// </summary>
        private int PickRandomState(bool[] statesAppraisal)
        {
            int statesCount = statesAppraisal.Length;
            // Count option chances 'count'
            int validStatesCount = 0;

            for (int stateIndex = 0; stateIndex < statesCount; ++stateIndex)
            {
                if (statesAppraisal[stateIndex])
                    ++validStatesCount;
            }

            if (validStatesCount > 0)
            {
                int pickedStateCountingDown = this.rng.Next(0, validStatesCount);
                for (int stateIndex = 0; stateIndex < statesCount; ++stateIndex)
                {
                    if (statesAppraisal[stateIndex])
                    {
                        if (pickedStateCountingDown > 0)
                        {
                            --pickedStateCountingDown;
                        }
                        else
                        {
                            return stateIndex;
                        }
                    }
                }
            }

            return Option<GameOptionDefinition>.NullIndex;
        }

        /// <summary>
        /// Test routine: it sets every randomizable option to its default, then switches the first
        /// few of the shuffled options to Random where both the option and its Random state are
        /// visible, and finally runs ResolveAllRandomOptions.
        /// </summary>
        private void TestRandoms()
        {
            // Uses its own Random instead of the shared rng.
            Random rng = new Random();

            // Create a list of all option definitions.
            List<IGameOption> options = new List<IGameOption>();
            foreach (IGameOption def in this.AllOptions)
            {
                if (def.CanBeRandomized)
                    options.Add(def);
            }
            int optionsCount = options.Count;

            // Shuffle that list.
            for (int i = 0; i < optionsCount; ++i)
            {
                int j = rng.Next(i, optionsCount);
                var temp = options[i];
                options[i] = options[j];
                options[j] = temp;
            }

            // Set all default values.
            foreach (var option in options)
            {
                this.SetOption(option.OptionDefinition.Name, option.OptionDefinition.Default);
            }

            // Make some these options Random (there's a little chance at least one will be Random).
            string optionRandomized = string.Empty;
            // rng.Next(1, optionsCount - 1) picks a count from 1 to optionsCount - 2; with 6
            // options, between 1 and 4 of the shuffled options are considered.
            int randomOptionsCount = rng.Next(1, optionsCount - 1);
            for (int iRandom = 0; iRandom < randomOptionsCount; ++iRandom)
            {
                var option = options[iRandom];
                if (VisibilityHelper.IsValid(option.GetOptionVisibility()) &&
                    VisibilityHelper.IsValid(option.GetStateVisibility(option.RandomStateIndex)))
                {
                    var valueForRegistry = option.RandomState.Value;
                    if (option.RandomStateIndex == Option<GameOptionDefinition>.NullIndex)
                        valueForRegistry = GameOption.RandomValue;

                    optionRandomized += option.OptionDefinition.Name.ToString();
                    this.SetOption(options[iRandom].OptionDefinition.Name, valueForRegistry);
                }
            }

            // Resolve Random Options
            ((Cyrotor.Mercury.Options.IGameOptionsService)this).ResolveAllRandomOptions();
        }

        /// <remarks>
        /// The GameOption overrides 'CreateOption' so that each Option
        /// uses the right Option Type.
        /// </remarks>
        protected override Option<GameOptionDefinition> CreateOption(GameOptionDefinition definition)
        {
            var concreDef = definition as TextGameOptionDefinition;
            if (concreDef != null)
            {
                return new TextGameOption(concreDef);
            }
            return new GameOption(definition);
        }

        /// <summary>
        /// Detaches both handlers before the base shutdown: the session service's SessionChange and
        /// the current session's MetadataChange.
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            var sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
            if (sessionService != null)
            {
                sessionService.SessionChange -= this.SessionService_SessionChange;
                if (sessionService.Session != null)
                {
                    sessionService.Session.MetadataChange -= this.Session_MetadataChange;
                }
            }
            return base.DoShutdown();
        }

        /// <summary>
        /// Waits for the base binding and for the session service, subscribes to session changes,
        /// and only then registers this instance under both service interfaces.
        /// </summary>
        protected override IEnumerator DoBindServices()
        {
            yield return base.DoBindServices();

            ISessionService sessionService = null;
            yield return Cyrotor.Framework.Services.DoWaitForBindService<ISessionService>((ISessionService s) => { sessionService = s; });
            sessionService.SessionChange += this.SessionService_SessionChange;

            Cyrotor.Framework.Services.AddService<IGameOptionsService>(this);
            Cyrotor.Framework.Services.AddService<IWorldGeneratorService>(this);
        }

        /// <summary>
        /// Every change that reaches this method is mirrored into the current session's metadata
        /// before GameOptionChange is raised; the resulting MetadataChange reaches
        /// Session_MetadataChange, which sees an equal value and does nothing.
        /// </summary>
        protected override void OnOptionChanged(Option<GameOptionDefinition> changedOption, bool silent)
        {
            var optionName = changedOption.OptionDefinition.Name.ToString();
            var value = changedOption.CurrentValue;

            var sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
            if (sessionService.Session != null)
            {
                sessionService.Session.Metadata.SetMetadata(optionName, value);
            }

            if (this.GameOptionChange != null)
                this.GameOptionChange((IGameOption)changedOption);
        }

        /// <summary>
        /// Subscribes to MetadataChange on each created session and unsubscribes when that session
        /// is deleted; other actions are ignored.
        /// </summary>
        private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
        {
            switch (e.SessionChangeAction)
            {
                case SessionChangeAction.Created:
                    e.Session.MetadataChange += this.Session_MetadataChange;
                    break;
                case SessionChangeAction.Deleted:
                    e.Session.MetadataChange -= this.Session_MetadataChange;
                    break;
            }
        }

        /// <summary>
        /// Applies an outside metadata change to the matching option when its value differs.
        /// GameOptionChanged is raised in that case even if setting the value failed, and keys that
        /// name no option are ignored.
        /// </summary>
        private void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
        {
            var optionName = new StaticString(e.Key);
            var option = this.GetOption(optionName);
            if (option != null && option.CurrentValue != e.Value)
            {
                if (false == this.SetOption(optionName, false, e.Value))
                {
                    Diagnostics.LogError("Metadata '{0}' changed to '{1}'; could not change the game option accordingly.", optionName, e.Value);
                }

                if (this.GameOptionChanged != null)
                    this.GameOptionChanged();
            }
        }
    }
}
