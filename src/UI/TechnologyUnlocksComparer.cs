using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Sorts technology unlocks: constructibles by mapper priority, then by type order and name;
	/// other unlocks by the order of their unlock type, then by element name.
	/// </summary>
	public class TechnologyUnlocksComparer : IComparer<TechnologyUnlockItem>
	{
		private static readonly UnlockTypes[] UnlockTypeOrder;

		private static readonly ConstructibleType[] ConstructibleTypesOrder;

		private IDatabase<ConstructibleDefinition> constructiblesDatabase;

		public int Compare(TechnologyUnlockItem lhs, TechnologyUnlockItem rhs)
		{
			// A null item sorts before any item that is not null, and two null items compare as 1.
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
			UnlockTypes unlockType = lhs.UnlockType;
			UnlockTypes unlockType2 = rhs.UnlockType;
			if (unlockType == UnlockTypes.Constructible && unlockType2 == UnlockTypes.Constructible)
			{
				ConstructibleUIMapper uIMapper = lhs.UnlockElementName.GetUIMapper<ConstructibleUIMapper>();
				ConstructibleUIMapper uIMapper2 = rhs.UnlockElementName.GetUIMapper<ConstructibleUIMapper>();
				// Sort priority is used only when both constructibles have a mapper; otherwise the
				// comparer falls back to the definitions.
				if (uIMapper != null && uIMapper2 != null)
				{
					return uIMapper.SortPriority.CompareTo(uIMapper2.SortPriority);
				}
				if (constructiblesDatabase == null)
				{
					constructiblesDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
				}
				ConstructibleDefinition value = constructiblesDatabase.GetValue(lhs.UnlockElementName);
				ConstructibleDefinition value2 = constructiblesDatabase.GetValue(rhs.UnlockElementName);
				// A definition that is not found ranks after every listed type, at
				// ConstructibleTypesOrder.Length; a type that is not listed gets -1 from IndexOf
				// and ranks first.
				int num = ((value != null) ? Array.IndexOf(ConstructibleTypesOrder, value.ConstructibleType) : ConstructibleTypesOrder.Length);
				int num2 = ((value2 != null) ? Array.IndexOf(ConstructibleTypesOrder, value2.ConstructibleType) : ConstructibleTypesOrder.Length);
				int num3 = num.CompareTo(num2);
				if (num3 == 0)
				{
					// Name only breaks ties between equal ranks; when the definitions are
					// missing, the element name is used.
					num3 = ((value != null && value2 != null) ? value.Name.CompareTo(value2.Name) : lhs.UnlockElementName.CompareTo(rhs.UnlockElementName));
				}
				return num3;
			}
			// An unlock type that is not in UnlockTypeOrder gets -1 and sorts first.
			int num4 = Array.IndexOf(UnlockTypeOrder, lhs.UnlockType);
			int num5 = Array.IndexOf(UnlockTypeOrder, rhs.UnlockType);
			int num6 = num4.CompareTo(num5);
			if (num6 == 0)
			{
				num6 = lhs.UnlockElementName.CompareTo(rhs.UnlockElementName);
			}
			return num6;
		}
	}
}
