// Stand-in for the graphics layer's effect renderer component; nothing renders.
namespace Cyrotor.Graphics.Fx
{
	public class FxComponentRenderer : FxComponent
	{
		public int RenderMode { get; set; }

		public void AddDataToMaterialPropertyBlock(UnityEngine.MaterialPropertyBlock materialPropertyBlock)
		{
		}
	}
}
