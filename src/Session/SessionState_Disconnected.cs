/*
 * Reports a lost network connection: after any presentation start-up has finished, it shows a
 * localized connection-lost popup by sending the runtime to its out-of-game state.
 */
namespace Cyrotor.Mercury.Session
{
    using System.Collections;
    using Cyrotor.Framework;
    using Cyrotor.Framework.Runtime;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.Runtime;
    using static Cyrotor.Mercury.UI.Utils;

    internal class SessionState_Disconnected : SessionState
    {
        public SessionState_Disconnected(Cyrotor.Mercury.Session.Session session) : base(session)
        {
        }

        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun(parameters);
            // If the presentation is still starting, the loading screen is locked and the state
            // waits for start-up to end plus ten frames before showing the popup.
            if (global::Cyrotor.Mercury.Presentation.Presentation.Starting)
            {
                LoadingScreen.Lock("disconnected");
                while (global::Cyrotor.Mercury.Presentation.Presentation.Starting)
                {
                    yield return null;
                }
                yield return Coroutine.DoWaitForNumberOfFrames(10);
            }
            ExceptionPopup popup = new ExceptionPopup();
            popup.Title = TextUtils.Localize("%NetworkConnectionLostTitle", false);
            popup.Message = TextUtils.Localize("%NetworkConnectionLostDescription", false);
            IRuntimeService service = Services.GetService<IRuntimeService>();
            if (service == null)
            {
                // Thrown inside the coroutine, so SessionState's ExceptionHandler receives it.
                throw new MissingServiceException(typeof(IRuntimeService));
            }
            service.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new object[] { popup });
            yield break;

        }
    }
}
