// Stand-in for the terrain renderer's compute shaders that the hexagon buffers are built with; nothing runs on a GPU.
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Terrain
{
	public class ConstHexBufferComputeShaderSettings
	{
		public ComputeShaderMaterial SynchronizeMapDataComputeShader;
	}
}
