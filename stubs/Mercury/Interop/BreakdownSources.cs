// Stand-in for the game's interop type BreakdownSources.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class BreakdownSources
	{
		public enum Types
		{
			None = 0,
		}

		public enum Categories
		{
			None = 0,
		}

		public static readonly Cyrotor.StaticString[] TypesNames = BreakdownSources.NamesOf(typeof(BreakdownSources.Types));

		public static readonly Cyrotor.StaticString[] CategoriesNames = BreakdownSources.NamesOf(typeof(BreakdownSources.Categories));

		private static Cyrotor.StaticString[] NamesOf(Type enumType)
		{
			string[] names = Enum.GetNames(enumType);
			Cyrotor.StaticString[] result = new Cyrotor.StaticString[names.Length];
			for (int index = 0; index < names.Length; index++)
			{
				result[index] = new Cyrotor.StaticString(names[index]);
			}
			return result;
		}
	}
}
