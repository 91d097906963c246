// Stand-in for the graphics layer's component base that loads once its dependencies are resolved.
namespace Cyrotor.Graphics
{
	public abstract class LoadableBehaviour : UnityEngine.MonoBehaviour
	{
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
	}
}
