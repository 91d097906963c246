// Stand-in for the framework's input virtualisation service.
namespace Cyrotor.Framework.Interactions
{
	public interface IInputVirtualisationService : IService
	{
		void SetVirtualMousePosition(UnityEngine.Vector2 position);
	}
}
