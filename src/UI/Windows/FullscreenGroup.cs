/*
 * Keeps fullscreen windows in a list in the order they were opened, so the exit input closes the
 * most recently opened one first. Showing a window that is already in the list does nothing, and
 * hiding a window the list doesn't hold never reaches the base group.
 */
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using System.Collections.Generic;

namespace Cyrotor.Mercury.UI.Windows
{
    public class FullscreenGroup : WindowsGroup
    {
        public override void ShowWindow(UIWindow window, bool instant = false)
        {
            if (!openedWindows.Contains(window))
            {
                openedWindows.Add(window);

                base.ShowWindow(window, instant);
            }
        }

        public override void HideWindow(UIWindow window, bool instant = false)
        {
            if (this.openedWindows.Remove(window))
            {
                base.HideWindow(window, instant);
            }
        }

        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }
            if (inputEvent.IsExitEvent() && this.openedWindows.Count > 0)
            {
                // The last entry is the newest open window. HideWindow removes it, so repeated
                // exit events walk back through the earlier ones.
                this.HideWindow(this.openedWindows[this.openedWindows.Count - 1], false);
                return true;
            }
            return false;
        }


        private List<UIWindow> openedWindows = new List<UIWindow>();
    }
}
