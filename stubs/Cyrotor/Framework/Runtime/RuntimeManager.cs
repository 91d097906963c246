// Stand-in for the framework's runtime manager: loads the base module's datatables, creates the application's runtime and updates its state machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Cyrotor.Framework.Runtime
{
	public class RuntimeManager : Manager, IRuntimeService
	{
		private readonly Dictionary<StaticString, RuntimeModuleInfo> runtimeModuleDatabase = new Dictionary<StaticString, RuntimeModuleInfo>();

		private RuntimeModuleConfiguration[] pendingConfiguration;

		private bool reloadRequested;

		public event EventHandler<RuntimeChangeEventArgs> RuntimeChange;

		public event EventHandler<RuntimeExceptionEventArgs> RuntimeException;

		public Runtime Runtime { get; private set; }

		public RuntimeManagerStatus Status { get; private set; }

		public void ReloadRuntime(RuntimeModuleConfiguration[] runtimeModuleConfigurations)
		{
			this.pendingConfiguration = runtimeModuleConfigurations;
			this.reloadRequested = true;
		}

		public void ReloadRuntimeModuleDatabase()
		{
			this.runtimeModuleDatabase.Clear();
		}

		public ReadOnlyDictionary<StaticString, RuntimeModuleInfo> GetRuntimeModuleDatabase()
		{
			return new ReadOnlyDictionary<StaticString, RuntimeModuleInfo>(this.runtimeModuleDatabase);
		}

		public bool TryGetRuntimeModule(StaticString runtimeModuleName, ref RuntimeModuleInfo runtimeModuleInfo)
		{
			if (runtimeModuleName != null && this.runtimeModuleDatabase.TryGetValue(runtimeModuleName, out RuntimeModuleInfo info))
			{
				runtimeModuleInfo = info;
				return true;
			}
			return false;
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IRuntimeService>(this);
			this.Status = RuntimeManagerStatus.Initialized;
			yield return base.DoBindServices();
		}

		public override IEnumerator DoShutdown()
		{
			this.UnloadRuntime();
			yield return base.DoShutdown();
		}

		protected virtual void Update()
		{
			if (this.reloadRequested)
			{
				this.reloadRequested = false;
				this.LoadRuntime(this.pendingConfiguration);
			}
			if (this.Runtime != null && this.Runtime.HasBeenLoaded && !this.Runtime.HasBeenUnloaded)
			{
				try
				{
					this.Runtime.Update();
				}
				catch (Exception exception)
				{
					this.OnRuntimeException(exception);
				}
			}
		}

		public override IEnumerator DoStart()
		{
			// The base module's datatables are there before the other managers gather theirs (the application commits
			// them once its managers have started); a runtime's own modules would add theirs when it loads.
			Datatables.Load(System.IO.Path.Combine(Application.GameDirectory, "Datatables"));
			yield return base.DoStart();
			yield return this.DoLoadRuntimeModuleDatabase();
		}

		protected bool TryAddRuntimeModuleInfo(RuntimeModuleInfo runtimeModuleInfo)
		{
			if (runtimeModuleInfo == null || StaticString.IsNullOrEmpty(runtimeModuleInfo.Name) || this.runtimeModuleDatabase.ContainsKey(runtimeModuleInfo.Name))
			{
				return false;
			}
			this.runtimeModuleDatabase.Add(runtimeModuleInfo.Name, runtimeModuleInfo);
			return true;
		}

		protected virtual Type GetRuntimeClass()
		{
			return typeof(Runtime);
		}

		protected virtual IEnumerator DoLoadRuntimeModuleDatabase()
		{
			yield break;
		}

		protected virtual Runtime CreateRuntime()
		{
			return (Runtime)Activator.CreateInstance(this.GetRuntimeClass(), true);
		}

		private void LoadRuntime(RuntimeModuleConfiguration[] configuration)
		{
			this.UnloadRuntime();
			this.Status = RuntimeManagerStatus.Loading;
			try
			{
				Runtime runtime = this.CreateRuntime();
				this.OnRuntimeChange(RuntimeChangeAction.Loading, runtime);
				runtime.Load(configuration, null);
				this.Runtime = runtime;
				this.Status = RuntimeManagerStatus.Initialized;
				this.OnRuntimeChange(RuntimeChangeAction.Loaded, runtime);
				this.OnRuntimeChange(RuntimeChangeAction.Available, runtime);
				this.OnRuntimeChange(RuntimeChangeAction.Execute, runtime);
			}
			catch (Exception exception)
			{
				this.Status = RuntimeManagerStatus.Failed;
				this.OnRuntimeException(new RuntimeLoadException("The runtime could not be loaded.", configuration, exception));
			}
		}

		private void UnloadRuntime()
		{
			Runtime runtime = this.Runtime;
			if (runtime == null)
			{
				return;
			}
			this.Status = RuntimeManagerStatus.Unloading;
			this.OnRuntimeChange(RuntimeChangeAction.ShutdownStart, runtime);
			this.OnRuntimeChange(RuntimeChangeAction.Terminate, runtime);
			runtime.Unload();
			this.Runtime = null;
			this.OnRuntimeChange(RuntimeChangeAction.Unload, runtime);
		}

		private void OnRuntimeChange(RuntimeChangeAction action, Runtime runtime)
		{
			this.RuntimeChange?.Invoke(this, new RuntimeChangeEventArgs(action, runtime));
		}

		private void OnRuntimeException(Exception exception)
		{
			if (this.RuntimeException != null)
			{
				this.RuntimeException(this, new RuntimeExceptionEventArgs(exception));
			}
			else
			{
				Diagnostics.LogException(exception);
			}
		}
	}
}
