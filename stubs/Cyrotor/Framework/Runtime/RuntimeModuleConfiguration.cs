// Stand-in for the framework's runtime module selection.
using System;

namespace Cyrotor.Framework.Runtime
{
	[Serializable]
	public class RuntimeModuleConfiguration
	{
		public RuntimeModuleConfiguration(string runtimeModuleName)
		{
			this.RuntimeModuleName = runtimeModuleName;
		}

		public string RuntimeModuleName { get; }

		public StaticString ModuleName
		{
			get
			{
				return new StaticString(this.RuntimeModuleName);
			}
		}

		public override string ToString()
		{
			return this.RuntimeModuleName;
		}
	}
}
