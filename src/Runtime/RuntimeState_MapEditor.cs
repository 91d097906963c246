/*
 * Runtime state for the map editor, entered like RuntimeState_InGame: Begin releases the "runtime"
 * loading screen lock, and DoRun posts a change to the "MapEditor" view.
 */
using System.Collections;

using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;

namespace Cyrotor.Mercury.Runtime
{
    internal class RuntimeState_MapEditor : RuntimeState
    {
        #region FiniteState Members

        public override void Begin(params object[] parameters)
        {
            base.Begin(parameters);

            LoadingScreen.Unlock("runtime");
        }

        #endregion

        #region Methods

        protected override IEnumerator DoRun(params object[] parameters)
        {
            yield return base.DoRun(parameters);

            IViewService viewService = Services.GetService<IViewService>();
            // With no view service registered the view is left unchanged; otherwise the state's
            // parameters pass to the view as given.
            if (viewService != null)
            {
                viewService.PostViewChange("MapEditor", parameters);
            }
        }
        
        #endregion
    }
}
