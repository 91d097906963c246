// Stand-in for the game's effects CameraRenderPipelineFlags.
namespace Cyrotor.Mercury.Fx.Rendering
{
	[System.Flags]
	public enum CameraRenderPipelineFlags
	{
		None = 0,
		Pending = 1 << 0,
		AlwaysDirty = 1 << 1,
		AllowMultipleRenderPerFrame = 1 << 2,
		Visible = 1 << 3,
		HasUI = 1 << 4,
	}
}
