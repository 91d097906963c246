// Stand-in for the game's effects GPU particle layout ShurikenNewParticle.
namespace Cyrotor.Mercury.Fx.GPUType
{
	public struct ShurikenNewParticle
	{
		public const int OneFrameParticleFlag = 1;
		public const int LocalParticleFlag = 2;

		public static int DisableCyclicMap;
		public static dynamic Position2DFlag;
	}
}
