// Stand-in for the game's interop type BreakdownSources.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BreakdownSources
	{
		None = 0,
		Categories = 1,
		CategoriesNames = 2,
		Types = 3,
		TypesNames = 4,
	}
}
