/*
 * Base window for in-game screens that tracks whether the presentation layer is running and offers
 * empty virtual hooks for cursor, local empire and end-turn lock changes. Any visibility change
 * made once the UI state has reached Presentation marks the shared windows service dirty.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI.Windows
{
    public class GameWindow : UIWindow
    {
        protected bool PresentationStarted { get; private set; }

        public override IEnumerator OnGameStarted(Cyrotor.Framework.Game.Game game)
        {
            yield return base.OnGameStarted(game);
            yield break;
        }


        public virtual IEnumerator OnPresentationStarted()
        {
            this.PresentationStarted = true;
            yield break;
        }


        public virtual void OnPresentationShuttingDown()
        {
            // Hides the window instantly, then clears the flag that OnPresentationStarted set.
            WindowsUtils.HideWindow(this, true);
            this.PresentationStarted = false;
        }


        public virtual void OnCursorChange(Cursor cursor)
        {
        }


        public virtual void OnLocalEmpireChange(int localEmpireIndex)
        {
        }


        public virtual void OnUILockedByEndTurnChange(bool isUILockedByEndTurn)
        {
        }


        protected override void OnVisibilityChanged(VisibilityState oldState, VisibilityState newState)
        {
            base.OnVisibilityChanged(oldState, newState);
            IUIService service = Services.GetService<IUIService>();
            // Relies on the UIState ordering: states at or past Presentation mark the service
            // dirty, while earlier states and a missing service skip it.
            if (service != null && service.UIState >= UIState.Presentation)
            {
                WindowsUtils.WindowsService.Dirtyfy();
            }
        }
    }
}
