/*
 * Orders technology unlock items for display. Two constructible unlocks sort by UI mapper sort
 * priority or, when either mapper is missing, by the position of their constructible type in
 * ConstructibleTypesOrder and then by name. Any other pair sorts by the position of its unlock
 * type in UnlockTypeOrder, then by element name.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.UI
{
	public class TechnologyUnlocksComparer : IComparer<TechnologyUnlockItem>
	{
		private static readonly UnlockTypes[] UnlockTypeOrder;

		private static readonly ConstructibleType[] ConstructibleTypesOrder;

		/// <summary>
		/// Fetched on first need and kept for later comparisons.
		/// </summary>
		private IDatabase<ConstructibleDefinition> constructiblesDatabase;

		public int Compare(TechnologyUnlockItem lhs, TechnologyUnlockItem rhs)
		{
			// A null item sorts before a non-null one.
			if (lhs != null && rhs != null)
			{
				return Compare(ref lhs.UnlockInfo, ref rhs.UnlockInfo);
			}
			if (lhs == null)
			{
				return -1;
			}
			return 1;
		}

		public int Compare(ref UnlockInfo lhs, ref UnlockInfo rhs)
		{
			UnlockTypes lhsUnlockType = lhs.UnlockType;
			UnlockTypes rhsUnlockType = rhs.UnlockType;
			if (lhsUnlockType == UnlockTypes.Constructible && rhsUnlockType == UnlockTypes.Constructible)
			{
				ConstructibleUIMapper lhsMapper = lhs.UnlockElementName.GetUIMapper<ConstructibleUIMapper>();
				ConstructibleUIMapper rhsMapper = rhs.UnlockElementName.GetUIMapper<ConstructibleUIMapper>();
				// With both mappers present, the lower SortPriority comes first and nothing else
				// is compared, even when priorities are equal.
				if (lhsMapper != null && rhsMapper != null)
				{
					return lhsMapper.SortPriority.CompareTo(rhsMapper.SortPriority);
				}
				if (constructiblesDatabase == null)
				{
					constructiblesDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
				}
				ConstructibleDefinition lhsDefinition = constructiblesDatabase.GetValue(lhs.UnlockElementName);
				ConstructibleDefinition rhsDefinition = constructiblesDatabase.GetValue(rhs.UnlockElementName);
				// A missing definition ranks as ConstructibleTypesOrder.Length, after every listed
				// type, while a type absent from the array gets -1 from Array.IndexOf and comes
				// first. Example: with three listed types, a missing definition ranks 3 and sorts
				// after a definition whose type sits at index 0.
				int lhsConstructibleTypeRank = ((lhsDefinition != null) ? Array.IndexOf(ConstructibleTypesOrder, lhsDefinition.ConstructibleType) : ConstructibleTypesOrder.Length);
				int rhsConstructibleTypeRank = ((rhsDefinition != null) ? Array.IndexOf(ConstructibleTypesOrder, rhsDefinition.ConstructibleType) : ConstructibleTypesOrder.Length);
				int constructibleComparison = lhsConstructibleTypeRank.CompareTo(rhsConstructibleTypeRank);
				if (constructibleComparison == 0)
				{
					// Name only breaks ties between equal ranks; when the definitions are
					// missing, the element name is used.
					constructibleComparison = ((lhsDefinition != null && rhsDefinition != null) ? lhsDefinition.Name.CompareTo(rhsDefinition.Name) : lhs.UnlockElementName.CompareTo(rhs.UnlockElementName));
				}
				return constructibleComparison;
			}
			// Also reached when only one side is a constructible, so mixed pairs sort by unlock
			// type rank; a type not in UnlockTypeOrder ranks -1.
			int lhsUnlockTypeRank = Array.IndexOf(UnlockTypeOrder, lhs.UnlockType);
			int rhsUnlockTypeRank = Array.IndexOf(UnlockTypeOrder, rhs.UnlockType);
			int typeComparison = lhsUnlockTypeRank.CompareTo(rhsUnlockTypeRank);
			if (typeComparison == 0)
			{
				typeComparison = lhs.UnlockElementName.CompareTo(rhs.UnlockElementName);
			}
			return typeComparison;
		}
	}
}
