// Stand-in for the maker's UI behaviour base: loads once, on demand, when it wakes under a loaded one, or, for a panel outside the windows groups, when it wakes.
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

		private void Awake()
		{
			for (Transform parent = this.transform.parent; parent != null; parent = parent.parent)
			{
				foreach (UIBehaviour owner in parent.gameObject.GetComponents<UIBehaviour>())
				{
					if (owner.Loaded)
					{
						this.LoadIfNecessary();
						return;
					}
				}
			}
			if (this is Windows.UIPanel && this.GetComponentInParent<Windows.UIWindowsGroup>(true) == null)
			{
				this.LoadIfNecessary();
			}
		}

		protected virtual void Unload()
		{
		}

		private protected virtual void OnLoadedChanged(bool loaded)
		{
		}
	}
}
