// Stand-in for the game's interop type BreakdownSources.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum BreakdownSources
	{
		Categories = 0,
		CategoriesNames = 1,
		Types = 2,
		TypesNames = 3,
	}
}
