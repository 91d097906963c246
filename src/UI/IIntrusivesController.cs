/*
 * Requests display of intrusive content by type and id, and reports whether any intrusive content
 * is displayed.
 */
namespace Cyrotor.Mercury.UI
{
	public interface IIntrusivesController
	{
		bool AnyIntrusiveDisplayed { get; }

		void RequestDisplay(IntrusiveData.Type type, int id);
	}
}
