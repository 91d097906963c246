/*
 * Draws a diagnostic window for the state-share transaction service. It shows the service's
 * metadata attributes, the publisher buffer length, and the events held in the state share
 * snapshot, laid out two per row. It uses the same chain of readiness checks as other overlay
 * windows, each returning with a waiting label. The transaction service is fetched on every draw,
 * while the runtime service is cached once found. A file-based transaction manager also gets a
 * button that saves its buffer.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Framework.StateShare;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_StateShareUtils : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Scroll positions must outlive a single draw because IMGUI rebuilds the window each
        /// frame. Each scroll view has its own field, so the two scroll independently.
        /// </summary>
        private UnityEngine.Vector2 metadataScrollPosition;
        private UnityEngine.Vector2 eventScrollPosition;

        protected IRuntimeService RuntimeService
        {
            get;
            private set;
        }

        protected override void OnDrawWindowClientArea(Int32 instanceId)
        {
            // Using scopes close their groups even on the early returns below, which keeps begin
            // and end calls balanced.
            using (new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.ExpandWidth(true)))
            {
                if (this.RuntimeService == null)
                {
                    GUILayout.Label("Waiting for the runtime service...");

                    // The service is assigned only during Repaint so that the Layout and Repaint
                    // passes produce the same controls.
                    if (Event.current.type == EventType.Repaint)
                    {
                        this.RuntimeService = Services.GetService<IRuntimeService>();
                    }

                    return;
                }

                if (this.RuntimeService.Runtime == null || !this.RuntimeService.Runtime.HasBeenLoaded)
                {
                    GUILayout.Label("Waiting for the runtime...");
                    return;
                }

                if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState == null)
                {
                    GUILayout.Label("Waiting for the runtime...");
                    return;
                }

                if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
                {
                    GUILayout.Label("Waiting for the runtime state...");
                    return;
                }

                if (!Cyrotor.Mercury.Presentation.Presentation.HasBeenStarted)
                {
                    GUILayout.Label("Waiting for the presentation...");
                    return;
                }

                // This is looked up on every draw, not cached, so a service registered later is
                // picked up without reopening the window.
                var stateShare = Services.GetService<IStateShareTransactionService>();
                if (stateShare == null)
                {
                    GUILayout.Label("StateShareUtils requires a StateShareTransactionManager.");
                    return;
                }

                // =============== Metadata ===============
                using (new GUILayout.VerticalScope(GUILayout.Height(200f)))
                {
                    GUILayout.Label("======================= State Share Metadata =======================", "PopupWindow.MonospacedLabel");
                    var metadatas = stateShare.MetadataStateAttributes;
                    metadataScrollPosition = GUILayout.BeginScrollView(metadataScrollPosition);
                    foreach (var pair in metadatas)
                    {
                        using (new GUILayout.HorizontalScope())
                        {
                           // Each row puts the key on the left and the value's ToString on the
                           // right, pushed apart by FlexibleSpace.
                           GUILayout.Label(pair.Key, "PopupWindow.MonospacedLabel");
                           GUILayout.FlexibleSpace();
                           GUILayout.Label(pair.Value.ToString(), "PopupWindow.MonospacedLabel");
                        }
                    }
                    GUILayout.EndScrollView();
                }

                // ================ Publisher ================
                GUILayout.Label("======================= State Share Buffer =======================", "PopupWindow.MonospacedLabel");

                using (new GUILayout.HorizontalScope())
                {
                    GUILayout.Label("Buffer Size", "PopupWindow.MonospacedLabel");
                    GUILayout.FlexibleSpace();
                    // This is read from the service itself, so the buffer size shows even when the
                    // snapshot below is missing.
                    GUILayout.Label(stateShare.GetPublisherBufferLength().ToString(), "PopupWindow.MonospacedLabel");
                }

                // As in the Squadrons window, StateShareSnapshot is null-checked before use.
                if (Snapshots.StateShareSnapshot == null)
                {
                    GUILayout.Label("Waiting for the state share snapshot...");
                    // Returning here also hides the event list and the Share Buffer button.
                    return;
                }

                var data = Snapshots.StateShareSnapshot.PresentationData;
                // EventCount bounds the loop, not the array length, so events must hold at least
                // EventCount entries.
                var eventCount = data.EventCount;
               	using (new GUILayout.HorizontalScope())
                {
                    GUILayout.Label("Event Count", "PopupWindow.MonospacedLabel");
                    GUILayout.FlexibleSpace();
                    GUILayout.Label(eventCount.ToString(), "PopupWindow.MonospacedLabel");
                }

                using (new GUILayout.VerticalScope(GUILayout.Height(200f)))
                {
                    eventScrollPosition = GUILayout.BeginScrollView(eventScrollPosition);

                    var events = data.PublisherEvents.Data;

                    // We display 2 columns
                    for (int i = 0; i < eventCount; i += 2)
                    {
                        using (new GUILayout.HorizontalScope())
                        {
                            this.DisplayStateShareScreenInfo(events[i]);

                            if (i + 1 < eventCount)
                            {
                                GUILayout.Space(20);

                                this.DisplayStateShareScreenInfo(events[i + 1]);
                            }
                        }

                        // Adds vertical space after each two-event row.
                        GUILayout.Space(20);
                    }
                    GUILayout.EndScrollView();
                }

                // Only a FileStateShareTransactionManager gets the button. Other implementations
                // show nothing here.
                var fileStateShare = stateShare as FileStateShareTransactionManager;
                if (fileStateShare != null)
                {
                    using (new GUILayout.VerticalScope())
                    {
                        GUILayout.FlexibleSpace();

                        if (GUILayout.Button("Share Buffer"))
                        {
                            // Called on the frame the button is clicked, from within the draw.
                            fileStateShare.SaveSetBuffer();
                        }

                        GUILayout.FlexibleSpace();
                    }
                }
            }
        }

        /// <summary>
        /// Draws one event as a vertical block: the title, then rows for category and calculated
        /// priority, each with a label on the left and the value on the right.
        /// </summary>
        private void DisplayStateShareScreenInfo(StateShareInfo eventInfo)
        {
            using (new GUILayout.VerticalScope())
            {
                GUILayout.Label(eventInfo.Title, "PopupWindow.MonospacedLabel");

                using (new GUILayout.HorizontalScope())
                {
                    GUILayout.Label("Category", "PopupWindow.MonospacedLabel");
                    GUILayout.FlexibleSpace();
                    GUILayout.Label(eventInfo.Category.ToString(), "PopupWindow.MonospacedLabel");
                }

                using (new GUILayout.HorizontalScope())
                {
                    GUILayout.Label("Calculated Priority", "PopupWindow.MonospacedLabel");
                    GUILayout.FlexibleSpace();
                    GUILayout.Label(eventInfo.CalculatedPriority.ToString(), "PopupWindow.MonospacedLabel");
                }
            }
        }
    }
}
