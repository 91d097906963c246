/*
 * Single callback for a change of UI input device.
 */
namespace Cyrotor.Mercury.UI
{
	public interface IUIInputDeviceDependent
	{
		void OnInputDeviceChanged();
	}
}
