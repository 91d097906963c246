// Stand-in for the maker's interface of a component that follows the screen resolution.
namespace Cyrotor.UI
{
	public interface IUIResolutionDependent
	{
		void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight);
	}
}
