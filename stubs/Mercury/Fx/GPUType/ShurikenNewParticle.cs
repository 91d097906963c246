// Stand-in for the effects system's GPU layout of a particle.
namespace Cyrotor.Mercury.Fx.GPUType
{
	public struct ShurikenNewParticle
	{
		public const int OneFrameParticleFlag = 1;
		public const int LocalParticleFlag = 2;
		public const int Position2DFlag = 4;
		public const int DisableCyclicMap = 8;

		public UnityEngine.Vector3 Pos;
		public UnityEngine.Vector3 Direction;
		public UnityEngine.Vector3 Up;
		public UnityEngine.Vector4 Color;
		public UnityEngine.Vector3 Size;
		public float Speed;
		public float LifetimeMultiplier;
		public float StartLifetime;
		public int Flag;
		public int EvolverMaterialIndex;
		public int CentroidId;
		public uint UniqueId;
		public uint RevisionIndex;
		public ushort Multipurpose16Bit;
	}
}
