// Stand-in for the framework's overlay scope that disables the immediate-mode controls drawn inside it.
using System;

namespace Cyrotor.Framework.Overlay
{
	public sealed class GUIEnabledScope : IDisposable
	{
		private readonly bool previousEnabled;

		public GUIEnabledScope(bool enabled)
		{
			this.previousEnabled = UnityEngine.GUI.enabled;
			UnityEngine.GUI.enabled = this.previousEnabled && enabled;
		}

		public void Dispose()
		{
			UnityEngine.GUI.enabled = this.previousEnabled;
		}
	}
}
