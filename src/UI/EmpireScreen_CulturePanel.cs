/*
 * Hosts every culture section shown for one era and relays each lifecycle call to them in the
 * order that Load found them. Load collects the EmpireScreen_CulturePanelSection children and
 * loads each one before its own base load, then hooks the two buttons; Unload unhooks the buttons
 * before dropping the section array. Bind stores the era index, shows the buttons only when that
 * era is the current one, then binds each section with the same index. Unbind unbinds the sections
 * and resets the index to -1. Button clicks are forwarded as two argument-free events.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class EmpireScreen_CulturePanel : UIShowable
    {
        #region Events
        public event Action NextFactionChoiceRequested;
        public event Action CompetitiveDeedsRequested;
        #endregion

        #region Fields
        [SerializeField]
        private UIButton showNextFactionChoiceButton;
        [SerializeField]
        private UIButton showCompetitiveDeedsButton;
        /// <summary>
        /// -1 means no era is bound. Bind sets it and Unbind resets it.
        /// </summary>
        private int lastEraIndex = -1;
        private EmpireScreen_CulturePanelSection[] allSections;
        #endregion

        #region Properties
        public int EraIndex => this.lastEraIndex;
        #endregion

        #region Methods
        public IEnumerator DoPostLoad()
        {
            // Each section's coroutine is yielded in turn, so a section starts only after the
            // previous one finishes.
            for (int i = 0, count = this.allSections?.Length ?? 0; i < count; i++)
            {
                yield return this.allSections[i].DoPostLoad();
            }
        }

        public void PreUnload()
        {
            for (int i = 0, count = this.allSections?.Length ?? 0; i < count; i++)
            {
                this.allSections[i].PreUnload();
            }
        }

        public IEnumerator OnPresentationStarted()
        {
            for (int i = 0, count = this.allSections?.Length ?? 0; i < count; i++)
            {
                yield return this.allSections[i].OnPresentationStarted();
            }
        }

        public void OnPresentationShuttingDown()
        {
            for (int i = 0, count = this.allSections?.Length ?? 0; i < count; i++)
            {
                this.allSections[i].OnPresentationShuttingDown();
            }
        }

        public void Bind(int eraIndex)
        {
            // Stored before the sections are bound, because they receive the value through
            // EraIndex.
            this.lastEraIndex = eraIndex;

            // Only the active panel (could be main panel or secondary panel) displays buttons.
            bool isActivePanel = eraIndex == Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex;
            // For example, with current era 3 and ending era 3, the competitive-deeds button may
            // show but the next-faction button stays hidden.
            bool isTerminalEra = eraIndex == Snapshots.CivilizationSnapshot.PresentationData.EndingEraIndex;

            // Show / hide next era button.
            this.showNextFactionChoiceButton.UITransform.VisibleSelf = isActivePanel && isTerminalEra == false && ScenarioUtils.IsEraTransitionEnabled;
            // Shown only on the panel whose era is the current era, and only when the scenario
            // enables competitive deeds.
            this.showCompetitiveDeedsButton.UITransform.VisibleSelf = isActivePanel && ScenarioUtils.AreCompetitiveDeedsEnabled;

            for (int i = 0, count = this.allSections?.Length ?? 0; i < count; i++)
            {
                this.allSections[i].Bind(this.EraIndex);
            }
        }

        public void Unbind()
        {
            for (int i = 0, count = this.allSections?.Length ?? 0; i < count; i++)
            {
                this.allSections[i].Unbind();
            }

            // Reset only after every section has been unbound.
            this.lastEraIndex = -1;
        }

        public void Refresh()
        {
            for (int i = 0, count = this.allSections?.Length ?? 0; i < count; i++)
            {
                this.allSections[i].Refresh();
            }
        }

        protected override void Load()
        {
            this.showNextFactionChoiceButton.LoadIfNecessary();
            this.showCompetitiveDeedsButton.LoadIfNecessary();

            // Every relay method below iterates this array, and each tolerates null through ?? 0.
            this.allSections = base.GetComponentsInChildren<EmpireScreen_CulturePanelSection>();

            for (int i = 0, count = this.allSections.Length; i < count; i++)
            {
                // Sections are loaded before base.Load runs.
                this.allSections[i].LoadIfNecessary();
            }

            base.Load();

            // Click handlers are attached after loading, and Unload detaches them first.
            this.showNextFactionChoiceButton.LeftClick += ShowNextFactionChoiceButton_LeftClick;
            this.showCompetitiveDeedsButton.LeftClick += ShowCompetitiveDeedsButton_LeftClick;
        }

        protected override void Unload()
        {
            this.showNextFactionChoiceButton.LeftClick -= ShowNextFactionChoiceButton_LeftClick;
            this.showCompetitiveDeedsButton.LeftClick -= ShowCompetitiveDeedsButton_LeftClick;

            base.Unload();

            // Cleared after base.Unload, so later relay calls become no-ops.
            this.allSections = null;
        }
        private void ShowCompetitiveDeedsButton_LeftClick(IUIButton source)
        {
            this.CompetitiveDeedsRequested?.Invoke();
        }

        private void ShowNextFactionChoiceButton_LeftClick(IUIButton source)
        {
            this.NextFactionChoiceRequested?.Invoke();
        }
        #endregion
    }
}
