/*
 * Carries the module configurations that DoReloadRuntime passes to the base ReloadRuntime; the
 * array is stored as passed, and it is empty when built with no arguments.
 */
using Cyrotor.Framework.Runtime;

namespace Cyrotor.Mercury.Runtime {
    public class RuntimeStateConfigurationParameter : RuntimeStateParameter {
        private readonly RuntimeModuleConfiguration[] configuration;

        public RuntimeStateConfigurationParameter(params RuntimeModuleConfiguration[] configuration) {
            this.configuration = configuration;
        }

        public RuntimeModuleConfiguration[] Configuration {
            get {
                return this.configuration;
            }
        }
    }
}
