// Stand-in for the maker's UI windows service.
using System;
using System.Collections;

namespace Cyrotor.UI.Windows
{
	public interface IUIWindowsService
	{
		UITransform WindowsRoot { get; }

		bool CatchInputEvent(ref InputEvent inputEvent);

		void Dirtyfy();

		TWindow GetWindow<TWindow>() where TWindow : UIWindow;

		void HideWindow(UIWindow window, bool instant);

		void ShowWindow(UIWindow window, bool instant);

		void SpecificUpdate();

		void UpdateWindowsGroupVisibility(string windowsGroupName, bool visible, bool instant);

		void UpdateWindowVisibility(UIWindow window, bool visible, bool instant);

		void InstantiateAllGroups();

		IEnumerator DoLoadGroupsAndWindows(int criticity, string criticityName, Action<float> progressChanged);

		void UnloadGroupsAndWindows();

		void PauseGroupsAndWindowLoading(bool pause);

		IEnumerator DoReloadGroupsAndWindows(int criticity, string criticityName, Action<float> progressChanged);
	}
}
