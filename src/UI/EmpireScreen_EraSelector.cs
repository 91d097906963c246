/*
 * Drives the empire screen's era timeline: one toggle blip per era from the timeline's starting
 * era to its ending era, an era title, and previous and next buttons. OnPresentationStarted builds
 * the blips and arrays indexed by absolute era index, and OnPresentationShuttingDown undoes that
 * wiring. SelectEra updates every visual for one era and records it as SelectedEraIndex. Blip
 * clicks and the buttons raise EraSelected with an era index rather than changing the selection
 * themselves, so the listener is expected to call SelectEra back. Load must run before
 * OnPresentationStarted, because it fills the title labels used to measure titles.
 */
using System;
using System.Collections;
using System.Text;

using UnityEngine;

using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

using Cyrotor.Framework;

using Cyrotor.Mercury.Data.Simulation;

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
	public class EmpireScreen_EraSelector : UIShowable
	{
        #region Events

        /// <summary>
        /// Raised with the era index a user asked for: from a blip switched on, or the last
        /// selected index minus or plus one from the buttons.
        /// </summary>
        public event Action<int> EraSelected = null;

        #endregion Events

        #region Properties

        public int SelectedEraIndex
        {
            get
            {
                // Stays -1 from the start of each presentation until SelectEra first runs.
                return lastEraIndex;
            }
        }

        #endregion Properties

        #region Fields

        [SerializeField]
        private UITransform currentTitleGroup = null;

        /// <summary>
        /// Every label under the title group. SelectEra gives them all the same text, and the first
        /// one is also used to measure title widths.
        /// </summary>
        private Cyrotor.UI.Renderers.UILabel[] currentTitleLabels = null;

        [SerializeField]
        private float maxCurrentTitleWidth = 420;

        [SerializeField]
        private Cyrotor.UI.Layouts.UITable1D blipsTable = null;

        [SerializeField]
        private UIToggle blipSample = null;

        /// <summary>
        /// Indexed by absolute era index, so entries for eras outside the timeline's start-to-end
        /// range stay null.
        /// </summary>
        private UIToggle[] allBlipsPerEraIndex = null;

        [SerializeField]
        private UIAbstractImage currentEraBlipHighlight = null;

        [SerializeField]
        private UIButton previousButton = null;

        [SerializeField]
        private UILabel previousLabel = null;

        [SerializeField]
        private UIButton nextButton = null;

        [SerializeField]
        private UILabel nextLabel = null;

        private EraDefinition[] allEraDefinitions = null;

        /// <summary>
        /// The last era passed to SelectEra, used as the base for the previous and next buttons.
        /// </summary>
        private int lastEraIndex = -1;

        /// <summary>
        /// Reused for tooltip text; cleared before each tooltip is built.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder();
        #endregion Fields

        #region UIScreen Overrides

        public IEnumerator OnPresentationStarted()
        {
            var timelineDefinitions = Databases.GetDatabase<TimelineDefinition>(false);
            var eraDefinitions = Databases.GetDatabase<EraDefinition>(false);
            
            TimelineDefinition timelineDefinition = timelineDefinitions.GetValue(Snapshots.GameSnapshot.PresentationData.TimelineDefinitionName);
            // A timeline with no era references yields zero, which leaves the per-era arrays
            // empty.
            int totalNumberOfEras = timelineDefinition.EraReferences?.Length ?? 0;

            int firstEraIndex = Snapshots.GameSnapshot.PresentationData.StartingEraIndex;
            // This local hides the field of the same name until the field is reset at the end of
            // the method.
            int lastEraIndex = Snapshots.GameSnapshot.PresentationData.EndingEraIndex;

            // Starting era 1 and ending era 6 give six blips, stored at indices 1 to 6 of arrays
            // sized to the whole timeline.
            int numberOfBlip = lastEraIndex - firstEraIndex + 1;
            yield return blipsTable.UITransform.DoReserveChildren(numberOfBlip, blipSample.transform, "Item");

            // Blips
            var allBlips = blipsTable.GetComponentsInChildren<UIToggle>();
            Array.Resize(ref allBlipsPerEraIndex, totalNumberOfEras);

            Array.Resize(ref allEraDefinitions, totalNumberOfEras);

            float widestTitle = 0f;
            // The first title label is written with every era's title in turn, only to read its
            // width; SelectEra later sets the real title.
            var currentTitle = currentTitleLabels[0];
            int j = 0;
            // i walks absolute era indices while j walks blip children, so blip j is stored under
            // era i.
            for (int i = firstEraIndex; i <= lastEraIndex; i++, j++)
            {
                var blip = allBlips[j];
                EraDefinition eraDefinition = eraDefinitions.GetValue(timelineDefinition.EraReferences[i].ElementName);
                
                var eraMapper = Utils.DataUtils.GetUIMapper(eraDefinition.Name);
                string eraTitle = eraMapper != null ? Utils.TextUtils.Localize(eraMapper.Title, false) : eraDefinition.Name.ToString();

                blip.UITransform.VisibleSelf = true;
                blip.Switch += Blip_Switch;
                // A click on the selected blip keeps it on, since Blip_Switch raises EraSelected
                // only for a blip switched on.
                blip.ClickDoesntSwitchOff = true;

                currentTitle.Text = eraTitle;
                widestTitle = Mathf.Max(widestTitle, currentTitle.TextWidthWithMargins);

                allBlipsPerEraIndex[i] = allBlips[j];
                allEraDefinitions[i] = eraDefinition;
            }
            // j continues from the number of blips used, hiding any extra children the table
            // already had.
            for (int i = allBlips.Length; j < i; j++)
            {
                allBlips[j].UITransform.VisibleSelf = false;
            }

            // We'd prefer a static width for the title group so that the UI don't jump around but..
            currentTitleGroup.UITransform.Parent.Width = Mathf.Min(widestTitle, maxCurrentTitleWidth);

            this.lastEraIndex = -1;
        }

        public void OnPresentationShuttingDown()
        {
            // Detaches the Switch handlers attached in OnPresentationStarted and clears every
            // slot, so the next presentation starts from empty entries.
            for (int i = allBlipsPerEraIndex?.Length ?? 0; i-- > 0;)
            {
                UIToggle blip = allBlipsPerEraIndex[i];
                if (blip != null)
                {
                    blip.Switch -= Blip_Switch;
                    blip.UITransform.VisibleSelf = false;
                }
                allBlipsPerEraIndex[i] = null;
            }
        }

        public void Refresh(bool force = false)
        {
            int currentEraIndex = Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex;

            // Walks every era slot; null slots for eras outside the range are skipped.
            for (int i = allBlipsPerEraIndex?.Length ?? 0; i-- > 0;)
            {
                stringBuilder.Clear();

                UIToggle blip = allBlipsPerEraIndex[i];
                if (blip != null)
                {
                    // Enable/disable animation
                    bool futureEra = i > currentEraIndex;
                    // Blips for eras after the current one are made non-interactive and past or
                    // current ones interactive.
                    bool isNotInteractive = !blip.UITransform.InteractiveSelf;
                    // The blip and its tooltip are only touched when its interactive state
                    // disagrees with whether its era lies ahead.
                    if(!force && futureEra != isNotInteractive)
                    {
                        blip.UITransform.InteractiveSelf = !futureEra;

                        // Update tooltip
                        UITooltip tooltip = blip.GetTooltip();
                        if(tooltip != null)
                        {
                            stringBuilder.Append(Utils.DataUtils.GetLocalizedTitle(allEraDefinitions[i].Name));
                            if (futureEra)
                            {
                                // Future eras add the era-disabled failure text after the era's
                                // title.
                                FailureUtils.GenerateFailures(UIFailureFlags.ErrorEraDisabled).Translate(stringBuilder);
                            }

                            tooltip.Message = stringBuilder.ToString();
                        }
                    }
                }
            }

            // Moves the highlight under the current era's blip, so that era's slot must hold a
            // blip.
            currentEraBlipHighlight.UITransform.X = allBlipsPerEraIndex[currentEraIndex].UITransform.X;
        }

        protected override void Load()
        {
            nextButton.LoadIfNecessary();
            previousButton.LoadIfNecessary();

            base.Load();

            // Collected here because OnPresentationStarted and SelectEra read these labels.
            currentTitleLabels = currentTitleGroup.GetComponentsInChildren<UILabel>();

            nextButton.LeftClick += NextButton_LeftClick;
            previousButton.LeftClick += PreviousButton_LeftClick;
        }

        protected override void Unload()
        {
            currentTitleLabels = null;

            nextButton.LeftClick -= NextButton_LeftClick;
            previousButton.LeftClick -= PreviousButton_LeftClick;

            base.Unload();
        }

        #endregion UIScreen Overrides

        #region Methods

        public void SelectEra(int eraIndex)
        {
            // Only the blip at eraIndex ends up switched on.
            for (int i = allBlipsPerEraIndex?.Length ?? 0; i-- > 0;)
            {
                UIToggle blip = allBlipsPerEraIndex[i];
                if (blip != null)
                {
                    // Setting State on each blip can raise Switch; Blip_Switch re-raises
                    // EraSelected only for the blip switched on.
                    blip.State = i == eraIndex;
                }
            }

            // Current Era Title only: if there are more than one, they will be update the same.
            var eraMapper = Utils.DataUtils.GetUIMapper(allEraDefinitions[eraIndex].Name);
            string eraTitle = eraMapper != null ? Utils.TextUtils.Localize(eraMapper.Title, false) : allEraDefinitions[eraIndex].Name.ToString();
            for (int i = currentTitleLabels?.Length ?? 0; i-- > 0;)
            {
                currentTitleLabels[i].Text = eraTitle;
            }

            // Previous button
            bool displayPrevious = eraIndex > Snapshots.CivilizationSnapshot.PresentationData.StartingEraIndex;
            previousButton.UITransform.VisibleSelf = displayPrevious;
            if(displayPrevious)
            {
                StaticString previousEraName = allEraDefinitions[eraIndex - 1].Name;
                UIMapper previousEraMapper = Utils.DataUtils.GetUIMapper(previousEraName);
                previousLabel.Text = previousEraMapper != null ? Utils.TextUtils.Localize(previousEraMapper.Title, false) : previousEraName.ToString();
            }

            // Next button
            bool displayNext = eraIndex < Snapshots.CivilizationSnapshot.PresentationData.EndingEraIndex;
            // With current era 3, selecting era 3 shows the next button without letting it be
            // clicked and adds the disabled reason to its tooltip; era 2 leaves it clickable.
            bool disabledNext = eraIndex >= Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex;
            
            nextButton.UITransform.VisibleSelf = displayNext;
            nextButton.UITransform.InteractiveSelf = !disabledNext;
            if (displayNext)
            {
                StaticString nextEraName = allEraDefinitions[eraIndex + 1].Name;
                UIMapper nextEraMapper = Utils.DataUtils.GetUIMapper(nextEraName);
                nextLabel.Text = nextEraMapper != null ? Utils.TextUtils.Localize(nextEraMapper.Title, false) : nextEraName.ToString();
                
                UITooltip tooltip = nextLabel.GetTooltip();
                if (tooltip != null)
                {
                    stringBuilder.Clear();
                    stringBuilder.Append(Utils.TextUtils.Localize("%EmpireScreenNextEraButtonDescription", false));
                    if(disabledNext)
                    {
                        FailureUtils.GenerateFailures(UIFailureFlags.ErrorEraDisabled).Translate(stringBuilder);
                    }

                    tooltip.Message = stringBuilder.ToString();
                }
            }

            // Stored last, so any EraSelected raised by the blip states above still sees the
            // previous selection in SelectedEraIndex.
            this.lastEraIndex = eraIndex;
        }

        #endregion Methods

        #region EventsHandlers

        private void Blip_Switch(IUIToggle source, bool state)
        {
            // A UIToggle array can be read as IUIToggle[], so the sender is located by reference
            // to get its era index.
            IUIToggle[] blips = allBlipsPerEraIndex; 
            int eraIndex = Array.IndexOf<IUIToggle>(blips, source);
            
            // Switching a blip off raises nothing; only the blip switched on reports its era.
            if (state)
            {
                EraSelected?.Invoke(eraIndex);
            }
        }

        private void PreviousButton_LeftClick(IUIButton source)
        {
            // SelectEra hides this button on the first era, so the index here stays at or above
            // the starting era.
            EraSelected?.Invoke(this.lastEraIndex - 1);
        }

        private void NextButton_LeftClick(IUIButton source)
        {
            EraSelected?.Invoke(this.lastEraIndex + 1);
        }

        #endregion EventsHandlers
    }
}
