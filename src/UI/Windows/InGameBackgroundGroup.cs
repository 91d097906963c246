/*
 * Shows the background windows only while in game and while no camera sequence runs. Outside the
 * in-game state the whole group is hidden instantly.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI.Windows
{
    public class InGameBackgroundGroup : WindowsGroup
    {
        public override void Refresh(WindowsSharedData data)
        {
            base.Refresh(data);
            if (data.CurrentGameState != WindowsSharedData.GameState.InGame)
            {
                this.HideAllWindows(true);
                return;
            }
            IUIService service = Services.GetService<IUIService>();
            bool isCameraSequenceRunning = service.IsCameraSequenceRunning;
            // A null window array counts as zero windows, so the loop is skipped.
            int windowCount = (this.windows != null) ? this.windows.Length : 0;
            for (int i = 0; i < windowCount; i++)
            {
                UIWindow window = this.windows[i];
                // These two window types are left out, so this camera-sequence rule does not drive
                // their visibility.
                if (!(window is BlackBarsWindow) && !(window is ArmyEvolvingSequenceWindow))
                {
                    WindowsUtils.UpdateWindowVisibility(window, !isCameraSequenceRunning, false);
                }
            }
        }
    }
}
