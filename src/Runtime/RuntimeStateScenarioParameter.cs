namespace Cyrotor.Mercury.Runtime
{
    /// <summary>
    /// Scenario name with edition and symlink flags; EnsureSymlink defaults to true.
    /// </summary>
    public class RuntimeStateScenarioParameter : RuntimeStateParameter
    {
        public readonly string ScenarioName;
        public readonly bool IsScenarioEdition;
        public readonly bool EnsureSymlink;
        /// <summary>
        /// Whether the scenario's sound bank is loaded with it; true unless asked otherwise.
        /// </summary>
        public readonly bool LoadBank;
        /// <summary>
        /// Whether the scenario loads while the out-game view stays up.
        /// </summary>
        public readonly bool StayInOutGame;

        /// <summary>
        /// A scenario to play, not to edit.
        /// </summary>
        public RuntimeStateScenarioParameter(string scenarioName)
            : this(scenarioName, false)
        {
        }

        public RuntimeStateScenarioParameter(string scenarioName, bool isScenarioEdition = false, bool ensureSymlink = true, bool loadBank = true, bool stayInOutGame = false)
        {
            this.ScenarioName = scenarioName;
            this.IsScenarioEdition = isScenarioEdition;
            this.EnsureSymlink = ensureSymlink;
            this.LoadBank = loadBank;
            this.StayInOutGame = stayInOutGame;
        }

        public override string ToString()
        {
            return this.GetType().Name + "('" + ScenarioName + "')";
        }
    }
}
