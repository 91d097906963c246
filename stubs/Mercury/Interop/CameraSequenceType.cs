// Stand-in for the game's interop type CameraSequenceType.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public enum CameraSequenceType
	{
		EndGameCinematic = 0,
		EndTurn = 1,
		Endgame = 2,
		NuclearExplosion = 3,
	}
}
