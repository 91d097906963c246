// Stand-in for the game's interop type ParticipantType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum ParticipantType
	{
		Army = 0,
		BesiegerArmy = 1,
		Garrison = 2,
		Militia = 3,
		Settlement = 4,
		SettlementDefender = 5,
		SiegeEngines = 6,
	}
}
