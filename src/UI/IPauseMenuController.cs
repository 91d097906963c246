/*
 * Single-call contract that toggles the pause menu.
 */
namespace Cyrotor.Mercury.UI
{
	public interface IPauseMenuController
	{
		void TogglePauseMenu();
	}
}
