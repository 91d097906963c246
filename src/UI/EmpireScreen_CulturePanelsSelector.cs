/*
 * Switches between two pooled culture panels, so a newly selected era can be bound on one panel
 * while the other hides. DoPostLoad reserves two children cloned from the sample, loads each one
 * and subscribes to its visibility changes; PreUnload undoes this. SelectEra advances
 * currentCulturePanelIndex round-robin and binds the next panel. It either shows that panel at
 * once or waits for CulturePanel_VisibilityChange, which unbinds the old panel once it is hidden
 * and then shows the current one. The two public events pass subscriptions to every panel, so
 * handlers must be added after DoPostLoad fills the panel array.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class EmpireScreen_CulturePanelsSelector : UIShowable
    {
        #region Events
        public event Action NextFactionChoiceRequested
        {
            // Adds the handler to each panel. It does nothing while the panel array is null.
            add
            {
                for (int i = 0, count = this.allCulturePanels?.Length ?? 0; i < count; i++)
                {
                    this.allCulturePanels[i].NextFactionChoiceRequested += value;
                }
            }
            remove
            {
                for (int i = 0, count = this.allCulturePanels?.Length ?? 0; i < count; i++)
                {
                    this.allCulturePanels[i].NextFactionChoiceRequested -= value;
                }
            }
        }
        public event Action CompetitiveDeedsRequested
        {
            // Adds the handler to each panel in the same way as NextFactionChoiceRequested.
            add
            {
                for (int i = 0, count = this.allCulturePanels?.Length ?? 0; i < count; i++)
                {
                    this.allCulturePanels[i].CompetitiveDeedsRequested += value;
                }
            }
            remove
            {
                for (int i = 0, count = this.allCulturePanels?.Length ?? 0; i < count; i++)
                {
                    this.allCulturePanels[i].CompetitiveDeedsRequested -= value;
                }
            }
        }
        #endregion

        #region Fields
        [SerializeField]
        private EmpireScreen_CulturePanel culturePanelSample;
        private EmpireScreen_CulturePanel[] allCulturePanels;
        /// <summary>
        /// -1 means no panel is selected, and CurrentPanel then returns null.
        /// </summary>
        private int currentCulturePanelIndex = -1;
        #endregion

        #region Properties
        public EmpireScreen_CulturePanel CurrentPanel => (this.currentCulturePanelIndex >= 0) ? this.allCulturePanels[this.currentCulturePanelIndex] : null;
        #endregion

        #region Methods
        public IEnumerator DoPostLoad()
        {
            // Two panels let one hide while the other shows.
            int numberOfPanels = 2;

            yield return this.UITransform.DoReserveChildren(numberOfPanels, this.culturePanelSample.transform, "Item");

            this.allCulturePanels = this.UITransform.GetComponentsInChildren<EmpireScreen_CulturePanel>();

            for (int i = 0; i < numberOfPanels; i++)
            {
                EmpireScreen_CulturePanel culturePanel = this.allCulturePanels[i];
                culturePanel.LoadIfNecessary();
                // Detached again in PreUnload before the array is dropped.
                culturePanel.VisibilityChange += this.CulturePanel_VisibilityChange;

                yield return culturePanel.DoPostLoad();
            }
        }

        public void PreUnload()
        {
            for (int i = 0, count = this.allCulturePanels?.Length ?? 0; i < count; i++)
            {
                this.allCulturePanels[i].VisibilityChange -= this.CulturePanel_VisibilityChange;
                this.allCulturePanels[i].PreUnload();
            }

            this.allCulturePanels = null;
        }

        public IEnumerator OnPresentationStarted()
        {
            for (int i = 0, count = this.allCulturePanels?.Length ?? 0; i < count; i++)
            {
                yield return this.allCulturePanels[i].OnPresentationStarted();
            }
        }

        public void OnPresentationShuttingDown()
        {
            for (int i = 0, count = this.allCulturePanels?.Length ?? 0; i < count; i++)
            {
                this.allCulturePanels[i].OnPresentationShuttingDown();
            }
        }

        public void SelectEra(int eraIndex, bool instant)
        {
            int lastEraIndex = this.CurrentPanel?.EraIndex ?? -1;

            // Reselecting the era already bound to the current panel does nothing.
            if (eraIndex == lastEraIndex)
            {
                return;
            }

            EmpireScreen_CulturePanel lastPanel = this.CurrentPanel;

            if (lastPanel != null)
            {
                if (lastPanel.Shown == true)
                {
                    if (lastPanel.EraIndex == eraIndex)
                    {
                        if (instant == true)
                        {
                            lastPanel.Show(true);
                        }

                        return;
                    }
                    else
                    {
                        // Starts a non-instant hide. The new panel is shown later by
                        // CulturePanel_VisibilityChange when this panel reports Hidden, unless
                        // instant shows it below.
                        lastPanel.Hide(false);
                    }
                }
                else
                {
                    if (lastPanel.EraIndex == eraIndex)
                    {
                        return;
                    }

                    // When the current panel is not shown, it is rebound in place and no switch to
                    // the other panel happens.
                    lastPanel.Unbind();
                    lastPanel.Bind(eraIndex);

                    return;
                }
            }

            // With two panels, the index goes -1 to 0, 0 to 1 and 1 to 0.
            this.currentCulturePanelIndex = (this.currentCulturePanelIndex + 1) % this.allCulturePanels.Length;

            EmpireScreen_CulturePanel currentPanel = this.CurrentPanel;
            currentPanel.Bind(eraIndex);

            // When a previous panel is hiding non-instantly, the new panel waits for the
            // visibility handler to show it.
            if (lastPanel == null || instant == true)
            {
                currentPanel.Show(instant);
            }
        }

        public void UnselectEra()
        {
            // Hidden instantly, then unbound, then deselected, so no visibility callback has to
            // complete the switch.
            this.CurrentPanel?.Hide(true);
            this.CurrentPanel?.Unbind();
            this.currentCulturePanelIndex = -1;
        }

        public void Refresh()
        {
            // Only a panel showing the current era is refreshed. Past-era panels keep their data.
            if (this.CurrentPanel != null && this.CurrentPanel.EraIndex == Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex)
            {
                this.CurrentPanel.Refresh();
            }
        }
        private void CulturePanel_VisibilityChange(UIAbstractShowable source, VisibilityState oldVisibiltiy, VisibilityState newVisibility)
        {
            // Acts only when a panel that is no longer current reaches Hidden: that panel is
            // unbound and the current panel is shown non-instantly.
            if (source is EmpireScreen_CulturePanel culturePanel)
            {
                if (culturePanel != this.CurrentPanel)
                {
                    if (newVisibility == VisibilityState.Hidden)
                    {
                        culturePanel.Unbind();

                        this.CurrentPanel?.Show(false);
                    }
                }
            }
        }
        #endregion
    }
}
