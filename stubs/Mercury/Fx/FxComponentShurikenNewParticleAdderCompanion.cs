// Stand-in for the effects system's component base that feeds particles to the particle adder; it loads when it is enabled, and registers with its effects manager's particle adder on load unless it registers itself.
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;

namespace Cyrotor.Mercury.Fx
{
	public abstract class FxComponentShurikenNewParticleAdderCompanion : LoadableBehaviour, IShurikenNewParticleAdderCompanion
	{
		private IFxManager fxManager;

		private FxComponentShurikenNewParticleAdder adder;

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
			if (!this.Registered)
			{
				this.adder = this.FxManager?.GetFxComponent<FxComponentShurikenNewParticleAdder>();
				if (this.adder != null)
				{
					this.adder.Register(this);
					this.Registered = true;
				}
			}
		}

		protected void UnregisterIFN()
		{
			if (this.Registered)
			{
				this.adder.Unregister(this);
				this.Registered = false;
			}
		}

		public abstract void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel);

		protected virtual bool AutoRegisterOnLoad()
		{
			return true;
		}

		protected override void Load()
		{
			if (this.AutoRegisterOnLoad())
			{
				this.RegisterIFN();
			}
		}

		protected override void Unload()
		{
			this.UnregisterIFN();
		}

		protected virtual void OnEnable()
		{
			this.LoadIFN();
		}
	}
}
