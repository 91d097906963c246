// Stand-in for the effects system's component base that feeds particles to the particle adder; it loads when it is enabled.
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;

namespace Cyrotor.Mercury.Fx
{
	public abstract class FxComponentShurikenNewParticleAdderCompanion : LoadableBehaviour, IShurikenNewParticleAdderCompanion
	{
		private IFxManager fxManager;

		protected IFxManager FxManager
		{
			get
			{
				return this.fxManager ?? (this.fxManager = RenderContextAccess.GetInstance<IFxManager>());
			}
		}

		public int RenderContext { get; set; }

		public bool Registered { get; private set; }

		protected void RegisterIFN()
		{
			this.Registered = true;
		}

		protected void UnregisterIFN()
		{
			this.Registered = false;
		}

		public abstract void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel);

		protected virtual bool AutoRegisterOnLoad()
		{
			return true;
		}

		protected virtual void OnEnable()
		{
			this.LoadIFN();
		}
	}
}
