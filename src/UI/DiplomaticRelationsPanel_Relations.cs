/*
 * Keeps a group of diplomatic portraits, one for each other major empire to show, sorted into
 * sections that each start with a state-type label. OnPresentationStarted must run first: it
 * gathers the labels already under the group, loads the portrait pool and reserves items.
 * OnPresentationShuttingDown unloads the pool and forgets the labels. Refresh first matches
 * currentPortraits to the summary, reusing bound portraits and taking new ones from the pool, then
 * sorts them and reorders the group's children so each section label sits just before its first
 * portrait. Clear hands every portrait back to the pool.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.UI
{
    public class DiplomaticRelationsPanel_Relations : UIComponent
    {
        /// <summary>
        /// Order of the state types that are not vassal states, used by SortDiplomaticPortrait; a
        /// state missing from it is logged and sorted after the listed ones.
        /// </summary>
        private static readonly DiplomaticStateType[] StateTypesSort;

        [UnityEngine.SerializeField]
        private UILabel stateTypeTitleSample;

        [UnityEngine.SerializeField]
        private DiplomaticPortrait diplomaticPortraitSample;

        [UnityEngine.SerializeField]
        private UITransform diplomaticPortraitsGroup;

        /// <summary>
        /// Section header labels, reused by position: RefreshSorting shows the first titleCount and
        /// hides the rest, and adds a label when there are more sections than labels.
        /// </summary>
        private List<UILabel> allStateTypeTitles = new List<UILabel>();

        /// <summary>
        /// Portraits currently bound, one per shown empire; while RefreshPortraits runs, some
        /// entries are null placeholders left behind by portraits that moved forward.
        /// </summary>
        private List<DiplomaticPortrait> currentPortraits = new List<DiplomaticPortrait>();

        private Pool<DiplomaticPortrait> portraitsPool;

        public DiplomaticPortrait DiplomaticPortraitSample => diplomaticPortraitSample;

        public int NumberOfPortraits => currentPortraits.Count;

        /// <summary>
        /// Creates the portrait sample as a child of the group from the given template only when
        /// none is serialized, then loads it if necessary; OnPresentationStarted hands this sample
        /// to the pool.
        /// </summary>
        public void InstantiateSample(DiplomaticPortrait sample)
        {
            if ((UnityEngine.Object)diplomaticPortraitSample == (UnityEngine.Object)null)
            {
                diplomaticPortraitSample = diplomaticPortraitsGroup.InstantiateChild(sample.transform, "_DiplomaticPortraitSample").GetComponent<DiplomaticPortrait>();
            }
            ((UIBehaviour)diplomaticPortraitSample).LoadIfNecessary();
        }

        public IEnumerator DoPostLoad()
        {
            yield break;
        }

        public void PreUnload()
        {
        }

        public IEnumerator OnPresentationStarted()
        {
            // Labels already placed under the group become the first reusable section titles;
            // children without a UILabel are ignored.
            int count = diplomaticPortraitsGroup.Children.Count;
            for (int i = 0; i < count; i++)
            {
                UILabel label = diplomaticPortraitsGroup.Children.Data[i].GetComponent<UILabel>();
                if ((UnityEngine.Object)label != (UnityEngine.Object)null)
                {
                    allStateTypeTitles.Add(label);
                }
            }
            portraitsPool.Load(diplomaticPortraitsGroup, diplomaticPortraitSample, LoadDiplomaticPortrait, UnloadDiplomaticPortrait);
            // RefreshPortraits never shows the summary owner, so at most one fewer than the major
            // empire count is needed; the number of labels found is added to the reservation.
            int numberOfPortraits = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires - 1;
            numberOfPortraits += allStateTypeTitles.Count;
            yield return portraitsPool.DoReserveItems(numberOfPortraits);
        }

        public void OnPresentationShuttingDown()
        {
            // The titles list is cleared so the next OnPresentationStarted rebuilds it from the
            // group's children without duplicates.
            portraitsPool.Unload();
            allStateTypeTitles.Clear();
        }

        public void Refresh(ref DiplomaticEmpireSummary diplomaticSummary, int otherEmpireIndex)
        {
            // Order matters: sorting works on the list RefreshPortraits has just rebuilt, and the
            // section titles follow the sorted order.
            RefreshPortraits(ref diplomaticSummary, otherEmpireIndex);
            RefreshSorting();
        }

        public void Clear()
        {
            ReleasePortraits();
        }

        /// <summary>
        /// Comparison for List.Sort. Portraits in VassalOf or Dominion state come first, one
        /// without a liege (LiegeIndex below zero) before one with a liege, then by empire index.
        /// Other states follow in StateTypesSort order. Within one state, portraits are grouped by
        /// liege index, or by their own index when they have no liege, so an empire and its vassals
        /// stay together, the empire without a liege first, then by empire index.
        /// </summary>
        private static int SortDiplomaticPortrait(DiplomaticPortrait lhs, DiplomaticPortrait rhs)
        {
            bool lhsIsVassal = lhs.LiegeIndex >= 0;
            bool rhsIsVassal = rhs.LiegeIndex >= 0;
            DiplomaticStateType lhsState = lhs.StateType;
            DiplomaticStateType rhsState = rhs.StateType;
            bool lhsIsVassalState = lhsState == DiplomaticStateType.VassalOf || lhsState == DiplomaticStateType.Dominion;
            bool rhsIsVassalState = rhsState == DiplomaticStateType.VassalOf || rhsState == DiplomaticStateType.Dominion;
            if (lhsIsVassalState && rhsIsVassalState)
            {
                if (lhsIsVassal ^ rhsIsVassal)
                {
                    if (!lhsIsVassal)
                    {
                        return -1;
                    }
                    return 1;
                }
                return lhs.EmpireIndex.CompareTo(rhs.EmpireIndex);
            }
            else if (lhsIsVassalState)
            {
                return -1;
            }
            else if (rhsIsVassalState)
            {
                return 1;
            }
            if (lhsState != rhsState)
            {
                int index = Array.IndexOf(StateTypesSort, lhsState);
                if (index < 0)
                {
                    Diagnostics.LogWarning($"DiplomaticStateType '{lhsState}' is not handled properly");
                    return 1;
                }
                int rhsSortIndex = Array.IndexOf(StateTypesSort, rhsState);
                if (rhsSortIndex < 0)
                {
                    Diagnostics.LogWarning($"DiplomaticStateType '{rhsState}' is not handled properly");
                    return -1;
                }
                return index.CompareTo(rhsSortIndex);
            }
            // Example: with equal states, a vassal of empire 2 and empire 2 itself both get group
            // 2, and empire 2 sorts first; empire 1 with no liege gets group 1 and precedes both.
            int lhsGroup = ((lhs.LiegeIndex >= 0) ? lhs.LiegeIndex : lhs.EmpireIndex);
            int rhsGroup = ((rhs.LiegeIndex >= 0) ? rhs.LiegeIndex : rhs.EmpireIndex);
            if (lhsGroup != rhsGroup)
            {
                return lhsGroup.CompareTo(rhsGroup);
            }
            if (lhsIsVassal ^ rhsIsVassal)
            {
                if (!lhsIsVassal)
                {
                    return -1;
                }
                return 1;
            }
            return lhs.EmpireIndex.CompareTo(rhs.EmpireIndex);
        }

        private void LoadDiplomaticPortrait(DiplomaticPortrait item)
        {
            // Pool load callback: new portraits start hidden and are shown only when
            // RefreshPortraits binds them.
            item.UITransform.VisibleSelf = false;
        }

        private void UnloadDiplomaticPortrait(DiplomaticPortrait item)
        {
        }

        /// <summary>
        /// True when both portraits belong under the same section title; VassalOf portraits with
        /// different lieges get separate titles.
        /// </summary>
        private bool SharesStateType(DiplomaticPortrait current, DiplomaticPortrait previous)
        {
            DiplomaticStateType stateType = current.StateType;
            DiplomaticStateType previousStateType = previous.StateType;
            if (stateType == previousStateType)
            {
                if (stateType == DiplomaticStateType.VassalOf && current.LiegeIndex != previous.LiegeIndex)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        private string LocalizeStateType(DiplomaticPortrait current)
        {
            DiplomaticStateType stateType = current.StateType;
            DiplomaticStateTypeUIMapper stateTypeUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticStateTypeUIMapper>(stateType);
            if ((UnityEngine.Object)stateTypeUiMapper == (UnityEngine.Object)null)
            {
                return Utils.TextUtils.ErrorText(stateType.ToString());
            }
            // A VassalOf portrait with no liege uses the mapper's alternate title.
            if (stateType == DiplomaticStateType.VassalOf && current.LiegeIndex < 0)
            {
                return stateTypeUiMapper.TitleAlt;
            }
            return stateTypeUiMapper.Title;
        }

        private void RefreshSorting()
        {
            currentPortraits.Sort(SortDiplomaticPortrait);
            int titleCount = 0;
            int count = currentPortraits.Count;
            // Places a title before each portrait that starts a new section; sibling index i +
            // titleCount counts the titles already placed. Example: states X, X, Y put a title at
            // 0, portraits at 1 and 2, a title at 3 and a portrait at 4.
            for (int i = 0; i < count; i++)
            {
                DiplomaticPortrait diplomaticPortrait = currentPortraits[i];
                if (i == 0 || !SharesStateType(diplomaticPortrait, currentPortraits[i - 1]))
                {
                    // A section beyond the existing labels gets a new label cloned from
                    // stateTypeTitleSample, which is kept for later refreshes.
                    if (titleCount >= allStateTypeTitles.Count)
                    {
                        allStateTypeTitles.Add(diplomaticPortraitsGroup.InstantiateChild(stateTypeTitleSample.transform).GetComponent<UILabel>());
                    }
                    UILabel stateTypeLabel = allStateTypeTitles[titleCount];
                    stateTypeLabel.Text = LocalizeStateType(diplomaticPortrait);
                    stateTypeLabel.transform.SetSiblingIndex(i + titleCount);
                    stateTypeLabel.UITransform.VisibleSelf = true;
                    titleCount++;
                }
                diplomaticPortrait.transform.SetSiblingIndex(i + titleCount);
            }
            int reservedTitleCount = allStateTypeTitles.Count;
            // Labels not used by this refresh are hidden, not destroyed.
            for (int j = titleCount; j < reservedTitleCount; j++)
            {
                allStateTypeTitles[j].UITransform.VisibleSelf = false;
            }
        }

        /// <summary>
        /// Matches currentPortraits to the empires to show, in ascending empire index. An empire is
        /// shown if it is not the summary owner, is known according to the summary, and is either
        /// the local empire or known to it with no eliminated relation. Example: with the list
        /// [A(1), B(3)] and empires 3 and 5 to show, 3 is found at index 1 and nulled, giving [B,
        /// A, null]; 5 comes from the pool, giving [B, C, A, null]; releasing from index 2 drops A
        /// and skips the null.
        /// </summary>
        private void RefreshPortraits(ref DiplomaticEmpireSummary diplomaticSummary, int otherEmpireIndex)
        {
            int numberOfMajorEmpires = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
            int empireIndex = Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;
            int placedCount = 0;
            for (int i = 0; i < numberOfMajorEmpires; i++)
            {
                if (diplomaticSummary.OwnerEmpireIndex != i && Utils.GameUtils.IsMajorEmpireKnown(ref diplomaticSummary, i) && (i == empireIndex || (Utils.GameUtils.IsMajorEmpireKnownByLocalEmpire(i) && !diplomaticSummary.RelationSummaries[i].AnyEliminated())))
                {
                    DiplomaticPortrait diplomaticPortrait = null;
                    // The search starts at placedCount, because entries before it were already placed in
                    // this pass.
                    int existingIndex = IndexOfPortrait(i, placedCount);
                    if (existingIndex >= 0)
                    {
                        diplomaticPortrait = currentPortraits[existingIndex];
                        // The old slot is nulled rather than removed, so the later search and
                        // ReleasePortraits skip it instead of finding or releasing this portrait
                        // again.
                        currentPortraits[existingIndex] = null;
                    }
                    else
                    {
                        diplomaticPortrait = portraitsPool.GetOrCreateItem();
                        diplomaticPortrait.Bind(i);
                        diplomaticPortrait.UITransform.VisibleSelf = true;
                    }
                    diplomaticPortrait.Refresh(ref diplomaticSummary.RelationSummaries[i]);
                    // The portrait of otherEmpireIndex is made non-interactive; for the others the
                    // compound assignment leaves the current flag as it is.
                    diplomaticPortrait.UITransform.InteractiveSelf &= i != otherEmpireIndex;
                    // Kept portraits are packed at the front, in empire-index order. Everything
                    // from placedCount onward is stale.
                    currentPortraits.Insert(placedCount, diplomaticPortrait);
                    placedCount++;
                }
            }
            // Every entry from placedCount on is either a null slot or a portrait whose empire is
            // no longer shown.
            ReleasePortraits(placedCount);
        }

        /// <summary>
        /// Linear search from startingIndex that skips null slots; returns -1 when no portrait is
        /// bound to the empire.
        /// </summary>
        private int IndexOfPortrait(int empireIndex, int startingIndex = 0)
        {
            int count = currentPortraits.Count;
            for (int i = startingIndex; i < count; i++)
            {
                DiplomaticPortrait diplomaticPortrait = currentPortraits[i];
                if ((UnityEngine.Object)diplomaticPortrait != (UnityEngine.Object)null && diplomaticPortrait.EmpireIndex == empireIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Hides, unbinds and returns to the pool each non-null portrait from startingIndex on,
        /// then cuts the list off there; with the default of 0 the list ends up empty.
        /// </summary>
        private void ReleasePortraits(int startingIndex = 0)
        {
            int count = currentPortraits.Count;
            for (int i = startingIndex; i < count; i++)
            {
                DiplomaticPortrait diplomaticPortrait = currentPortraits[i];
                if ((UnityEngine.Object)diplomaticPortrait != (UnityEngine.Object)null)
                {
                    diplomaticPortrait.UITransform.VisibleSelf = false;
                    diplomaticPortrait.Unbind();
                    portraitsPool.ReleaseItem(diplomaticPortrait);
                }
            }
            currentPortraits.RemoveRange(startingIndex, count - startingIndex);
        }
    }
}
