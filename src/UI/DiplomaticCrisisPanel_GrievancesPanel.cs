/*
 * Lists one empire's open grievances as pooled rows. Refresh walks the available grievances and
 * skips those linked to a demand, renounced, or overridden by a demand. It reuses an existing row
 * matched by pool allocation index, or else binds a new pooled row. It then releases leftover
 * rows, sorts the rest by remaining turns and then by index, and reorders the transforms to match.
 * Each row's Switched event is forwarded as GrievanceSwitched with the empire index. PostLoad must
 * run before Refresh, and PreUnload releases the pool.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticCrisisPanel_GrievancesPanel : UIComponent, IComparer<DiplomaticCrisisPanel_GrievanceLine>
	{
		public event Action<int, int, bool> GrievanceSwitched;

		[SerializeField]
		private UITransform grievanceLinesGroup;

		[SerializeField]
		private DiplomaticCrisisPanel_GrievanceLine grievanceLineSample;

		/// <summary>
		/// Loaded in PostLoad with handlers that subscribe each row's Switched event and start the
		/// row hidden.
		/// </summary>
		private Cyrotor.Mercury.UI.Helpers.Pool<DiplomaticCrisisPanel_GrievanceLine> grievanceLinePool;

		private List<DiplomaticCrisisPanel_GrievanceLine> currentGrievanceLines = new List<DiplomaticCrisisPanel_GrievanceLine>();

		private int empireIndex = -1;

		public DiplomaticCrisisPanel_GrievanceLine GrievanceItemSample => grievanceLineSample;

		public int GrievanceItemsCount => currentGrievanceLines.Count;

		/// <summary>
		/// When no sample is serialized, the given sample is instantiated under the group and used
		/// as the pool template.
		/// </summary>
		public void PostLoad(DiplomaticCrisisPanel_GrievanceLine sample)
		{
			if (grievanceLineSample == null)
			{
				grievanceLineSample = grievanceLinesGroup.InstantiateChild(sample.transform, null).GetComponent<DiplomaticCrisisPanel_GrievanceLine>();
				grievanceLineSample.LoadIfNecessary();
			}
			grievanceLinePool.Load(grievanceLinesGroup, grievanceLineSample, LoadGrievanceLine, UnloadGrievanceLine);
		}

		public void PreUnload()
		{
			grievanceLinePool.Unload();
		}

		public int IndexOfGrievance(int grievanceIndex)
		{
			// Returns the row's position in the current list, which after Refresh is the sorted
			// order, or -1 when the grievance is not listed.
			return IndexOfGrievanceLine(grievanceIndex, 0);
		}

		public int FindGrievanceIndexAt(int itemIndex)
		{
			return currentGrievanceLines[itemIndex].GrievanceIndex;
		}

		public void Refresh(int empireIndex, ref ArrayWithFrame<DiplomaticGrievanceInfo> allGrievanceInfo, bool[] isGrievanceValid, ref AvailableGrievanceCollection availableGrievances, int selectedGrievanceIndex)
		{
			this.empireIndex = empireIndex;
			int lineCount = 0;
			// Slots before lineCount hold rows placed in this pass, so each search starts at
			// lineCount. A reused row's old slot is nulled rather than removed. For example, [A,B]
			// with only B still open: B is found at 1, giving [A,null]; inserting at 0 gives
			// [B,A,null]; releasing from 1 unbinds A and drops the null.
			for (int i = 0; i < availableGrievances.Count; i++)
			{
				int grievanceInfoIndex = availableGrievances[i];
				ref DiplomaticGrievanceInfo grievanceInfo = ref allGrievanceInfo.Data[grievanceInfoIndex];
				if (grievanceInfo.DemandIndex < 0 && !grievanceInfo.Renounced && !grievanceInfo.OverridedByDemand)
				{
					DiplomaticCrisisPanel_GrievanceLine grievanceLine = null;
					int lineIndex = IndexOfGrievanceLine(grievanceInfo.PoolAllocationIndex, lineCount);
					if (lineIndex >= 0)
					{
						grievanceLine = currentGrievanceLines[lineIndex];
						currentGrievanceLines[lineIndex] = null;
					}
					else
					{
						grievanceLine = grievanceLinePool.GetOrCreateItem();
						// Only new rows are bound. Reused rows keep their bound content and just
						// refresh.
						grievanceLine.Bind(ref grievanceInfo);
					}
					grievanceLine.Refresh(ref grievanceInfo, isGrievanceValid[grievanceInfoIndex]);
					// Selection is matched against the index into allGrievanceInfo, not the pool
					// allocation index.
					grievanceLine.State = (selectedGrievanceIndex == grievanceInfoIndex);
					currentGrievanceLines.Insert(lineCount, grievanceLine);
					lineCount++;
				}
			}
			ReleaseGrievanceLines(lineCount);
			// Sorting happens after the release, so no null slots remain. Rows with fewer
			// remaining turns come first, and ties go to the lower grievance index.
			currentGrievanceLines.Sort(this);
			for (int j = 0; j < lineCount; j++)
			{
				// Sibling order makes the on-screen order follow the sorted list.
				currentGrievanceLines[j].transform.SetSiblingIndex(j);
			}
		}

		public void Clear()
		{
			ReleaseGrievanceLines(0);
			empireIndex = -1;
		}

		int IComparer<DiplomaticCrisisPanel_GrievanceLine>.Compare(DiplomaticCrisisPanel_GrievanceLine lhs, DiplomaticCrisisPanel_GrievanceLine rhs)
		{
			int comparison = lhs.NumberOfRemainingTurn.CompareTo(rhs.NumberOfRemainingTurn);
			if (comparison != 0)
			{
				return comparison;
			}
			return lhs.GrievanceIndex.CompareTo(rhs.GrievanceIndex);
		}

		private void LoadGrievanceLine(DiplomaticCrisisPanel_GrievanceLine item)
		{
			item.Switched += GrievanceItem_Switched;
			// Pooled rows stay hidden until Bind makes them visible.
			item.UITransform.VisibleSelf = false;
		}

		private void UnloadGrievanceLine(DiplomaticCrisisPanel_GrievanceLine item)
		{
			item.Switched -= GrievanceItem_Switched;
		}

		private int IndexOfGrievanceLine(int grievanceIndex, int startingIndex)
		{
			int count = currentGrievanceLines.Count;
			for (int i = startingIndex; i < count; i++)
			{
				DiplomaticCrisisPanel_GrievanceLine grievanceLine = currentGrievanceLines[i];
				if (grievanceLine != null && grievanceLine.GrievanceIndex == grievanceIndex)
				{
					return i;
				}
			}
			return -1;
		}

		private void ReleaseGrievanceLines(int startingIndex)
		{
			int count = currentGrievanceLines.Count;
			for (int i = startingIndex; i < count; i++)
			{
				DiplomaticCrisisPanel_GrievanceLine grievanceLine = currentGrievanceLines[i];
				if (grievanceLine != null)
				{
					grievanceLine.Unbind();
					grievanceLinePool.ReleaseItem(grievanceLine);
				}
			}
			// Removes the released rows and any nulled slots in one call.
			currentGrievanceLines.RemoveRange(startingIndex, count - startingIndex);
		}

		private void GrievanceItem_Switched(int grievanceIndex, bool state)
		{
			// Uses the empire index from the last Refresh, which is -1 after Clear.
			this.GrievanceSwitched?.Invoke(empireIndex, grievanceIndex, state);
		}
	}
}
