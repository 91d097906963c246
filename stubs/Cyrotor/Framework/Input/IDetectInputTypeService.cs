// Stand-in for the framework's input type detection service.
namespace Cyrotor.Framework.Input
{
	public interface IDetectInputTypeService : IService
	{
		InputType GetLastInputType();

		bool IsDeviceAvailable(InputDeviceID deviceType);

		void Subscribe(InputTypeChanged callback);

		void Unsubscribe(InputTypeChanged callback);
	}
}
