// Stand-in for the game's simulation type ParticipantRole.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum ParticipantRole
	{
		None = 0,
		Attacker = 1,
		Defender = 2,
		Deploying = 3,
		Disengaging = 4,
		Invalid = 5,
		Leader = 6,
		Main = 7,
		Owner = 8,
		RaidCaptive = 9,
		Supporting = 10,
	}
}
