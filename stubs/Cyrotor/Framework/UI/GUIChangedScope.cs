// Stand-in for the framework's immediate-mode GUI scope that tells whether a control inside it changed.
using System;

namespace Cyrotor.Framework.UI
{
	public class GUIChangedScope : IDisposable
	{
		private readonly bool previousChanged;

		public GUIChangedScope()
		{
			this.previousChanged = UnityEngine.GUI.changed;
			UnityEngine.GUI.changed = false;
		}

		public bool Changed
		{
			get
			{
				return UnityEngine.GUI.changed;
			}
		}

		public void Dispose()
		{
			UnityEngine.GUI.changed = this.previousChanged || UnityEngine.GUI.changed;
		}
	}
}
