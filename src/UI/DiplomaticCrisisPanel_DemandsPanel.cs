namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.UI;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Lists the ongoing demands, reuses their rows across refreshes, and orders them by descending
    /// morale gain, then descending demand index.
    /// </summary>
    public class DiplomaticCrisisPanel_DemandsPanel : UIComponent, IComparer<DiplomaticCrisisPanel_DemandLine>
    {
        #region Internals

        [SerializeField] private UITransform demandLinesGroup = null;
        [SerializeField] private DiplomaticCrisisPanel_DemandLine demandLineSample = null;

        /// <summary>
        /// Created by PostLoad and released by PreUnload; Refresh and Clear rely on it being
        /// loaded.
        /// </summary>
        private Pool<DiplomaticCrisisPanel_DemandLine> demandLinePool;
        private List<DiplomaticCrisisPanel_DemandLine> currentDemandLines = new List<DiplomaticCrisisPanel_DemandLine>();
        /// <summary>
        /// Added to DemandSwitched so that listeners know which empire's list the switch came from.
        /// </summary>
        private int empireIndex = -1;

        #endregion Internals

        #region Events

        /// <summary>
        /// Invoked when a <see cref="DiplomaticCrisisPanel_DemandLine"/> within the panel is selected or deselected.
        /// </summary>
        public event Action<int, int, bool> DemandSwitched;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets the <see cref="DiplomaticCrisisPanel_DemandLine"/> sample of the panel, typically used for size calculation.
        /// </summary>
        public DiplomaticCrisisPanel_DemandLine DemandItemSample => demandLineSample;

        public int DemandItemsCount => currentDemandLines.Count;

        #endregion

        #region Methods

        /// <summary>
        /// When no sample is serialized, one is created from the given prefab under the group
        /// before the pool is loaded with it.
        /// </summary>
        public void PostLoad(DiplomaticCrisisPanel_DemandLine sample)
        {
            if (demandLineSample == null)
            {
                demandLineSample = demandLinesGroup.InstantiateChild(sample.transform).GetComponent<DiplomaticCrisisPanel_DemandLine>();
                demandLineSample.LoadIfNecessary();
            }

            demandLinePool.Load(demandLinesGroup, demandLineSample, LoadDemandLine, UnloadDemandLine);
        }

        public void PreUnload()
        {
            demandLinePool.Unload();
        }

        /// <summary>
        /// Returns the index of the required demand
        /// </summary>
        /// <param name="demandIndex">The index of the demand</param>
        /// <returns>The index of the demand, -1 if does not exist</returns>
        public int IndexOfDemand(int demandIndex)
        {
            return IndexOfDemandLine(demandIndex, 0);
        }
        /// <summary>
        /// itemIndex is a position in the sorted list; there is no bounds check, so a value outside
        /// 0 to DemandItemsCount-1 throws.
        /// </summary>
        public int FindDemandIndexAt(int itemIndex)
        {
            return currentDemandLines[itemIndex].DemandIndex;
        }
        /// <summary>
        /// isDemandValid is indexed by demand index and must cover every ongoing demand's index.
        /// </summary>
        public void Refresh(int empireIndex, ref ArrayWithFrame<DiplomaticDemandInfo> allDemandInfo, bool[] isDemandValid, 
        ref OnGoingDemandCollection onGoingDemands, FixedPoint onGoingDemandMoralGain, int selectedDemandIndex)
        {
            this.empireIndex = empireIndex;

            // Extract and sort all the demands related to the provided empire
            int matchDemandCount = 0;

            // Create a sorted superset of all lines
            for (int d = 0; d < onGoingDemands.DemandIndexesCount; d++)
            {
                int demandIndex = onGoingDemands.DemandIndexes[d];
                ref var demandInfo = ref allDemandInfo.Data[demandIndex];

                DiplomaticCrisisPanel_DemandLine demandLine = null;
                // The search starts at matchDemandCount because the slots before it already hold
                // this refresh's rows.
                int lineIndex = IndexOfDemandLine(demandIndex, matchDemandCount);
                if (lineIndex >= 0)
                {
                    // The Demand Line is being recycled, reuse it
                    demandLine = currentDemandLines[lineIndex];
                    // The old slot is set to null so that later searches and ReleaseDemandLines
                    // skip it; the row itself has been taken.
                    currentDemandLines[lineIndex] = null;
                }
                else
                {
                    // Create a new Demand Line
                    demandLine = demandLinePool.GetOrCreateItem(false);
                    // Only new rows are bound; a recycled row keeps its title and morale gain from
                    // its first Bind.
                    demandLine.Bind(ref demandInfo, onGoingDemandMoralGain);
                }
                demandLine.Refresh(ref demandInfo, isDemandValid[demandIndex]);
                demandLine.State = (demandIndex == selectedDemandIndex);
                // Inserting at the front shifts the unchecked old rows back, so when the loop ends
                // everything from matchDemandCount on is either stale or null.
                currentDemandLines.Insert(matchDemandCount, demandLine);
                matchDemandCount++;
            }

            // The remaining lines are no longer needed
            ReleaseDemandLines(matchDemandCount);

            // Sorted by descending value
            currentDemandLines.Sort(this);


            // Reposition Lines
            for (int l = 0; l < matchDemandCount; l++)
            {
                // Sibling order follows the sorted list, so the rows on screen are in the same
                // order.
                currentDemandLines[l].transform.SetSiblingIndex(l);
            }
        }

        public void Clear()
        {
            ReleaseDemandLines(0);
            this.empireIndex = -1;
        }

        /// <summary>
        /// Ties on morale gain are broken by demand index, which gives a stable total order for
        /// List.Sort.
        /// </summary>
        int IComparer<DiplomaticCrisisPanel_DemandLine>.Compare(DiplomaticCrisisPanel_DemandLine lhs, DiplomaticCrisisPanel_DemandLine rhs)
        {
            // Compare value in DESCENDING order.
            int diff = -lhs.OngoingMoraleGain.CompareTo(rhs.OngoingMoraleGain);
            if (diff != 0)
            {
                return diff;
            }
            else
            {
                // Equal gains put the higher demand index first.
                return -lhs.DemandIndex.CompareTo(rhs.DemandIndex);
            }
        }


        private void LoadDemandLine(DiplomaticCrisisPanel_DemandLine item)
        {
            item.Switched += this.DemandLine_Switched;
            // Pooled rows start hidden; Bind shows them.
            item.UITransform.VisibleSelf = false;
        }

        private void UnloadDemandLine(DiplomaticCrisisPanel_DemandLine item)
        {
            item.Switched -= this.DemandLine_Switched;
        }

        /// <summary>
        /// Lookup for the index of this demand's line
        /// </summary>
        /// <param name="demandIndex">The index of the required demand</param>
        /// <param name="startingIndex">The index of the first line to look at</param>
        /// <returns>Returns -1 if could not be found</returns>
        private int IndexOfDemandLine(int demandIndex, int startingIndex)
        {
            // The count is read once; callers never change the list during the search.
            int demandLineCount = currentDemandLines.Count;
            for (int index = startingIndex; index < demandLineCount; index++)
            {
                var demandLine = currentDemandLines[index];
                if (demandLine != null && demandLine.DemandIndex == demandIndex)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Releases the items from starting index to the end of list back to the pool
        /// </summary>
        /// <param name="startingIndex">The index of the first item to release</param>
        private void ReleaseDemandLines(int startingIndex)
        {
            int columnCount = currentDemandLines.Count;
            for (int index = startingIndex; index < columnCount; index++)
            {
                var demandLine = currentDemandLines[index];
                if (demandLine != null)
                {
                    demandLine.Unbind();
                    demandLinePool.ReleaseItem(demandLine);
                }
            }

            // Entries that are null, whose rows were recycled, are removed together with the
            // released ones.
            currentDemandLines.RemoveRange(startingIndex, columnCount - startingIndex);
        }
        #endregion

        #region Callbacks

        private void DemandLine_Switched(int demandIndex, bool state)
        {
            this.DemandSwitched?.Invoke(this.empireIndex, demandIndex, state);
        }


        #endregion
    }
}
