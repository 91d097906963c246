// Stand-in for the framework's render context identifiers.
namespace Cyrotor.Framework.Graphics
{
	public static class RenderContext
	{
		public const int Main = 0;
	}
}
