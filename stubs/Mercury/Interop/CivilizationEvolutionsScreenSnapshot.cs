// Stand-in for the game's interop type CivilizationEvolutionsScreenSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CivilizationEvolutionsScreenSnapshot : Snapshot<CivilizationEvolutionsScreenSnapshot.Data>
	{
		public partial class Data
		{
		}

		public static object ActivationFlags;

	}
}
