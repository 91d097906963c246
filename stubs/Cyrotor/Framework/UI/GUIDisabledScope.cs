// Stand-in for the framework's immediate-mode GUI scope that disables the controls drawn inside it.
using System;

namespace Cyrotor.Framework.UI
{
	public struct GUIDisabledScope : IDisposable
	{
		private readonly bool previousEnabled;

		public GUIDisabledScope(bool disabled)
		{
			this.previousEnabled = UnityEngine.GUI.enabled;
			UnityEngine.GUI.enabled = this.previousEnabled && !disabled;
		}

		public void Dispose()
		{
			UnityEngine.GUI.enabled = this.previousEnabled;
		}
	}
}
