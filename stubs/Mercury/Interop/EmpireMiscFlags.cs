// Stand-in for the game's interop type EmpireMiscFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	[Flags]
	public enum EmpireMiscFlags
	{
		None = 0,
		BuiltByEmpire = 1 << 0,
		CivicsUnlocked = 1 << 1,
		CultureUnlocked = 1 << 2,
		Defeated = 1 << 3,
		ReligionUnlocked = 1 << 4,
		TechnologyUnlocked = 1 << 5,
		Atheist = 1 << 6,
		Secularist = 1 << 7,
		IsCalendarUnlocked = 1 << 8,
		HasChosenFavoredTenet = 1 << 9,
		IsLastTechProducedScience = 1 << 10,
		PendingFoundReligionOver = 1 << 11,
		ShowCityCapManagementBannerControls = 1 << 12,
		IsAncestralHills = 1 << 14,
		IsOptionResourcePopulationEnabled = 1 << 15,
	}
}
