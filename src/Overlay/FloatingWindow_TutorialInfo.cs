/*
 * Debug window for inspecting and driving the presentation's tutorial controller. After the
 * readiness checks it shows a search field and two header buttons that choose the sort. Below them
 * are a scrolling list of tutorial names with their states and the current domain, subdomain,
 * level and categories, plus buttons that change or reset them. The list is a private copy of the
 * controller's elements. UpdateElements rebuilds, sorts and filters that copy only when
 * updateNeeded is set, by a search or sort change, an advanced controller frame or a missing list.
 * On Layout events the window width is then set and the window rect adjusted.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Tutorial;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay;

public class FloatingWindow_TutorialInfo : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
    /// <summary>
    /// Column widths for the name and status columns, which the rows and header buttons use.
    /// </summary>
    private const float TutorialNameWidth = 240f;

    private const float TutorialStatusWidth = 60f;

    private const float ExpandButtonWidth = 25f;

    private const float TutorialFailureWidth = 250f;

    private const float WindowWidthNoExpand = 345f;

    private ITutorialService tutorialService;

    private Vector2 scrollPosition;

    /// <summary>
    /// Sorted and possibly filtered copy of the controller's tutorial elements; after filtering it
    /// can be shorter than the controller's array.
    /// </summary>
    private TutorialElement[] elements;

    /// <summary>
    /// Buffer reused by each filter pass, cleared at its start.
    /// </summary>
    private List<TutorialElement> workingList = new List<TutorialElement>();

    /// <summary>
    /// Compared against the controller's Frame to decide whether the list needs rebuilding.
    /// </summary>
    private uint lastFrame;

    private string search = string.Empty;

    private bool showFailures;

    private bool sortByName = true;

    /// <summary>
    /// Set by search or sort changes and cleared at the end of UpdateElements.
    /// </summary>
    private bool updateNeeded = false;

    private GUIStyle headerButtonStyle;

    protected IRuntimeService RuntimeService { get; private set; }

    protected override void OnDrawWindowClientArea(int instanceId)
    {
        if (!base.IsVisible)
        {
            return;
        }

        GUI.color = Color.white;
        GUI.backgroundColor = Color.white;
        // Only readiness checks happen in this first scope. A failed check returns after disposing
        // the scope, so nothing below is drawn.
        using (new GUILayout.VerticalScope("Widget.ClientArea"))
        {
            if (this.RuntimeService == null)
            {
                GUILayout.Label("Waiting for the runtime service...");
                if (Event.current.type == EventType.Layout)
                {
                    this.RuntimeService = Services.GetService<IRuntimeService>();
                }

                return;
            }

            if (this.RuntimeService.Runtime == null || !this.RuntimeService.Runtime.HasBeenLoaded || this.RuntimeService.Runtime.FiniteStateMachine.CurrentState == null)
            {
                GUILayout.Label("Waiting for the runtime...");
                return;
            }

            if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
            {
                GUILayout.Label("Waiting for the runtime state...");
                return;
            }

            if (!Presentation.Presentation.HasBeenStarted)
            {
                GUILayout.Label("Waiting for the presentation...");
                return;
            }

            if (Snapshots.GameSnapshot == null || !Snapshots.GameSnapshot.Enabled)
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
        }

        // Created lazily because GUI.skin can only be read from inside GUI code; it left-aligns
        // header text in a box style.
        if (this.headerButtonStyle == null)
        {
            this.headerButtonStyle = new GUIStyle(GUI.skin.box)
            {
                alignment = TextAnchor.MiddleLeft
            };
        }

        using (new GUILayout.VerticalScope("Widget.ClientArea"))
        {
            // Search bar
            GUILayout.Space(5f);
            string searchText = GUILayout.TextField(this.search, GUILayout.Width(TutorialNameWidth));
            // Any change to the text, including clearing it, triggers a rebuild so the filter is
            // reapplied or removed.
            if (searchText != this.search)
            {
                this.search = searchText;
                this.updateNeeded = true;
            }

            // Headers
            using (new GUILayout.HorizontalScope(GUILayout.ExpandWidth(true)))
            {
                // The arrow marks the active sort. Clicking the column that is already active does
                // nothing, so only a real switch triggers a rebuild.
                if (GUILayout.Button(this.sortByName ? "Name ▼" : "Name", this.headerButtonStyle, GUILayout.Width(240f)) && !this.sortByName)
                {
                    this.sortByName = true;
                    this.updateNeeded = true;
                }

                if (GUILayout.Button(this.sortByName ? "Status" : "Status ▼", this.headerButtonStyle, GUILayout.Width(60f)) && this.sortByName)
                {
                    this.sortByName = false;
                    this.updateNeeded = true;
                }

                if (this.showFailures)
                {
                    GUILayout.Label("Failures", this.headerButtonStyle, GUILayout.Width(250f));
                }
            }

            // Update tutorial elements
            if (Presentation.Presentation.PresentationTutorialController.Frame > this.lastFrame || this.elements == null)
            {
                // A rebuild is forced when the controller's Frame exceeds lastFrame or no list
                // exists yet. This also ensures elements is non-null before the loop below reads
                // its length.
                this.updateNeeded = true;
            }

            if (this.updateNeeded)
            {
                this.UpdateElements();
            }

            scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, GUILayout.ExpandWidth(true));
            // The row count is the filtered length, and each row shows only the name and state.
            int elementCount = this.elements.Length;
            for (int i = 0; i < elementCount; i++)
            {
                ref TutorialElement element = ref this.elements[i];
                using (new GUILayout.HorizontalScope())
                {
                    GUILayout.Label(element.Definition.Name.ToString(), GUILayout.Width(TutorialNameWidth));
                    GUILayout.Label(element.State.ToString(), GUILayout.Width(TutorialStatusWidth));
                }
            }

            GUILayout.EndScrollView();

            // Domains, subdomains and miscs infos
            using (new GUILayout.VerticalScope(GUILayout.Width(330f)))
            {
                GUILayout.Space(5f);
                using (new GUILayout.HorizontalScope())
                {
                    GUILayout.Label("Current domain : " + Presentation.Presentation.PresentationTutorialController.CurrentDomain.ToString());
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Reset domain", "PopupWindow.ToolbarButton"))
                    {
                        Presentation.Presentation.PresentationTutorialController.ResetDomain();
                    }
                }

                GUILayout.Space(1f);
                GUILayout.Label("Current subdomain : " + Presentation.Presentation.PresentationTutorialController.CurrentSubDomain.ToString());
                GUILayout.Space(3f);
                TutorialLevel currentLevel = Presentation.Presentation.PresentationTutorialController.CurrentLevel;
                GUILayout.Label("Current level : " + currentLevel.ToString());
                GUILayout.Space(3f);
                GUILayout.Label("Current categories : " + Presentation.Presentation.PresentationTutorialController.CurrentCategory.ToString());

                // Miscs buttons
                GUILayout.Space(5f);
                using (new GUILayout.HorizontalScope())
                {
                    if (GUILayout.Button("Change Level", "PopupWindow.ToolbarButton"))
                    {
                        // Switches Novice to Expert; any other level goes to Novice.
                        TutorialLevel level = currentLevel == TutorialLevel.Novice ? TutorialLevel.Expert : TutorialLevel.Novice;
                        this.tutorialService.ChangeLevel(level);
                    }

                    if (GUILayout.Button("Toggle categories", "PopupWindow.ToolbarButton"))
                    {
                        // All becomes None; any other category value becomes All.
                        TutorialCategory category = this.tutorialService.Category == TutorialCategory.All ? TutorialCategory.None : TutorialCategory.All;
                        this.tutorialService.ChangeCategory(category);
                    }
                }

                GUILayout.Space(5f);
                if (GUILayout.Button("Reset all tutorials", "PopupWindow.ToolbarButton"))
                {
                    Presentation.Presentation.PresentationTutorialController.ResetTutorials();
                }

                GUILayout.Space(5f);
                if (GUILayout.Button("Force Update", "PopupWindow.ToolbarButton"))
                {
                    Presentation.Presentation.PresentationTutorialController.ForceUpdate();
                }
            }

            GUILayout.Space(5f);
        }

        // Set width back to default if the window is not expanded
        if (Event.current.type == EventType.Layout)
        {
            // Width changes only on Layout events, followed by AdjustWindowRect with the current
            // position: 605 while the failures column is shown, 345 (WindowWidthNoExpand)
            // otherwise.
            if (this.showFailures)
            {
                base.Width = 605f;
            }
            else
            {
                base.Width = 345f;
            }

            this.AdjustWindowRect(base.WindowPosition);
        }
    }

    /// <summary>
    /// Copies the controller's full element array into elements, resizing it when the lengths
    /// differ, then sorts and filters. Filtering replaces elements with a shorter array, so the
    /// next rebuild resizes it back. For example, with 10 controller elements and 3 matches,
    /// elements becomes length 3, and the following update resizes it to 10 before copying.
    /// </summary>
    private void UpdateElements()
    {
        TutorialElement[] allTutorialElements = Presentation.Presentation.PresentationTutorialController.AllTutorialElements;
        if (this.elements == null)
        {
            this.elements = new TutorialElement[allTutorialElements.Length];
        }

        if (this.elements.Length != allTutorialElements.Length)
        {
            Array.Resize(ref this.elements, allTutorialElements.Length);
        }

        allTutorialElements.CopyTo(this.elements, 0);

        // Apply sorting then filtering on the used array
        if (this.sortByName)
        {
            Array.Sort(this.elements, TutorialNameComparison);
        }
        else
        {
            // Array.Sort is not stable, so tutorials with equal state have no fixed relative order
            // under the status sort.
            Array.Sort(this.elements, TutorialStatusComparison);
        }

        if (!string.IsNullOrWhiteSpace(this.search))
        {
            this.FilterTutorial();
        }

        this.updateNeeded = false;
    }

    private int TutorialNameComparison(TutorialElement x, TutorialElement y)
    {
        // Ordinal, case-insensitive comparison of the definition names as strings.
        return string.Compare(x.Definition.Name.ToString(), y.Definition.Name.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    private int TutorialStatusComparison(TutorialElement x, TutorialElement y)
    {
        // Orders by the numeric value of State, ascending. The difference is negative, zero or
        // positive, as Sort expects.
        return (int)x.State - (int)y.State;
    }

    /// <summary>
    /// Keeps the elements whose name contains the search text, after lowercasing both sides, so a
    /// search "map" matches a name "WorldMapIntro". The order produced by the sort is preserved.
    /// </summary>
    private void FilterTutorial()
    {
        this.workingList.Clear();
        string lowerSearch = this.search.ToLower();
        int elementCount = this.elements.Length;
        for (int i = 0; i < elementCount; i++)
        {
            ref TutorialElement element = ref this.elements[i];
            if (element.Definition.Name.ToString().ToLower().Contains(lowerSearch))
            {
                this.workingList.Add(element);
            }
        }

        // elements becomes a new array of only the matches; no matches gives an empty list.
        this.elements = this.workingList.ToArray();
    }
}
