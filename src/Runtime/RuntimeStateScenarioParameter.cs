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
        /// A scenario to play, not to edit.
        /// </summary>
        public RuntimeStateScenarioParameter(string scenarioName)
            : this(scenarioName, false)
        {
        }

        public RuntimeStateScenarioParameter(string scenarioName, bool isScenarioEdition, bool ensureSymlink = true)
        {
            this.ScenarioName = scenarioName;
            this.IsScenarioEdition = isScenarioEdition;
            this.EnsureSymlink = ensureSymlink;
        }

        public override string ToString()
        {
            return this.GetType().Name + "('" + ScenarioName + "')";
        }
    }
}
