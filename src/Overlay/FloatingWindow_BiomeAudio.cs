/*
 * Lists per-biome audio data from the scene's BiomeAudioModule as a four-column table: index,
 * name, surface proportion and panoramic value. The draw method first obtains the audio modules
 * service, then asks it for the module and calls the header and line helpers. Both helpers read
 * the shared ColumnWidth array, so headers and cells line up.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Interop;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_BiomeAudio : FloatingWindow
    {
        #region Private members
        
        /// <summary>
        /// The width of columns in the report window.
        /// </summary>
        private static readonly float[] ColumnWidth = new float[] { 50, 200, 50, 75 };
        
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the audio modules service.
        /// </summary>
        IAudioModulesService AudioModulesService { get; set; }

        #endregion
        #region Overrides
        
        /// <summary>
        /// Called when to draw GUI of this window.
        /// </summary>
        /// <param name="instanceId">The instance ID of this window.</param>
        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;

            GUILayout.BeginVertical(FloatingWindowManager.Styles.FloatingWindowClientArea, GUILayout.ExpandWidth(true));

            if (this.AudioModulesService != null)
            {
                BiomeAudioModule audioBiomeModule = null;
                // TryGetAudioModule fills audioBiomeModule through the ref parameter when a module
                // is found.
                if (this.AudioModulesService.TryGetAudioModule(ref audioBiomeModule))
                {
                    if (audioBiomeModule.BiomeDatas != null)
                    {
                        DrawAudioBiomeDataHeader();
                        // Draws one row per BiomeDatas entry, using the array index as the biome
                        // index.
                        for (int i = 0; i < audioBiomeModule.BiomeDatas.Length; i++)
                        {
                            DrawAudioBiomeDataLine(audioBiomeModule, i);
                        }
                    }
                }
                else
                {
                    GUILayout.Label(string.Format("No module of type `{0}` found in scene.", typeof(BiomeAudioModule).FullName));
                }
            }
            else
            {
                GUILayout.Label("Waiting for the audio module service...");

                // The service is looked up only during the Layout event, so the controls drawn
                // stay the same between the Layout and Repaint passes of one frame; the table
                // appears from a later frame on.
                if (Event.current.type == EventType.Layout)
                {
                    this.AudioModulesService = Services.GetService<IAudioModulesService>();
                }
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// Draws the audio biome data header.
        /// </summary>
        private static void DrawAudioBiomeDataHeader()
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label("ID", GUILayout.Width(ColumnWidth[0]));
            GUILayout.Label("Name", GUILayout.Width(ColumnWidth[1]));
            GUILayout.Label("Surface", GUILayout.Width(ColumnWidth[2]));
            GUILayout.Label("Panoramic", GUILayout.Width(ColumnWidth[3]));
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draws an audio biome line.
        /// </summary>
        private static void DrawAudioBiomeDataLine(BiomeAudioModule audioBiomeModule, int index)
        {
            BiomeAudioModule.BiomeData audioModuleBiomeData = audioBiomeModule.BiomeDatas[index];
            // Biomes with no hits are left out of the table.
            if (audioModuleBiomeData.NumHits > 0)
            {
                GUILayout.BeginHorizontal();

                // The index is shown as two-digit hex, so 10 prints as 0x0A.
                GUILayout.Label(string.Format("0x{0:X2}", index), GUILayout.Width(ColumnWidth[0]));

                string name = string.Empty;
                // The two fake indices get fixed names here; any other index is used directly to
                // look up a name in the world snapshot's BiomeDefinitions.
                if (index == BiomeAudioModule.FakeOceanBiomeIndex)
                {
                    name = "Biome_FakeOcean";
                }
                else if (index == BiomeAudioModule.FakeTerraIncognitaBiomeIndex)
                {
                    name = "Biome_FakeTerraIncognita";
                }
                else
                {
                    name = Snapshots.WorldSnapshot.PresentationData.BiomeDefinitions[index].Name.ToString();
                }

                GUILayout.Label(string.Format("\"{0}\"", name), GUILayout.Width(ColumnWidth[1]));

                // GetProportion takes TotalHits, the module-wide count. The #.00 format drops a
                // leading zero, so 0.5 prints as .50 and 1.25 as 1.25.
                GUILayout.Label(string.Format("{0:#.00}", audioModuleBiomeData.GetProportion(audioBiomeModule.TotalHits)), GUILayout.Width(ColumnWidth[2]));
                GUILayout.Label(string.Format("{0:#.00}", audioModuleBiomeData.NormalizedPanoramic), GUILayout.Width(ColumnWidth[3]));

                GUILayout.EndHorizontal();
            }
        }

        #endregion
    }
}
