// Stand-in for the graphics layer's options of a render context lookup.
namespace Cyrotor.Graphics
{
	[System.Flags]
	public enum RenderContextAccessFlags
	{
		Default = 0,
	}
}
