/*
 * Draws an immediate-mode debug window for battles that is rebuilt on each GUI pass. It holds
 * toggles for the battle and air-strike cheats, sliders that force attacker and defender health
 * ratios, a choreography timescale, and frame-rate capping and randomizing, plus buttons that
 * reload the selected battle or dump its waiting action. Each widget compares its value before and
 * after drawing, and writes to the debug statics, registry, quality settings or coroutine only
 * when the value changed. Awake caches the cheat enum values and the starting vSync and target
 * frame rate, so the frame-rate controls can restore them later.
 */
using UnityEngine;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury;
using Cyrotor.Mercury.UI;
using Object = UnityEngine.Object;

namespace Cyrotor.Mercury.Presentation
{

    public class FloatingWindow_BattleDebug : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        
        /// <summary>
        /// Filled once in Awake, so each GUI pass reuses these values instead of calling
        /// Enum.GetValues again.
        /// </summary>
        private System.Array cheats;
        private System.Array airStrikeCheats;
        /// <summary>
        /// Whether the air-strike cheat list is expanded; its toggle, drawn in label style, acts as
        /// a collapsible header.
        /// </summary>
        private bool airStrikeCheatsToggle;
        private GUIStyle labelStyle;
        private static readonly string ClosedToggleName = "► AirStrike Cheats";
        private static readonly string OpenedToggleName = "▼ AirStrike Cheats";
        /// <summary>
        /// Mirrors the unlabelled checkbox beside the timescale slider; true while the random
        /// frame-rate coroutine should run.
        /// </summary>
        private bool useRandFrameRate;
        private bool useMaxFrameRate;
        /// <summary>
        /// Frame-rate cap in whole frames, set between 2 and 60 by the slider; it also serves as
        /// the exclusive upper bound for randomized rates.
        /// </summary>
        private int maxFrameRate = 60;
        /// <summary>
        /// The vSync count and target frame rate captured in Awake, restored when randomizing or
        /// capping is switched off.
        /// </summary>
        private int verticalSyncCountBefore;
        private int targetFrameRateBefore;
        /// <summary>
        /// Handle kept so the coroutine can be stopped on the same controller that started it.
        /// </summary>
        private UnityEngine.Coroutine randomizeFrameRateCoroutine;
        
