// Stand-in for the game's effects FxComponentShurikenNewParticleAdder.
using Cyrotor.Graphics.Fx;

namespace Cyrotor.Mercury.Fx
{
	public class FxComponentShurikenNewParticleAdder : FxComponent
	{
		public Cyrotor.Graphics.Fx.IFxManager HxFxSystem;

		public void AddCPUParticle(ref Cyrotor.Mercury.Fx.CPUShurikenNewParticle arg0)
		{
		}

		public dynamic GetNewParticleUniqueId()
		{
			return default;
		}

		public void Register(Cyrotor.Mercury.Fx.IShurikenNewParticleAdderCompanion arg0)
		{
		}

		public void Unregister(Cyrotor.Mercury.Fx.IShurikenNewParticleAdderCompanion arg0)
		{
		}
	}
}
