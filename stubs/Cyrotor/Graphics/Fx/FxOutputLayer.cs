// Stand-in for the graphics layer's effect output layer asset; nothing renders.
namespace Cyrotor.Graphics.Fx
{
	public class FxOutputLayer : UnityEngine.ScriptableObject
	{
		public enum SortMethodEnum
		{
			None = 0,
			PerDraw = 1,
			PerRenderer = 2,
			PerDrawPerRenderer = 3,
		}

		public const int QuickSortPerRendererMaxRendererIndex = 255;

		public SortMethodEnum SortMethod;

		public void AddPerRendererDrawToCommandBuffer(int rendererIndex, int renderMode, UnityEngine.MaterialPropertyBlock materialPropertyBlock, UnityEngine.Rendering.CommandBuffer commandBuffer)
		{
		}
	}
}
