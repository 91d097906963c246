using System;

using Cyrotor.Mercury;

namespace Cyrotor.Mercury.UI {
	/// <summary>
	/// Collection of methods to sort the Surrender Terms (based on <see cref="ISurrenderTermItem"/> to know the various methods at work.
	/// </summary>
	public static class SurrenderTermItemsSort {

		/// <summary>
		/// Method/algorithm/parameter to sort.
		/// </summary>
		public enum Method {
			/// <summary>
			/// Surrender Demands sort by propositions to add and remove.
			/// </summary>
			DemandGainType,

			/// <summary>
			/// Surrender Demands sort by War Cost.
			/// </summary>
			WarScore,
		}

		/// <summary>
		/// A rule/parameter sent to the <see cref="SurrenderTermItemsSort.Compare(ISurrenderTermItem, ISurrenderTermItem, ListOfStruct{SortRule})"/> method.
		/// </summary>
		public struct SortRule {
			/// <summary>
			/// The method/algorithm/parameter to sort.
			/// </summary>
			public SurrenderTermItemsSort.Method Method;
			/// <summary>
			/// A boolean to reverse the order of Compare.
			/// </summary>
			public bool Increasing;
		}

		/// <summary>
		/// Compare two instance of <see cref="ISurrenderTermItem"/> to determine which one is the appropriate UI display order (the Surrender Popup also tries to group Surrender Demands and Submission Demands).
		/// </summary>
		public static int Compare(ISurrenderTermItem lhs, ISurrenderTermItem rhs, ListOfStruct<SortRule> sortData) {
			// Same instance returns 0 before the rules run, so comparing an item with itself never
			// depends on the rules.
			if(object.ReferenceEquals(lhs, rhs)) {
				return 0; // if it's the same instance, it can be considered equal
			}

			// A null rule list acts as an empty one and falls through to the default ordering.
			int numberOfSortRules = sortData?.Length ?? 0;
			for(int i = 0; i < numberOfSortRules; ++i) {
				// Rules are applied in list order; the first one that differs decides.
				int result = Compare(lhs, rhs, ref sortData.Data[i]);
				if(result != 0) {
					return result; // We found a rule that can differentiate this two, we can stop right away!
				}
			}

			// Submission terms go after demands; two submission terms fall through to the index
			// ordering.
			bool lhsIsSubmission = lhs is DiplomaticCrisisPanel_SurrenderSubmissionTerm;
			bool rhsIsSubmission = rhs is DiplomaticCrisisPanel_SurrenderSubmissionTerm;
			if (lhsIsSubmission && !rhsIsSubmission) {
				return 1; // lhs is a Submission term and rhs is not. As we want the submission terms to be rendered after the demands, we should return a Bigger Than value
			}
			if (rhsIsSubmission && !lhsIsSubmission) {
				return -1; // rhs is a Submission term and lhs is not. As we want the submission terms to be rendered after the demands, we should return a Less Than value
			}

			// lhs is a demand
			if(lhs.DemandIndex >= 0 && rhs.DemandIndex >= 0) {
				return lhs.DemandIndex.CompareTo(rhs.DemandIndex);
			}
			if (lhs.DemandIndex >= 0) {
				return -1;
			}
			if (rhs.DemandIndex >= 0) {
				return 1;
			}
			return lhs.TerritoryIndex.CompareTo(rhs.TerritoryIndex);
		}

		/// <summary>
		/// Compare two instance of <see cref="ISurrenderTermItem"/> for a particular rule <see cref="SurrenderTermItemsSort.Compare(ISurrenderTermItem, ISurrenderTermItem, ListOfStruct{SortRule})"/>.
		/// </summary>
		private static int Compare(ISurrenderTermItem lhs, ISurrenderTermItem rhs, ref SortRule sortData) {
			int result = 0;
			switch (sortData.Method) {
			case Method.DemandGainType:
				result = ((int)lhs.DemandGainType).CompareTo((int)rhs.DemandGainType);
				break;

			case Method.WarScore:
				result = lhs.WarCost.CompareTo(rhs.WarCost);
				break;

			default:
				Diagnostics.LogError($"Methd '{sortData.Method}' is not implemented");
				break;
			}

			// Increasing keeps the natural order; false flips the sign, e.g. a result of 1 becomes
			// -1. An unknown method gives 0 either way, so the next rule decides.
			return result * (sortData.Increasing ? 1 : -1);
		}
	}
}
