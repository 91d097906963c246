// Stand-in for the graphics layer's interface of an object that knows the camera zoom ratio.
namespace Cyrotor.Graphics
{
	public interface ICameraZoomRatioProvider
	{
	}
}
