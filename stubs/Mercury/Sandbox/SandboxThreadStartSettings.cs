// Stand-in for the game's simulation type SandboxThreadStartSettings.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class SandboxThreadStartSettings
	{
		public SandboxThreadStartSettings()
		{
		}

		public SandboxThreadStartSettings(object sandboxStartSettings)
		{
			this.SandboxStartSettings = sandboxStartSettings;
		}

		public object SandboxStartSettings;

		public Cyrotor.Serialization.SerializationFormat SerializationFormat;
	}
}
