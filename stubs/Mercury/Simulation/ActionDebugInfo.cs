// Stand-in for the game's simulation type ActionDebugInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct ActionDebugInfo
	{
		public Cyrotor.Mercury.WorldPosition ChosenUnitPosition;

		public Cyrotor.Mercury.WorldPosition Destination;

		public Cyrotor.Mercury.WorldPosition TargetPosition;

		public Cyrotor.Mercury.Data.Simulation.ActionType Type;
	}
}
