// Stand-in for the game's simulation type AStarResults.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct AStarResults
	{
		public void Add(int arg0, Cyrotor.FixedPoint arg1, int arg2, Cyrotor.Mercury.Simulation.TransitionFlags arg3, Cyrotor.Mercury.Simulation.DestinationFlags arg4)
		{
		}

		public void AddFront(int arg0, Cyrotor.FixedPoint arg1, int arg2, Cyrotor.Mercury.Simulation.TransitionFlags arg3, Cyrotor.Mercury.Simulation.DestinationFlags arg4)
		{
		}

		public void Clear()
		{
		}

		public void CopyTo(ref Cyrotor.Mercury.Simulation.AStarResults arg0)
		{
		}

		public void CopyTo(ref Cyrotor.Mercury.Simulation.AStarResults arg0, int arg1)
		{
		}

		public Cyrotor.Mercury.Interop.PathResultStatus ResultStatus;

		public int StepCount;

		public Cyrotor.Mercury.Interop.AstarStep[] Steps;
	}
}
