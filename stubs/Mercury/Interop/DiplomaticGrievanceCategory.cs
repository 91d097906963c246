// Stand-in for the game's interop type DiplomaticGrievanceCategory.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum DiplomaticGrievanceCategory
	{
		Aggression = 0,
		All_No_Indices = 1,
		Border = 2,
		Diplomatic = 3,
		Emancipation = 4,
		Ideology = 5,
		Intervention = 6,
		Religion = 7,
		Vassalization = 8,
	}
}
