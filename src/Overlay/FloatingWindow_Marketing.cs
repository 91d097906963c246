/*
 * Provides in-game toggles for presentation features: frontiers, battle feedback, unit feedbacks,
 * UI and tooltip visibility, plus a foldout that hosts the camera controller's own layer GUI.
 * Before drawing, it waits for the runtime service, a loaded runtime in the in-game state and a
 * started presentation. Each toggle flips a value and pushes it straight to the matching
 * presentation or UI component.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_Marketing : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
		/// <summary>
		/// These flags assume frontiers, battles and unit feedbacks start visible; they change only
		/// through clicks in this window and are not serialized.
		/// </summary>
		[NonSerialized]
		private bool showFrontiers = true;

		[NonSerialized]
		private bool showBattle = true;

		[NonSerialized]
		private bool showEntityFeedbacks = true;

		[NonSerialized]
		private bool cameraLayersFoldout;

		protected IRuntimeService RuntimeService { get; private set; }

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			if (!IsVisible)
			{
				return;
			}
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			if (RuntimeService == null)
			{
				using (new GUILayout.VerticalScope("Widget.ClientArea"))
				{
					GUILayout.Label("Waiting for the runtime service...");
				}
				// Deferred to a Repaint event so the controls drawn match across one frame's
				// Layout and Repaint passes.
				if (Event.current.type == EventType.Repaint)
				{
					RuntimeService = Services.GetService<IRuntimeService>();
				}
			}
			else
			{
				if (RuntimeService.Runtime == null || !RuntimeService.Runtime.HasBeenLoaded || RuntimeService.Runtime.FiniteStateMachine.CurrentState == null)
				{
					using (new GUILayout.VerticalScope("Widget.ClientArea"))
					{
						GUILayout.Label("Waiting for the runtime...");
						return;
					}
				}
				if (RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
				{
					using (new GUILayout.VerticalScope("Widget.ClientArea"))
					{
						GUILayout.Label("Waiting for the runtime state...");
						return;
					}
				}
				if (!Presentation.Presentation.HasBeenStarted)
				{
					using (new GUILayout.VerticalScope("Widget.ClientArea"))
					{
						GUILayout.Label("Waiting for the presentation...");
						return;
					}
				}
				using (new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.Height(64f)))
				{
					if (GUILayout.Button(showFrontiers ? "Hide frontiers" : "Show frontiers"))
					{
						showFrontiers = !showFrontiers;
						Presentation.Presentation.PresentationFrontiersController.DisplayAllFrontiers(showFrontiers);
					}
					if (GUILayout.Button(showBattle ? "Hide battle" : "Show battle"))
					{
						showBattle = !showBattle;
						RenderContextAccess.GetInstance<IWorldMapProvider>(0).WorldMapFeedbackProvider.ShowBattles(showBattle);
					}
					if (GUILayout.Button(showEntityFeedbacks ? "Hide unit feedbacks" : "Show unit feedbacks"))
					{
						showEntityFeedbacks = !showEntityFeedbacks;
						// The holder manager takes a Hide flag, so the sense is inverted: showing
						// feedbacks sets Hide to false.
						Presentation.Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.Hide = !showEntityFeedbacks;
					}
					// Unlike the three flags above, these two buttons read the service's current
					// state on every draw, so their labels follow changes made outside this
					// window.
					IUIService service = Services.GetService<IUIService>();
					if (GUILayout.Button(service.IsUiVisible ? "Hide UI (Shift+F10)" : "Show UI (Shift+F10)"))
					{
						service.IsUiVisible = !service.IsUiVisible;
					}
					if (GUILayout.Button(service.AreTooltipsVisible ? "Hide Tooltips (Ctrl+Shift+F10)" : "Show Tooltips (Ctrl+Shift+F10)"))
					{
						service.AreTooltipsVisible = !service.AreTooltipsVisible;
					}
					using (new GUILayout.VerticalScope("Box", new GUILayoutOption[0]))
					{
						string text = ((!cameraLayersFoldout) ? "► Camera layers" : "▼ Camera layers");
						if (GUILayout.Button(text, GUI.skin.label, new GUILayoutOption[0]))
						{
							cameraLayersFoldout = !cameraLayersFoldout;
						}
						if (cameraLayersFoldout)
						{
							float gUIHeight = Presentation.Presentation.PresentationCameraController.GetGUIHeight();
							// Reserves a layout rect as wide as the window and as tall as the
							// camera controller asks for, then lets the controller draw its own
							// GUI inside it.
							Rect rect = GUILayoutUtility.GetRect(base.Width, gUIHeight);
							Presentation.Presentation.PresentationCameraController.ShowGUI(rect);
						}
					}
				}
			}
		}
    }
}
