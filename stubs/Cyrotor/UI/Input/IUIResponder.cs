// Stand-in for the maker's UI input responder interface.
namespace Cyrotor.UI.Interactables
{
	public interface IUIResponder
	{
		bool TryCatchEvent(ref InputEvent inputEvent);
	}
}
