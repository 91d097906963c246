/*
 * Draws a debug overlay window with one button for each public static field of AudioEvents;
 * clicking a button sends that event through IAudioModulesService. The service is looked up lazily
 * during repaint. The event list is built once by reflection and stored in a static array that all
 * instances of the window share.
 */
#region Using Directives

using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Audio;
using Cyrotor.UI;
using Cyrotor.Wwise.Audio;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_AudioEvents : FloatingWindow
    {
        /// <summary>
        /// Built on the first draw after the service is found and never rebuilt, so later windows
        /// reuse it.
        /// </summary>
        private static StaticString[] reflectedEventNames;

        private IAudioModulesService AudioModulesService { get; set; }

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;

            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

            if (this.AudioModulesService != null)
            {
                if(reflectedEventNames == null)
                {
                    GenerateReflectedEventNames();
                }

                this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition);
                {
                    for (int i = 0; i < reflectedEventNames.Length; i++)
                    {
                        StaticString audioEventName = reflectedEventNames[i];
                        if (GUILayout.Button(audioEventName.ToString()))
                        {
                            this.AudioModulesService.SendAudioEvent(audioEventName);
                        }
                    }
                }
                GUILayout.EndScrollView();
            }
            else
            {
                GUILayout.Label("Waiting for the audio module service...");
                // The lookup runs only during Repaint, so both IMGUI passes of a frame draw the
                // same controls.
                if (Event.current.type == EventType.Repaint)
                {
                    this.AudioModulesService = Services.GetService<IAudioModulesService>();
                }
            }

            GUILayout.EndVertical();
        }

        private static void GenerateReflectedEventNames()
        {
            // Button order follows the order reflection returns, which .NET does not guarantee.
            // The cast below throws InvalidCastException for any public static field whose value
            // is not a StaticString.
            FieldInfo[] fields = typeof(AudioEvents).GetFields(BindingFlags.Public | BindingFlags.Static);

            reflectedEventNames = new StaticString[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo item = fields[i];                
                reflectedEventNames[i] = (StaticString)item.GetValue(null);
            }
        }

        private Vector2 scrollPosition = Vector2.zero;
    }
}
