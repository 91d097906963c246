// Stand-in for the framework's runtime service.
using System;
using System.Collections.ObjectModel;

namespace Cyrotor.Framework.Runtime
{
	public interface IRuntimeService : IService
	{
		event EventHandler<RuntimeChangeEventArgs> RuntimeChange;

		event EventHandler<RuntimeExceptionEventArgs> RuntimeException;

		Runtime Runtime { get; }

		RuntimeManagerStatus Status { get; }

		void ReloadRuntime(RuntimeModuleConfiguration[] runtimeModuleConfigurations);

		void ReloadRuntimeModuleDatabase();

		ReadOnlyDictionary<StaticString, RuntimeModuleInfo> GetRuntimeModuleDatabase();

		bool TryGetRuntimeModule(StaticString runtimeModuleName, ref RuntimeModuleInfo runtimeModuleInfo);
	}

	public enum RuntimeManagerStatus
	{
		None,
		Initializing,
		Initialized,
		Loading,
		Unloading,
		Failed
	}
}
