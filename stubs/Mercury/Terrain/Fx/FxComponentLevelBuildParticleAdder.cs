// Stand-in for the terrain renderer's effect component that adds level build particles; nothing renders.
using Cyrotor.Graphics.Fx;

namespace Cyrotor.Mercury.Terrain.Fx
{
	public class FxComponentLevelBuildParticleAdder : FxComponent
	{
	}
}
