/*
 * A presentation controller with no work of its own. Its start and shutdown coroutines only raise
 * the base class lifecycle notifications and finish in their first step. The serialized visual
 * settings reference is kept but never read.
 */
using Cyrotor;
using Cyrotor.Mercury.Runtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Graphics.Text;



namespace Cyrotor.Mercury.Presentation
{
    public class PresentationTerritoryDebugController : PresentationController
    {
        [SerializeField]
        private PresentationTerritoryVisualSettings visualSettings;

        public override IEnumerator DoStart()
        {
            OnPresentationControllerStarting();

            OnPresentationControllerStarted();

            yield break;
        }

        public override IEnumerator DoShutdown()
        {
            OnPresentationControllerShutdown();

            yield break;
        }
    }
}
