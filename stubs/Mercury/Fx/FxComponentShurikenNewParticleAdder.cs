// Stand-in for the game's effects FxComponentShurikenNewParticleAdder.
using Cyrotor.Graphics.Fx;

namespace Cyrotor.Mercury.Fx
{
	public class FxComponentShurikenNewParticleAdder : FxComponent
	{
	}
}
