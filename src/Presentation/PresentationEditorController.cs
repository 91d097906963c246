/*
 * Editor presentation controller: start and shutdown raise their notifications at once and finish
 * without waiting across frames.
 */
using System.Collections;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationEditorController : PresentationController
    {
        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();
            this.OnPresentationControllerStarted();

            yield break;
        }

        public override IEnumerator DoShutdown()
        {
            this.OnPresentationControllerShutdown();

            yield break;
        }
    }
}