        protected override void Awake()
        {
            base.Awake();
            cheats = System.Enum.GetValues(typeof(BattleCheatType));
            airStrikeCheats = System.Enum.GetValues(typeof(AirStrikeCheatType));

            // The snapshot is taken before any control here changes these settings, so switching
            // the controls off returns to the game's own values.
            verticalSyncCountBefore = UnityEngine.QualitySettings.vSyncCount;
            targetFrameRateBefore = UnityEngine.Application.targetFrameRate;
        }

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            using (new GUILayout.VerticalScope("Widget.ClientArea", GUILayout.Width(220), GUILayout.Height(250)))
            {
                GUILayout.BeginVertical();

                // Draw a toggle for each cheat
                for (int i = 0; i < this.cheats.Length; ++i)
                {
                    BattleCheatType cheatType = (BattleCheatType) this.cheats.GetValue(i);
                    bool oldValue = BattleDebug.GetCheat(cheatType);
                    // GetDisplayName adds spaces to the enum name, so ShowLinesFromPawns is
                    // labelled Show Lines From Pawns.
                    bool newValue = GUILayout.Toggle(oldValue, this.GetDisplayName(cheatType.ToString()));
                    // Only a click changes the value, so an untouched toggle writes nothing.
                    if (oldValue != newValue)
                    {
                        BattleDebug.SetCheat(cheatType, newValue, true);

                        // Show or hide all "line" components on pawns
                        if(cheatType == BattleCheatType.ShowLinesFromPawns)
                        {
                            // Applies the new state to every pawn already in the scene; pawns
                            // without a LineRenderer are skipped.
                            PresentationPawn[] presentationPawns = Object.FindObjectsOfType<PresentationPawn>();
                            foreach (PresentationPawn presentationPawn in presentationPawns)
                            {
                                if (presentationPawn.LineRenderer == null)
                                {
                                    continue;
                                }
                                presentationPawn.LineRenderer.enabled = newValue;
                                if(!newValue)
                                {
                                    // Hiding also drops every point, so the line holds no points
                                    // until something repopulates it.
                                    presentationPawn.LineRenderer.positionCount = 0;
                                }                                

                            }
                        }
                    }
                }

                bool recordPawnAnimationTimeline = GUILayout.Toggle(PresentationPawn.RecordPawnAnimationTimeline, "Record Timeline");
                if (PresentationPawn.RecordPawnAnimationTimeline != recordPawnAnimationTimeline)
                {
                    MercuryPreferences.RecordPawnAnimationTimeline = recordPawnAnimationTimeline;
                }
                
                if (GUILayout.Button("Reload"))
                {
                    ReloadBattle();
                }

                if (GUILayout.Button("Dump Waiting Action"))
                {
                    DumpWaitingAction();
                }

                // Draw a slider for each battle debug variable
                GUILayout.BeginHorizontal();
                {
                    // Maps a 0 to 1 ratio to a step from 0 to 9 by rounding up; 0.5 gives
                    // ceil(4.5) = 5, shown as 50% (5/9).
                    int inputX = Mathf.CeilToInt(BattleDebug.AttackerHealthRatio * 9.0f);
                    int inputY = Mathf.CeilToInt(BattleDebug.DefenderHealthRatio * 9.0f);
                    // Format arguments 0 and 1 are the percentages and 2 and 3 the steps, so the
                    // label reads attacker percent, attacker step, defender percent, defender
                    // step.
                    GUILayout.Label(string.Format("Health {0:0}% ({2}/9) {1:0}% ({3}/9)", BattleDebug.AttackerHealthRatio * 100, BattleDebug.DefenderHealthRatio * 100, inputX, inputY));
                }
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal();
                {
                    
                    float oldX = BattleDebug.AttackerHealthRatio;
                    BattleDebug.AttackerHealthRatio = GUILayout.HorizontalSlider(BattleDebug.AttackerHealthRatio, 0.0f, 1.0f, GUI.skin.horizontalSlider, GUI.skin.horizontalScrollbarThumb);
                    // Dragging either slider persists the new ratio in the registry and also turns
                    // forced health on, so moving a slider is enough to apply it.
                    if (oldX != BattleDebug.AttackerHealthRatio)
                    {
                        Cyrotor.Framework.Application.Registry.SetValue<float>("Debug/Cheats/Battle/BattleDebugX", BattleDebug.AttackerHealthRatio);
                        BattleDebug.UseHealthRatio = true;
                    }

                    float oldY = BattleDebug.DefenderHealthRatio;
                    BattleDebug.DefenderHealthRatio = GUILayout.HorizontalSlider(BattleDebug.DefenderHealthRatio, 0.0f, 1.0f, GUI.skin.horizontalSlider, GUI.skin.horizontalScrollbarThumb);
                    if (oldY != BattleDebug.DefenderHealthRatio)
                    {
                        Cyrotor.Framework.Application.Registry.SetValue<float>("Debug/Cheats/Battle/BattleDebugY", BattleDebug.DefenderHealthRatio);
                        BattleDebug.UseHealthRatio = true;
                    }

                    bool oldValue = BattleDebug.UseHealthRatio;
                    // The unlabelled checkbox at the end of the row switches the forced ratios on
                    // or off without moving the sliders, and its state is persisted under its own
                    // key.
                    BattleDebug.UseHealthRatio = GUILayout.Toggle(BattleDebug.UseHealthRatio, string.Empty, GUILayout.Width(20.0f));
                    if (oldValue != BattleDebug.UseHealthRatio)
                    {
                        Cyrotor.Framework.Application.Registry.SetValue<bool>("Debug/Cheats/Battle/BattleDebug", BattleDebug.UseHealthRatio);
                    }
                }
                GUILayout.EndHorizontal();

                // The timescale and random frame-rate controls appear only while the gameplay
                // settings service exists.
                if (PresentationBattleController.GameplaySettingsService != null)
                {
                    GUILayout.BeginHorizontal();
                    GUI.enabled = PresentationBattleController.GameplaySettingsService != null;
                    float oldTimescale = PresentationBattleController.GameplaySettingsService?.ChoreographyTimescale ?? 1.0f;
                    float newTimescale = oldTimescale;
                    // This label-styled button shows the current timescale; clicking it snaps back
                    // to 1.0, otherwise the slider sets a value from 0.05 to 5.
                    if (GUILayout.Button($"Timescale {oldTimescale:0.00}", GUI.skin.label, GUILayout.Width(70)))
                    {
                        newTimescale = 1.0f;
                    }
                    else
                    {
                        newTimescale = GUILayout.HorizontalSlider(oldTimescale, 0.05f, 5.0f, GUI.skin.horizontalSlider, GUI.skin.horizontalScrollbarThumb);
                    }
                    if (newTimescale != oldTimescale)
                    {
                        PresentationBattleController.GameplaySettingsService.ChoreographyTimescale = newTimescale;
                    }
                    GUI.enabled = true;
                    bool oldUseRand = useRandFrameRate;
                    useRandFrameRate = GUILayout.Toggle(useRandFrameRate, string.Empty, GUILayout.Width(20.0f));
                    if (oldUseRand != useRandFrameRate)
                    {
                        // Turning randomizing on disables vSync, because Unity ignores
                        // targetFrameRate while vSync is active, and runs the coroutine on the
                        // battle report controller.
                        if (useRandFrameRate)
                        {
                            UnityEngine.QualitySettings.vSyncCount = 0;
                            this.randomizeFrameRateCoroutine = Presentation.PresentationBattleReportController.StartCoroutine(DoRandomizeFrameRate());
                        }
                        else if (randomizeFrameRateCoroutine != null)
                        {
                            // Turning it off stops that coroutine and restores the vSync count and
                            // frame rate captured in Awake.
                            Presentation.PresentationBattleReportController.StopCoroutine(this.randomizeFrameRateCoroutine);
                            UnityEngine.QualitySettings.vSyncCount = this.verticalSyncCountBefore;
                            UnityEngine.Application.targetFrameRate = this.targetFrameRateBefore;
                        }
                    }
                    GUILayout.EndHorizontal();
                }

                GUILayout.BeginHorizontal();
                GUILayout.Label($"MaxFrameRate {maxFrameRate}", GUILayout.Width(70));
                int oldFrameRate = maxFrameRate;
                // The float slider value is truncated to an int, so the cap moves in whole frames
                // from 2 to 60.
                maxFrameRate = (int)GUILayout.HorizontalSlider(maxFrameRate, 2, 60, GUI.skin.horizontalSlider, GUI.skin.horizontalScrollbarThumb);
                // Moving the slider applies the cap at once: it ticks the checkbox, disables vSync
                // and sets the target rate.
                if (oldFrameRate != maxFrameRate)
                {
                    useMaxFrameRate = true;
                    UnityEngine.QualitySettings.vSyncCount = 0;
                    UnityEngine.Application.targetFrameRate = maxFrameRate;
                }
                bool oldValueMaxFrameRate = useMaxFrameRate;
                useMaxFrameRate = GUILayout.Toggle(useMaxFrameRate, string.Empty, GUILayout.Width(20.0f));
                if (oldValueMaxFrameRate != useMaxFrameRate)
                {
                    // Unticking restores the Awake values; ticking applies the current cap again
                    // with vSync off.
                    UnityEngine.QualitySettings.vSyncCount = useMaxFrameRate ? 0 : verticalSyncCountBefore;
                    UnityEngine.Application.targetFrameRate = useMaxFrameRate ? maxFrameRate : targetFrameRateBefore;
                }
                GUILayout.EndHorizontal();



                // GUI.skin can only be used during GUI calls, so the label style is fetched lazily
                // here rather than in Awake.
                if(labelStyle == null)
                {
                    labelStyle = GUI.skin.GetStyle("Label");
                }

                string AirStrikeCheatToggleName = airStrikeCheatsToggle ? OpenedToggleName : ClosedToggleName;
                // Drawn in label style so the toggle looks like a header; the arrow in its text
                // shows whether the list is open.
                airStrikeCheatsToggle = GUILayout.Toggle(airStrikeCheatsToggle, AirStrikeCheatToggleName, labelStyle);

                if (airStrikeCheatsToggle)
                {
                    for (int i = 0; i < airStrikeCheats.Length; ++i)
                    {
                        AirStrikeCheatType cheatType = (AirStrikeCheatType)airStrikeCheats.GetValue(i);

                        //Don't add the debug cheats or the default cheat
                        if(cheatType == AirStrikeCheatType.Debug)
                        {
                            continue;
                        }                                

                        if(cheatType == AirStrikeCheatType.None)
                        {
                            continue;
                        }

                        bool oldValue = AirStrikeDebug.GetCheat(cheatType);
                        bool newValue = GUILayout.Toggle(oldValue, GetDisplayName(cheatType.ToString()));
                        if (oldValue != newValue)
                        {
                            AirStrikeDebug.SetCheat(cheatType, newValue);
                        }
                    }
                }

                GUILayout.EndVertical();
            }
        }

        /// <summary>
        /// Targets the battle under the current battle-report cursor. Failing that, it takes the
        /// only battle when exactly one is loaded; with none or several it logs an error and
        /// returns. Nothing happens when there is no cursor controller.
        /// </summary>
        private static void ReloadBattle()
        {
            if (Presentation.PresentationCursorController != null)
            {
                BattleReportCursor currentBattleCursor = Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
                PresentationBattle presentationBattle = null;
                if (currentBattleCursor != null && currentBattleCursor.Battle != null)
                {
                    presentationBattle = currentBattleCursor.Battle;
                }
                else if (Presentation.PresentationBattleReportController.Battles != null && Presentation.PresentationBattleReportController.Battles.Count == 1)
                {
                    presentationBattle = Presentation.PresentationBattleReportController.Battles[0];
                }
                if (presentationBattle == null)
                {
                    Diagnostics.LogError("No battle selected");
                    return;
                }

                presentationBattle.Reload();
            }
        }

        /// <summary>
        /// Selects the battle the same way ReloadBattle does, then asks it to dump its waiting
        /// action.
        /// </summary>
        private static void DumpWaitingAction()
        {
            if (Presentation.PresentationCursorController != null)
            {
                BattleReportCursor currentBattleCursor = Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
                PresentationBattle presentationBattle = null;
                if (currentBattleCursor != null && currentBattleCursor.Battle != null)
                {
                    presentationBattle = currentBattleCursor.Battle;
                }
                else if (Presentation.PresentationBattleReportController.Battles != null && Presentation.PresentationBattleReportController.Battles.Count == 1)
                {
                    presentationBattle = Presentation.PresentationBattleReportController.Battles[0];
                }
                if (presentationBattle == null)
                {
                    Diagnostics.LogError("No battle selected");
                    return;
                }

                presentationBattle.DumpWaitingAction();
            }
        }

        /// <summary>
        /// Builds a label by inserting a space before each ASCII capital after the first character;
        /// an empty name returns an empty string.
        /// </summary>
        private string GetDisplayName(string enumName)
        {
            string displayName = string.Empty;
            for (int i = 0; i < enumName.Length; ++i)
            {
                char c = enumName[i];
                if (i > 0 && c >= 'A' && c <= 'Z')
                {
                    displayName += " ";
                }
                displayName += c;
            }
            return displayName;
        }

        /// <summary>
        /// Each frame picks a new target rate with Unity's integer Random.Range, whose upper bound
        /// is exclusive. With a cap of 60, rates run from 1 to 59, and a cap of 2 always gives 1.
        /// The loop runs until the coroutine is stopped.
        /// </summary>
        private System.Collections.IEnumerator DoRandomizeFrameRate()
        {
            while (true)
            {
                UnityEngine.Application.targetFrameRate = UnityEngine.Random.Range(1, maxFrameRate);
                yield return null;
            }
        } 

    }
}
