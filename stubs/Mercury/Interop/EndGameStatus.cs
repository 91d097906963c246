// Stand-in for the game's interop type EndGameStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum EndGameStatus
	{
		Completed = 0,
		EndGame = 1,
		GameOver = 2,
		Gameplay = 3,
		Success = 4,
	}
}
