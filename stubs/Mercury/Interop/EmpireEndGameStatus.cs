// Stand-in for the game's interop type EmpireEndGameStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum EmpireEndGameStatus
	{
		Undecided = 0,
		AncientEvilVictory = 1,
		TechnoVictory = 2,
	}
}
