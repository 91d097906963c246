using Cyrotor.Framework;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI.Windows
{
	/// <summary>
	/// Extends the base UI window service with in-game pause, fullscreen and help layer state.
	/// </summary>
	public interface IWindowsService : IUIWindowsService, IService
	{
		bool AnyInGameFullScreenOpened { get; }

		bool IsGamePaused { get; }

		bool IsHelpLayerScreenOpened { get; }

		/// <summary>
		/// Looks up a window group by type; T must derive from WindowsGroup.
		/// </summary>
		T GetWindowsGroup<T>() where T : WindowsGroup;
	}
}
