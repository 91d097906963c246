// Stand-in for the framework's runtime: the loaded modules and the top-level state machine.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Cyrotor.Framework.Runtime
{
	public class Runtime
	{
		private readonly List<RuntimeModule> runtimeModules = new List<RuntimeModule>();

		public Runtime()
		{
			this.FiniteStateMachine = new FiniteStateMachine();
			this.Configuration = new RuntimeModuleConfiguration[0];
			this.HashKey = string.Empty;
		}

		public FiniteStateMachine FiniteStateMachine { get; }

		public bool HasBeenLoaded { get; private set; }

		public bool HasBeenUnloaded { get; private set; }

		public RuntimeModuleConfiguration[] Configuration { get; private set; }

		public string HashKey { get; private set; }

		public System.Collections.ObjectModel.ReadOnlyCollection<RuntimeModule> RuntimeModules
		{
			get
			{
				return this.runtimeModules.AsReadOnly();
			}
		}

		public static bool CheckRuntimeModuleName(string name, out string message, out string replacement)
		{
			if (string.IsNullOrEmpty(name))
			{
				message = "Invalid runtime module name: the name is empty.";
				replacement = string.Empty;
				return false;
			}
			replacement = Regex.Replace(name, "[^A-Za-z0-9_\\-\\.]", "_");
			if (replacement != name)
			{
				message = "Invalid runtime module name: '" + name + "' contains invalid characters.";
				return false;
			}
			message = name;
			return true;
		}

		public static bool CheckRuntimeConfiguration(RuntimeModuleConfiguration[] configuration, out string message)
		{
			if (configuration != null)
			{
				foreach (RuntimeModuleConfiguration moduleConfiguration in configuration)
				{
					if (moduleConfiguration == null || !Runtime.CheckRuntimeModuleName(moduleConfiguration.RuntimeModuleName, out message, out string replacement))
					{
						message = "Invalid runtime configuration.";
						return false;
					}
				}
			}
			message = string.Empty;
			return true;
		}

		internal void Load(RuntimeModuleConfiguration[] configuration, IEnumerable<RuntimeModule> modules)
		{
			this.Configuration = configuration ?? new RuntimeModuleConfiguration[0];
			this.runtimeModules.Clear();
			if (modules != null)
			{
				this.runtimeModules.AddRange(modules);
			}
			var names = new List<string>();
			foreach (RuntimeModuleConfiguration moduleConfiguration in this.Configuration)
			{
				names.Add(moduleConfiguration.RuntimeModuleName);
			}
			this.HashKey = string.Join(";", names).GetHashCode().ToString("X8");
			this.HasBeenLoaded = true;
			this.HasBeenUnloaded = false;
		}

		internal void Unload()
		{
			this.FiniteStateMachine.Abort();
			this.HasBeenUnloaded = true;
		}

		internal void Update()
		{
			this.FiniteStateMachine.Update();
		}
	}
}
