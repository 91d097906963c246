/*
 * Windows service that does nothing. Every query reports false or null, GetWindow and
 * GetWindowsGroup return the type's default, input is never consumed, and show, hide, visibility
 * and update calls are ignored. The loading coroutines end on their first step without reporting
 * progress. Most members are explicit interface implementations, so they are reached only through
 * IWindowsService or IUIWindowsService; PauseGroupsAndWindowLoading and GetWindowsGroup are
 * public.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    public class NullWindowsManager : IWindowsService, IUIWindowsService, Cyrotor.Framework.IService
    {
        UITransform IUIWindowsService.WindowsRoot
        {
            get
            {
                return null;
            }
        }

        bool IWindowsService.AnyInGameFullScreenOpened
        {
            get
            {
                return false;
            }
        }

        bool IWindowsService.IsGamePaused
        {
            get
            {
                return false;
            }
        }

        bool IWindowsService.IsHelpLayerScreenOpened
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returning false leaves every input event for other handlers.
        /// </summary>
        bool IUIWindowsService.CatchInputEvent(ref InputEvent inputEvent)
        {
            return false;
        }

        void IUIWindowsService.Dirtyfy()
        {
        }

        /// <summary>
        /// For a reference window type the default is null, so callers receive no window.
        /// </summary>
        TWindow IUIWindowsService.GetWindow<TWindow>()
        {
            return default(TWindow);
        }

        void IUIWindowsService.HideWindow(UIWindow window, bool instant)
        {
        }

        void IUIWindowsService.ShowWindow(UIWindow window, bool instant)
        {
        }

        void IUIWindowsService.SpecificUpdate()
        {
        }

        void IUIWindowsService.UpdateWindowsGroupVisibility(string windowsGroupName, bool visible, bool instant)
        {
        }

        void IUIWindowsService.UpdateWindowVisibility(UIWindow window, bool visible, bool instant)
        {
        }

        void IUIWindowsService.InstantiateAllGroups()
        {
        }

        /// <summary>
        /// Yields nothing, so a caller iterating it finishes immediately and progressChanged is
        /// never invoked.
        /// </summary>
        IEnumerator IUIWindowsService.DoLoadGroupsAndWindows(int criticity, string criticityName, Action<float> progressChanged)
        {
            yield break;
        }

        void IUIWindowsService.UnloadGroupsAndWindows()
        {
        }

        public void PauseGroupsAndWindowLoading(bool pause)
        {
        }

        IEnumerator IUIWindowsService.DoReloadGroupsAndWindows(int  criticity, string criticityName, Action<float> progressChanged)
        {
            yield break;
        }

        public T GetWindowsGroup<T>() where T : WindowsGroup
        {
            return default(T);
        }
    }
}
