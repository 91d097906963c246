using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		private ComparersHelper comparers;

		/// <summary>
		/// Comparisons of the snapshot entries that the UI sorts, for the sorter that does not
		/// allocate.
		/// </summary>
		public ComparersHelper Comparers
		{
			get
			{
				return this.comparers ?? (this.comparers = new ComparersHelper());
			}
		}

		/// <summary>
		/// Comparisons of the snapshot entries that the UI sorts.
		/// </summary>
		public class ComparersHelper
		{
			/// <summary>
			/// Orders units by empire, then by unit definition name.
			/// </summary>
			public int CompareUnitInfoRef(ref UnitInfo left, ref UnitInfo right)
			{
				int result = left.EmpireIndex.CompareTo(right.EmpireIndex);
				if (result != 0)
				{
					return result;
				}
				return string.CompareOrdinal(left.UnitDefinitionName?.ToString(), right.UnitDefinitionName?.ToString());
			}

			/// <summary>
			/// Orders status categories by name.
			/// </summary>
			public int CompareStatusCategoryInfoRef(ref EntityStatusSummary.StatusCategoryInfo left, ref EntityStatusSummary.StatusCategoryInfo right)
			{
				return string.CompareOrdinal(left.CategoryName?.ToString(), right.CategoryName?.ToString());
			}
		}

		/// <summary>
		/// Comparers that the UI sorts its lists with, so that the same entries always come in the
		/// same order.
		/// </summary>
		public static class ComparersUtils
		{
			/// <summary>
			/// Orders the units of a battle report by empire, then by unit definition.
			/// </summary>
			public class BattleReportUnitInfoComparer : IComparer<BattleReportUnitInfo>
			{
				/// <summary>
				/// Compares two units of a battle report.
				/// </summary>
				public int Compare(BattleReportUnitInfo left, BattleReportUnitInfo right)
				{
					return BattleReportUnitInfoFreeAllocComparer.CompareRef(ref left, ref right);
				}
			}

			/// <summary>
			/// The same order as <see cref="BattleReportUnitInfoComparer"/>, for the sorter that
			/// does not allocate.
			/// </summary>
			public static class BattleReportUnitInfoFreeAllocComparer
			{
				/// <summary>
				/// The comparison, as the sorter takes it.
				/// </summary>
				public static readonly AllocFreeSorter.CompareRef<BattleReportUnitInfo> CompareRefDelegate = BattleReportUnitInfoFreeAllocComparer.CompareRef;

				/// <summary>
				/// Compares two units of a battle report: by empire, then by unit definition name.
				/// </summary>
				public static int CompareRef(ref BattleReportUnitInfo left, ref BattleReportUnitInfo right)
				{
					int result = left.EmpireIndex.CompareTo(right.EmpireIndex);
					if (result != 0)
					{
						return result;
					}
					return string.CompareOrdinal(left.UnitDefinitionName?.ToString(), right.UnitDefinitionName?.ToString());
				}
			}

			/// <summary>
			/// Orders the units of a battle aftermath: the living first, then by empire and by unit
			/// definition.
			/// </summary>
			public class BattleUnitAftermathInfoComparer : IComparer<BattleUnitAftermathInfo>
			{
				/// <summary>
				/// Compares two units of a battle aftermath.
				/// </summary>
				public int Compare(BattleUnitAftermathInfo left, BattleUnitAftermathInfo right)
				{
					return BattleUnitAftermathInfoFreeAllocComparer.CompareRef(ref left, ref right);
				}
			}

			/// <summary>
			/// The same order as <see cref="BattleUnitAftermathInfoComparer"/>, for the sorter that
			/// does not allocate.
			/// </summary>
			public static class BattleUnitAftermathInfoFreeAllocComparer
			{
				/// <summary>
				/// The comparison, as the sorter takes it.
				/// </summary>
				public static readonly AllocFreeSorter.CompareRef<BattleUnitAftermathInfo> CompareRefDelegate = BattleUnitAftermathInfoFreeAllocComparer.CompareRef;

				/// <summary>
				/// Compares two units of a battle aftermath: the living first, then by empire and by
				/// unit definition name.
				/// </summary>
				public static int CompareRef(ref BattleUnitAftermathInfo left, ref BattleUnitAftermathInfo right)
				{
					int result = left.IsDead.CompareTo(right.IsDead);
					if (result != 0)
					{
						return result;
					}
					result = left.EmpireIndex.CompareTo(right.EmpireIndex);
					if (result != 0)
					{
						return result;
					}
					return string.CompareOrdinal(left.UnitDefinitionName?.ToString(), right.UnitDefinitionName?.ToString());
				}
			}

			/// <summary>
			/// Orders the entities hit by a bombardment preview: by kind of target, then by empire.
			/// </summary>
			public static class BombardResultPreviewFreeAllocComparer
			{
				/// <summary>
				/// The comparison, as the sorter takes it.
				/// </summary>
				public static readonly AllocFreeSorter.Compare<RequestBombardPreview.BombardResultPreview> CompareDelegate = BombardResultPreviewFreeAllocComparer.Compare;

				/// <summary>
				/// Compares two entities of a bombardment preview: by kind of target, then by empire.
				/// </summary>
				public static int Compare(RequestBombardPreview.BombardResultPreview left, RequestBombardPreview.BombardResultPreview right)
				{
					int result = left.BombardTargetEntityType.CompareTo(right.BombardTargetEntityType);
					if (result != 0)
					{
						return result;
					}
					return left.EmpireIndex.CompareTo(right.EmpireIndex);
				}
			}

			/// <summary>
			/// Orders the available constructions by constructible definition name.
			/// </summary>
			public static class AvailableConstructionInfoComparer
			{
				/// <summary>
				/// The comparison, as the sorter takes it.
				/// </summary>
				public static readonly AllocFreeSorter.CompareRef<AvailableConstructionInfo> CompareRefDelegate = AvailableConstructionInfoComparer.CompareRef;

				/// <summary>
				/// Compares two available constructions by constructible definition name.
				/// </summary>
				public static int CompareRef(ref AvailableConstructionInfo left, ref AvailableConstructionInfo right)
				{
					return string.CompareOrdinal(left.ConstructibleDefinitionName?.ToString(), right.ConstructibleDefinitionName?.ToString());
				}
			}

			/// <summary>
			/// Orders the tutorial categories by their value.
			/// </summary>
			public class TutorialCategoryComparer : IComparer<TutorialCategory>
			{
				/// <summary>
				/// Compares two tutorial categories.
				/// </summary>
				public int Compare(TutorialCategory left, TutorialCategory right)
				{
					return Convert.ToInt64(left).CompareTo(Convert.ToInt64(right));
				}
			}
		}
	}
}
