// Stand-in for the framework's marker for overlay windows whose height follows their content.
namespace Cyrotor.Framework.Overlay
{
	public interface IPopupWindowWithAdjustableWindowHeight
	{
	}
}
