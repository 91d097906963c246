/*
 * Debug window that shows the title and description of the tutorial on top of the presentation's
 * tutorial controller, with a button to close it. Drawing stops with a waiting label at the first
 * unmet requirement. The requirements are checked in this order: runtime service, loaded runtime
 * with a current state, in-game state, started presentation, enabled game snapshot, then the
 * tutorial service.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Tutorial;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_TutorialFakeWindow : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
    protected IRuntimeService RuntimeService { get; private set; }

    private ITutorialService tutorialService;

    protected override void OnDrawWindowClientArea(int instanceId)
    {
        if (!base.IsVisible)
        {
            return;
        }

        GUI.color = Color.white;
        GUI.backgroundColor = Color.white;
        // Returning from inside this using block still disposes the scope, so the vertical group
        // is closed on every early exit.
        using (new GUILayout.VerticalScope("Widget.ClientArea"))
        {
            if (this.RuntimeService == null)
            {
                GUILayout.Label("Waiting for the runtime service...");
                // The runtime service is looked up only on Layout events, while the tutorial
                // service below is looked up on any event until it resolves.
                if (Event.current.type == EventType.Layout)
                {
                    this.RuntimeService = Services.GetService<IRuntimeService>();
                }

                return;
            }
            else if (this.RuntimeService.Runtime == null || !this.RuntimeService.Runtime.HasBeenLoaded || this.RuntimeService.Runtime.FiniteStateMachine.CurrentState == null)
            {
                GUILayout.Label("Waiting for the runtime...");
                return;
            }
            else if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
            {
                GUILayout.Label("Waiting for the runtime state...");
                return;
            }
            else if (!Presentation.Presentation.HasBeenStarted)
            {
                GUILayout.Label("Waiting for the presentation...");
                return;
            }
            else if (Snapshots.GameSnapshot == null || !Snapshots.GameSnapshot.Enabled)
            {
                GUILayout.Label("Waiting for snapshots...");
                return;
            }

            if (this.tutorialService == null)
            {
                this.tutorialService = Services.GetService<ITutorialService>();
                if (this.tutorialService == null)
                {
                    GUILayout.Label("Waiting for Tutorial service...");
                    return;
                }
            }

            TutorialElementDefinition tutorialElementDefinition = Presentation.Presentation.PresentationTutorialController.TopTutorialDefinition;
            bool hasTutorial = tutorialElementDefinition != null;
            // Title and description are localized from their localization keys on every draw.
            GUILayout.Label(hasTutorial ? TextUtils.Localize(tutorialElementDefinition.TitleLocalization.ToString()) : "No visible Tutorial");
            // With no tutorial on top the Close button is drawn disabled, so a click cannot pass a
            // null definition to OnTopTutorialClosed.
            GUI.enabled = hasTutorial;
            if (hasTutorial)
            {
                GUILayout.Label(TextUtils.Localize(tutorialElementDefinition.DescriptionLocalization.ToString()));
            }

            if (GUILayout.Button("Close Tutorial", "PopupWindow.ToolbarButton"))
            {
                Presentation.Presentation.PresentationTutorialController.OnTopTutorialClosed(tutorialElementDefinition);
            }

            // GUI.enabled is global GUI state, so it is restored here to keep later controls from
            // being drawn disabled.
            GUI.enabled = true;
            GUILayout.Space(5f);
        }
    }
}
