// Stand-in for the game's effects FxComponentBlobHgFxAnchorDataBuffer.
namespace Cyrotor.Mercury.Fx
{
	public class FxComponentBlobHgFxAnchorDataBuffer
	{
	}
}
