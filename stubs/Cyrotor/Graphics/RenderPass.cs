// Stand-in for the graphics layer's render pass identifier.
namespace Cyrotor.Graphics
{
	public struct RenderPass
	{
		public RenderPass(int index)
		{
			this.Index = index;
		}

		public int Index { get; private set; }
	}
}
