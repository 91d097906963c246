/*
 * Lets the user edit display mode, resolution, quality level, vsync, frame-rate cap and cursor
 * lock through an IDisplaySettingsService. Until that service is found, the window shows a waiting
 * label and looks the service up on repaint events. Once found, it seeds the pending mode and
 * resolution from the service and builds the resolution list. Mode and resolution are kept as
 * pending strings and reach the service only when Apply Changes is pressed; quality, vsync, frame
 * rate and cursor lock are written to the service as soon as they change. Whenever the pending
 * mode changes, the resolution list is rebuilt and FindBestMatchingLatentResolution snaps the
 * pending resolution onto an entry of that list.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Display;
using Cyrotor.Framework.Overlay;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_DisplaySettings : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Resolutions narrower than 1280 or shorter than 720 are left out of the list.
        /// </summary>
        private const int MinimumWidth  = 1280;
        private const int MinimumHeight = 720;

        /// <summary>
        /// Pending mode name, matched against DisplayMode.names; it is not applied until Apply
        /// Changes is pressed.
        /// </summary>
        private string latentDisplayMode;
        /// <summary>
        /// Pending resolution as "WIDTHxHEIGHT", the same form as the entries of Resolutions.
        /// </summary>
        private string latentResolution;

        /// <summary>
        /// Stays null until the lookup in OnDrawWindowClientArea succeeds; every settings control
        /// is drawn only once it is set.
        /// </summary>
        protected IDisplaySettingsService DisplaySettingsService
        {
            get;
            private set;
        }

        /// <summary>
        /// Distinct "WIDTHxHEIGHT" strings for the pending mode, in the order Screen.resolutions
        /// gives them; empty for any mode name other than the three handled.
        /// </summary>
        private string[] Resolutions
        {
            get;
            set;
        }

        protected override void OnBecomeInvisible()
        {
            base.OnBecomeInvisible();
        }

        protected override void OnBecomeVisible()
        {
            base.OnBecomeVisible();
        }

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;

            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

            if (DisplaySettingsService != null)
            {
                var enabled = true;
                // In the editor the mode, resolution and Apply controls are drawn but disabled.
                if (UnityEngine.Application.isEditor)
                {
                    enabled = false;
                }

                GUI.enabled = enabled;
                GUILayout.BeginHorizontal();
                GUILayout.Label("Display Mode", GUILayout.Width(128.0f));
                // IndexOf returns -1 when the pending mode is not among the names, so no button
                // shows as selected; clicking any button then differs from -1 and sets the mode.
                int displayModeIndex = System.Array.IndexOf(DisplayMode.names, latentDisplayMode);
                int selectedDisplayModeIndex = GUILayout.Toolbar(displayModeIndex, DisplayMode.names, "PopupWindow.ToolbarButton", GUILayout.ExpandWidth(true));
                if (displayModeIndex != selectedDisplayModeIndex)
                {
                    latentDisplayMode = DisplayMode.names[selectedDisplayModeIndex];
                    // The list is rebuilt before the best-match step because that step searches
                    // the new list.
                    EnumerateResolutions(latentDisplayMode);
                    FindBestMatchingLatentResolution();
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("Display Resolution", GUILayout.Width(128.0f));
                // An index of -1 (pending value not listed) disables "<" and, if the list is
                // non-empty, lets ">" pick entry 0. With 3 entries and index 0, "<" is disabled
                // and ">" moves to index 1.
                int resolutionIndex = System.Array.IndexOf(Resolutions, latentResolution);
                GUI.enabled  = enabled;
                // Each button first resets GUI.enabled from the editor flag, then "&=" adds its
                // bounds check, so one button's disabled state does not carry over to the next
                // control.
                GUI.enabled &= (resolutionIndex > 0);
                if (GUILayout.Button("<", "PopupWindow.ToolbarButton", GUILayout.Width(16.0f)))
                {
                    latentResolution = Resolutions[resolutionIndex - 1];
                }
                GUI.enabled = enabled;
                GUILayout.Label(latentResolution, "PopupWindow.ToolbarButton", GUILayout.ExpandWidth(true));
                GUI.enabled  = enabled;
                GUI.enabled &= (resolutionIndex < (Resolutions.Length - 1));
                if (GUILayout.Button(">", "PopupWindow.ToolbarButton", GUILayout.Width(16.0f)))
                {
                    latentResolution = Resolutions[resolutionIndex + 1];
                }
                GUILayout.EndHorizontal();

                GUI.enabled  = enabled;
                // Apply is enabled only while the pending values differ from the service's current
                // ones, so after applying it stays disabled until another edit.
                GUI.enabled &= ((latentDisplayMode != DisplaySettingsService.DisplayMode) || (latentResolution != DisplaySettingsService.Resolution));
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Empty, GUILayout.Width(128.0f));
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Apply Changes", "PopupWindow.Button"))
                {
                    // Both pending values are stored before ChangeDisplaySettings is called, so
                    // that call sees the mode and resolution together.
                    DisplaySettingsService.DisplayMode = latentDisplayMode;
                    DisplaySettingsService.Resolution  = latentResolution;
                    DisplaySettingsService.ChangeDisplaySettings();
                }
                GUILayout.EndHorizontal();

                // The controls below are enabled even in the editor.
                GUI.enabled = true;

                int qualityLevel = QualitySettings.GetQualityLevel();
                GUILayout.BeginHorizontal();
                GUILayout.Label("Quality Level", GUILayout.Width(128.0f));
                // The toolbar index is a QualitySettings.names index, so the selected name is
                // passed to the service.
                int selectedQualityLevel = GUILayout.Toolbar(qualityLevel, QualitySettings.names, "PopupWindow.ToolbarButton", GUILayout.ExpandWidth(true));
                if (qualityLevel != selectedQualityLevel)
                {
                    DisplaySettingsService.QualityLevel = QualitySettings.names[selectedQualityLevel];
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                GUILayout.Label("VSync", GUILayout.Width(128.0f));
                // These two toggles act as radio buttons: each writes only when it is clicked
                // while its state is not the current one, so redraws that return the unchanged
                // state write nothing.
                if (GUILayout.Toggle((QualitySettings.vSyncCount == 0), "Off", "PopupWindow.Button", GUILayout.Width(80.0f)) && (QualitySettings.vSyncCount != 0))
                {
                    DisplaySettingsService.VSyncCount = 0;
                }
                if (GUILayout.Toggle((QualitySettings.vSyncCount != 0), "On", "PopupWindow.Button", GUILayout.Width(80.0f)) && (QualitySettings.vSyncCount == 0))
                {
                    DisplaySettingsService.VSyncCount = 1;
                }
                GUILayout.EndHorizontal();

                // The frame-rate slider is usable only while vsync is off.
                GUI.enabled = (QualitySettings.vSyncCount == 0);
                GUILayout.BeginHorizontal();
                GUILayout.Label("Maximum Framerate", GUILayout.Width(128.0f));
                // The slider ranges from 20 to 200, its float value is truncated to int, and
                // MaxFrameRate is assigned on every GUI pass; both slider and label read
                // Application.targetFrameRate.
                DisplaySettingsService.MaxFrameRate = (int)GUILayout.HorizontalSlider(UnityEngine.Application.targetFrameRate, 20.0f, 200.0f, "PopupWindow.HorizontalSlider", "PopupWindow.HorizontalSlider.Thumb", GUILayout.ExpandWidth(true));
                GUILayout.Label(UnityEngine.Application.targetFrameRate.ToString(), "PopupWindow.HorizontalSlider", GUILayout.Width(32.0f));
                GUILayout.EndHorizontal();

                GUI.enabled = true;

                GUILayout.BeginHorizontal();
                GUILayout.Label("Lock Cursor", GUILayout.Width(128.0f));
                // Same radio-button pattern as vsync, here for the cursor lock.
                if (GUILayout.Toggle((!DisplaySettingsService.LockCursor), "Unlocked", "PopupWindow.Button", GUILayout.Width(80.0f)) && DisplaySettingsService.LockCursor)
                {
                    DisplaySettingsService.LockCursor = false;
                }
                if (GUILayout.Toggle(DisplaySettingsService.LockCursor, "Locked", "PopupWindow.Button", GUILayout.Width(80.0f)) && (!DisplaySettingsService.LockCursor))
                {
                    DisplaySettingsService.LockCursor = true;
                }
                GUILayout.EndHorizontal();
            }
            else
            {
                GUILayout.Label("Waiting for the display settings service...");
                // The lookup happens only on Repaint, so the switch from the waiting label to the
                // controls takes effect from the next Layout event and the Layout and Repaint
                // passes of one frame draw the same controls.
                if (Event.current.type == EventType.Repaint)
                {
                    DisplaySettingsService = Framework.Services.GetService<IDisplaySettingsService>();
                    if (DisplaySettingsService != null)
                    {
                        latentDisplayMode = DisplaySettingsService.DisplayMode;
                        latentResolution  = DisplaySettingsService.Resolution;
                        EnumerateResolutions(latentDisplayMode);
                        FindBestMatchingLatentResolution();
                    }
                }
            }

            GUILayout.EndVertical();
        }

        private void EnumerateResolutions(string displayMode)
        {
            // Reset first, so a mode name not matched below leaves an empty list.
            Resolutions = new string[0];
            switch (displayMode)
            {
                case "Fullscreen":
                case "FullscreenWindow":
                    {
                        // The upper bound is the main display's native size; for example,
                        // 3840x2160 is dropped on a 2560x1440 display.
                        int maxWidth  = Display.main.systemWidth;
                        int maxHeight = Display.main.systemHeight;
                        var list      = new List<string>();
                        foreach (var resolution in UnityEngine.Screen.resolutions)
                        {
                            if (resolution.width < MinimumWidth || resolution.height < MinimumHeight || resolution.width > maxWidth || resolution.height > maxHeight)
                            {
                                continue;
                            }

                            // Screen.resolutions can list one size several times with different
                            // refresh rates; the Contains check keeps only the first.
                            string item = $"{resolution.width}x{resolution.height}";
                            if (!list.Contains(item))
                            {
                                list.Add(item);
                            }
                        }
                        Resolutions = list.ToArray();
                        break;
                    }

                case "Window":
                    {
                        int maxWidth  = Display.main.systemWidth;
                        int maxHeight = Display.main.systemHeight;
                        var list = new List<string>();
                        foreach (var resolution in UnityEngine.Screen.resolutions)
                        {
                            // Same bounds as the fullscreen cases, written as an inclusive test
                            // instead of an early continue.
                            if (resolution.width >= MinimumWidth && resolution.height >= MinimumHeight && resolution.width <= maxWidth && resolution.height <= maxHeight)
                            {
                                string item = $"{resolution.width}x{resolution.height}";
                                if (!list.Contains(item))
                                {
                                    list.Add(item);
                                }
                            }
                        }
                        Resolutions = list.ToArray();
                        break;
                    }
            }
        }

        private void FindBestMatchingLatentResolution()
        {
            int index = System.Array.IndexOf(Resolutions, latentResolution);
            // If there is no exact match, the pending value is rebuilt as "WIDTHxHEIGHT" from the
            // width and height parsed by DisplayManager.TryParseResolution, then searched again.
            if (index == -1 && DisplayManager.TryParseResolution(latentResolution, out var resolution))
            {
                latentResolution = $"{resolution.width}x{resolution.height}";
                index            = System.Array.IndexOf(Resolutions, latentResolution);
            }
            int lastIndex = Resolutions.Length - 1;
            // A listed value is kept as it is; with an empty list nothing can be chosen, so the
            // pending value stays unchanged.
            if (index != -1 || lastIndex < 0)
            {
                return;
            }

            // Otherwise the last list entry is used; for example, with ["1280x720", "1920x1080"] a
            // pending "1600x900" becomes "1920x1080".
            switch (latentDisplayMode)
            {
                case "Window":
                    latentResolution = Resolutions[lastIndex];
                    break;
                default:
                    if (latentDisplayMode == "Fullscreen" || latentDisplayMode == "FullscreenWindow")
                    {
                        latentResolution = Resolutions[lastIndex];
                    }

                    break;
            }
        }
    }
}
