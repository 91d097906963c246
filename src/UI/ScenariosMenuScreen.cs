/*
 * Main menu window that lists the visible scenario groups as cards, tracks the selected scenario,
 * and starts it or opens the load, settings or quit actions. Two card pools, big and small, are
 * loaded with callbacks that keep scenarioCards in step with the cards they report and wire each
 * card's Selection event. PostLoad builds the filtered, sorted group list, and each OnBeginShow
 * rebinds the group rows from it. OnEndHide clears the toggles and the selection, and Refresh
 * mirrors the selection onto the start button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Tutorial;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animators;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ScenariosMenuScreen : UIWindow
    {
        [SerializeField]
        private UITransform scenarioCardsGroupsTable;
        [SerializeField]
        private Transform scenarioCardsGroupPrefab;
        [SerializeField]
        private UITransform scenarioCardsPoolRoot;
        [SerializeField]
        private PrefabReference bigScenarioCardSample;
        [SerializeField]
        private PrefabReference smallScenarioCardSample;
        [SerializeField]
        private UIButton startScenarioButton;
        [SerializeField]
        private UILabel startScenarioButtonTitle;
        [SerializeField]
        private SquircleButton loadPreviousButton;
        [SerializeField]
        private SquircleButton systemSettingsButton;
        [SerializeField]
        private SquircleButton exitToDesktopButton;
        [SerializeField]
        private UILabel versionDescription;
        /// <summary>
        /// Holds the groups that are not hidden and have at least one valid scenario, sorted by
        /// SortingIndex. It is rebuilt in PostLoad and cleared in PreUnload.
        /// </summary>
        private readonly List<ScenariosGroupUIMapper> filteredScenariosGroupUIMappers = new();
        /// <summary>
        /// Holds the cards reported through ScenarioCardAdded and not yet through
        /// ScenarioCardRemoved. Its count decides the single-card behaviour in OnBeginShow and
        /// ScenarioCard_Selection.
        /// </summary>
        private readonly List<ScenarioCard> scenarioCards = new();
        private static readonly StaticString MessageModalWindowButtonStartScenarioMapper = new ("MessageModalWindowButtonStartScenario");
        private static readonly StaticString MessageModalWindowButtonResetTutorialAndStartScenarioMapper = new ("MessageModalWindowButtonResetTutorialAndStartScenario");
        /// <summary>
        /// Null until a card is chosen or a single card is preselected, and reset in OnEndHide.
        /// While it is null, Refresh disables the start button.
        /// </summary>
        private GameScenarioDefinition selectedScenario;
        private Pool<ScenarioCard> bigScenarioCardsPool;
        private Pool<ScenarioCard> smallScenarioCardsPool;

        protected override void Load()
        {
            base.Load();

            // Both pools share the same root and the same add and remove callbacks, so
            // scenarioCards gathers cards of both sizes.
            this.bigScenarioCardsPool.Load(this.scenarioCardsPoolRoot, this.bigScenarioCardSample, this.ScenarioCardAdded, this.ScenarioCardRemoved);
            this.smallScenarioCardsPool.Load(this.scenarioCardsPoolRoot, this.smallScenarioCardSample, this.ScenarioCardAdded, this.ScenarioCardRemoved);
        }

        protected override void Unload()
        {
            this.bigScenarioCardsPool.Unload();
            this.smallScenarioCardsPool.Unload();

            base.Unload();
        }

        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();
            this.versionDescription.Text = Cyrotor.Framework.Application.Version.ToString("V{0}.0.{1:D2}.{2:D4}-S{3} ({4}, build: {5})");

            this.startScenarioButton.LeftClick += this.StartScenarioButton_LeftClick;
            this.loadPreviousButton.LeftClick += this.LoadPreviousButton_LeftClick;
            this.systemSettingsButton.LeftClick += this.SystemSettingsButton_LeftClick;
            this.exitToDesktopButton.LeftClick += this.ExitToDesktopButton_LeftClick;

            // The list is built during PostLoad and not again on each show.
            this.RebuildListOfScenarioGroupUIMappers();
        }

        protected override void PreUnload()
        {
            this.filteredScenariosGroupUIMappers.Clear();

            this.startScenarioButton.LeftClick -= this.StartScenarioButton_LeftClick;
            this.loadPreviousButton.LeftClick -= this.LoadPreviousButton_LeftClick;
            this.systemSettingsButton.LeftClick -= this.SystemSettingsButton_LeftClick;
            this.exitToDesktopButton.LeftClick -= this.ExitToDesktopButton_LeftClick;

            base.PreUnload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            // Existing group rows are hidden and unbound first, which returns their cards to the
            // pools. Rows are then reserved for the current group count, and each row is bound to
            // one mapper.
            this.scenarioCardsGroupsTable.HideChildren<ScenarioCardsGroup>(this.UnbindScenarioCardsGroup);
            this.scenarioCardsGroupsTable.ReserveChildren(this.filteredScenariosGroupUIMappers.Count, this.scenarioCardsGroupPrefab);
            this.scenarioCardsGroupsTable.RefreshChildren<ScenarioCardsGroup, ScenariosGroupUIMapper>(this.filteredScenariosGroupUIMappers, this.BindScenarioCardsGroup);

            // With exactly one card in total, its scenario is preselected, so the start button is
            // enabled without a click.
            if (this.scenarioCards.Count == 1)
            {
                this.SelectScenario(this.scenarioCards[0].ScenarioDefinition);
            }
        }

        protected override void OnEndHide(bool instant)
        {
            base.OnEndHide(instant);

            // On hide, every toggle is switched off and the selection is cleared, so the next show
            // starts with nothing chosen unless only one card exists.
            int scenarioCardsCount = this.scenarioCards.Count;
            for (int iScenarioCard = 0; iScenarioCard < scenarioCardsCount; iScenarioCard++)
            {
                this.scenarioCards[iScenarioCard].SetState(false);
            }

            this.selectedScenario = null;
        }

        protected override void Refresh()
        {
            base.Refresh();

            // With a selection, the button becomes interactive and its text is the localized start
            // format filled with the scenario's title. With no selection, the button is not
            // interactive and shows the no-selection title and description keys.
            if(this.selectedScenario != null)
            {
                this.startScenarioButton.UITransform.InteractiveSelf = true;
                string scenarioTitle = Utils.DataUtils.GetTitle(this.selectedScenario.Name);
                this.startScenarioButtonTitle.Text = Utils.TextUtils.Localize("%ScenarioMenuScreenStartScenarioButtonFormat", scenarioTitle);
                this.startScenarioButtonTitle.GetTooltip().Message = "%ScenarioMenuScreenStartScenarioButtonDescription";
            }
            else
            {
                this.startScenarioButton.UITransform.InteractiveSelf = false;
                this.startScenarioButtonTitle.Text = "%ScenarioMenuScreenStartScenarioButtonNoSelectionTitle";
                this.startScenarioButtonTitle.GetTooltip().Message = "%ScenarioMenuScreenStartScenarioButtonNoSelectionDescription";
            }
        }

        private void RebuildListOfScenarioGroupUIMappers()
        {
            this.filteredScenariosGroupUIMappers.Clear();

            // A null mapper array counts as zero entries and leaves the list empty.
            int dataUIMapperCount = Utils.DataUtils.AllUIMappers?.Length ?? 0;
            for (int iUIMapper = 0; iUIMapper < dataUIMapperCount; iUIMapper++)
            {
                if (Utils.DataUtils.AllUIMappers[iUIMapper] is ScenariosGroupUIMapper scenariosGroupUIMapper)
                {
                    // Skip hidden scenario groups.
                    if (scenariosGroupUIMapper.Hidden)
                    {
                        continue;
                    }

                    // Groups whose ValidScenarios is null or empty are left out, so no empty row
                    // is built for them.
                    if ((scenariosGroupUIMapper.ValidScenarios?.Count ?? 0) > 0)
                    {
                        this.filteredScenariosGroupUIMappers?.Add(scenariosGroupUIMapper);
                    }
                }
            }

            // Sorts ascending by SortingIndex, so indices 3, 1, 2 end up in the order 1, 2, 3.
            // List.Sort is not stable, so groups with equal indices have no fixed relative order.
            this.filteredScenariosGroupUIMappers.Sort((left, right) => left.SortingIndex.CompareTo(right.SortingIndex));
        }

        /// <summary>
        /// Reads selectedScenario without a null check, so a selection must exist before this is
        /// called. It posts a state change to staging with the scenario's name and always returns
        /// true.
        /// </summary>
        private bool StartSelectedScenario()
        {
            IRuntimeService runtimeService = Services.GetService<IRuntimeService>();

            // Create runtime state parameter using the selected scenario name.
            RuntimeStateParameter runtimeStateParameter = new RuntimeStateScenarioParameter(this.selectedScenario.name);

            // Launch scenario through the RuntimeState_Staging state.
            runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), runtimeStateParameter);

            return true;
        }

        /// <summary>
        /// Resets all tutorial progress through the tutorial service, then starts the selected
        /// scenario by the same state change as StartSelectedScenario.
        /// </summary>
        private bool ResetTutorialAndStartSelectedScenario()
        {
            ITutorialService tutorialService = Services.GetService<ITutorialService>();
            tutorialService.ResetAllTutorial();

            return this.StartSelectedScenario();
        }

        /// <summary>
        /// Used as the binding callback for RefreshChildren. The index argument is not read here,
        /// and the group itself picks big or small cards from the two pools.
        /// </summary>
        private void BindScenarioCardsGroup(ScenarioCardsGroup scenarioCardsGroup, ScenariosGroupUIMapper scenariosGroupUIMapper, int index)
        {
            scenarioCardsGroup.Bind(scenariosGroupUIMapper, this.bigScenarioCardsPool, this.smallScenarioCardsPool);
        }

        private void UnbindScenarioCardsGroup(ScenarioCardsGroup scenarioCardsGroup)
        {
            scenarioCardsGroup.Unbind();
        }

        /// <summary>
        /// Each reported card is tracked, subscribed to Selection and switched off, so it starts
        /// without a leftover toggle state.
        /// </summary>
        private void ScenarioCardAdded(ScenarioCard scenarioCard)
        {
            this.scenarioCards.Add(scenarioCard);
            scenarioCard.Selection += this.ScenarioCard_Selection;
            scenarioCard.SetState(false);
        }

        /// <summary>
        /// Mirrors ScenarioCardAdded, so a removed card no longer reaches ScenarioCard_Selection.
        /// </summary>
        private void ScenarioCardRemoved(ScenarioCard scenarioCard)
        {
            this.scenarioCards.Remove(scenarioCard);
            scenarioCard.Selection -= this.ScenarioCard_Selection;
        }

        private void SelectScenario(GameScenarioDefinition scenario)
        {
            this.selectedScenario = scenario;
            // After the field changes, Dirtyfy is called, and Refresh then reads selectedScenario
            // to update the start button.
            this.Dirtyfy();
        }

        private void ScenarioCard_Selection(ScenarioCard scenarioCard)
        {
            // With a single card, switching it on starts the scenario at once, using the selection
            // made in OnBeginShow, instead of waiting for the start button.
            if (this.scenarioCards.Count == 1)
            {
                this.StartSelectedScenario();
                return;
            }

            this.SelectScenario(scenarioCard.ScenarioDefinition);

            // The other cards are switched off, so the cards act as a single-choice set while the
            // clicked card keeps its on state.
            int scenarioCardsCount = this.scenarioCards.Count;
            for (int iScenarioCard = 0; iScenarioCard < scenarioCardsCount; iScenarioCard++)
            {
                if (this.scenarioCards[iScenarioCard] != scenarioCard)
                {
                    this.scenarioCards[iScenarioCard].SetState(false);
                }
            }
        }

        private void LoadPreviousButton_LeftClick(IUIButton button)
        {
            // The load screen's mode is static and is set before the window is shown, so the
            // screen opens in load mode.
            LoadSavesScreen.Mode = LoadSavesScreen.GameSavesMode.Load;
            WindowsUtils.ShowWindow<LoadSavesScreen>();
        }

        private void StartScenarioButton_LeftClick(IUIButton button)
        {
            this.StartSelectedScenario();
        }

        private void SystemSettingsButton_LeftClick(IUIButton button)
        {
            WindowsUtils.ShowWindow<SystemSettingsScreen>();
        }

        private void ExitToDesktopButton_LeftClick(IUIButton button)
        {
            Cyrotor.Framework.Application.Quit();
        }
    }
}
