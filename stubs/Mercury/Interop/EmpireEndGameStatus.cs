// Stand-in for the game's interop type EmpireEndGameStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum EmpireEndGameStatus
	{
		Undecided = 0,
		TechnoVictory = 1,
		AncientEvilVictory = 2,
	}
}
