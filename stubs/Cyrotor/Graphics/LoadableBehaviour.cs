// Stand-in for the graphics layer's component base that loads once its dependencies are resolved: a load tried before they are is tried again each frame while the component is enabled.
namespace Cyrotor.Graphics
{
	public abstract class LoadableBehaviour : UnityEngine.MonoBehaviour
	{
		private UnityEngine.Coroutine retryLoad;

		public bool Loaded { get; private set; }

		public bool DependenciesResolved()
		{
			return this.ResolveDependencies();
		}

		public bool LoadIFN()
		{
			if (!this.Loaded && this.ResolveDependencies())
			{
				this.Load();
				this.Loaded = true;
			}
			else if (!this.Loaded && this.isActiveAndEnabled && (this.retryLoad == null || this.retryLoad.finished))
			{
				this.retryLoad = this.StartCoroutine(this.DoRetryLoad());
			}
			return this.Loaded;
		}

		public void UnloadIFN()
		{
			if (this.Loaded)
			{
				this.Unload();
				this.Loaded = false;
			}
		}

		protected virtual bool ResolveDependencies()
		{
			return true;
		}

		protected virtual void Load()
		{
		}

		protected virtual void Unload()
		{
		}

		protected virtual void OnDisable()
		{
			this.UnloadIFN();
		}

		private System.Collections.IEnumerator DoRetryLoad()
		{
			while (!this.Loaded)
			{
				yield return null;
				if (!this.Loaded && this.ResolveDependencies())
				{
					this.Load();
					this.Loaded = true;
				}
			}
		}
	}
}
