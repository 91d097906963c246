/*
 * Runtime state for play. Begin releases the loading screen's "runtime" lock, and DoRun asks the
 * view service for the "InGame" view; End clears startup state-share data.
 */
using System.Collections;

using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Mercury.StateShare;

namespace Cyrotor.Mercury.Runtime
{
    internal class RuntimeState_InGame : RuntimeState
    {
        #region FiniteState Members

        public override void Begin(params object[] parameters)
        {
            base.Begin(parameters);

            LoadingScreen.Unlock("runtime");
        }

        public override void End(bool abort)
        {
            // The null-conditional call tolerates a missing buffer manager service; clearing
            // happens before base.End runs.
            Services.GetService<IStateShareBufferManagerService>()?.ClearStartupData();

            base.End(abort);
        }
        
        #endregion

        #region Methods

        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun(parameters);

            IViewService viewService = Services.GetService<IViewService>();
            if (viewService != null)
            {
                // The state's own parameters are forwarded to the view unchanged.
                viewService.PostViewChange("InGame", parameters);
            }
        }
        
        #endregion
    }
}
