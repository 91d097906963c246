// Stand-in for the framework's mouse cursor service.
namespace Cyrotor.Framework.Presentation
{
	public interface IMouseCursorService : IService
	{
		void AddKey(StaticString key);

		void RemoveKey(StaticString key);

		bool HasKey(StaticString key);
	}
}
