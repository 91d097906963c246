// Stand-in for the maker's UI behaviour base: loads once, on demand.
using UnityEngine;

namespace Cyrotor.UI
{
	public class UIBehaviour : MonoBehaviour, IUIBehaviour
	{
		public bool Loaded { get; private set; }

		public void LoadIfNecessary()
		{
			if (!this.Loaded)
			{
				this.Loaded = true;
				this.OnLoadedChanged(true);
				this.Load();
			}
		}

		public void UnloadIfNecessary()
		{
			if (this.Loaded)
			{
				this.Unload();
				this.Loaded = false;
				this.OnLoadedChanged(false);
			}
		}

		protected virtual void Load()
		{
		}

		protected virtual void Unload()
		{
		}

		private protected virtual void OnLoadedChanged(bool loaded)
		{
		}
	}
}
