// Stand-in for the graphics layer's effect component that takes particles built on the CPU; nothing renders, added particles are counted.
namespace Cyrotor.Graphics.Fx
{
	public class FxComponentCPUParticleAdder<T> : FxComponent where T : struct
	{
		public int AddedParticleCount { get; private set; }

		public void AddCPUParticle(ref T particle)
		{
			this.AddedParticleCount++;
		}
	}
}
