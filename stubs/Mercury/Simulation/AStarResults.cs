// Stand-in for the game's simulation type AStarResults: the steps of a path, in order, each with the tile flags of its destination (passable: walkable).
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct AStarResults
	{
		public void Add(int arg0, Cyrotor.FixedPoint arg1, int arg2, Cyrotor.Mercury.Simulation.TransitionFlags arg3, Cyrotor.Mercury.Simulation.DestinationFlags arg4)
		{
			this.Insert(this.StepCount, arg0, arg1, arg2, arg3, arg4);
		}

		public void AddFront(int arg0, Cyrotor.FixedPoint arg1, int arg2, Cyrotor.Mercury.Simulation.TransitionFlags arg3, Cyrotor.Mercury.Simulation.DestinationFlags arg4)
		{
			this.Insert(0, arg0, arg1, arg2, arg3, arg4);
		}

		public void Clear()
		{
			this.StepCount = 0;
		}

		public void CopyTo(ref Cyrotor.Mercury.Simulation.AStarResults arg0)
		{
			this.CopyTo(ref arg0, 0);
		}

		public void CopyTo(ref Cyrotor.Mercury.Simulation.AStarResults arg0, int arg1)
		{
			int count = Math.Max(0, this.StepCount - arg1);
			if (arg0.Steps == null || arg0.Steps.Length < count)
			{
				arg0.Steps = new Cyrotor.Mercury.Interop.AstarStep[Math.Max(count, 16)];
			}
			if (count > 0)
			{
				Array.Copy(this.Steps, arg1, arg0.Steps, 0, count);
			}
			arg0.StepCount = count;
			arg0.ResultStatus = this.ResultStatus;
		}

		private void Insert(int index, int tileIndex, Cyrotor.FixedPoint cost, int turn, Cyrotor.Mercury.Simulation.TransitionFlags transition, Cyrotor.Mercury.Simulation.DestinationFlags destination)
		{
			if (this.Steps == null || this.Steps.Length == this.StepCount)
			{
				Array.Resize(ref this.Steps, Math.Max(16, this.StepCount * 2));
			}
			Array.Copy(this.Steps, index, this.Steps, index + 1, this.StepCount - index);
			this.Steps[index] = new Cyrotor.Mercury.Interop.AstarStep { TileIndex = tileIndex, TransitionCost = (float)cost, Turn = turn, Transition = transition, TileFlags = (Cyrotor.Mercury.Interop.TileFlags)destination };
			this.StepCount++;
		}

		public Cyrotor.Mercury.Interop.PathResultStatus ResultStatus;

		public int StepCount;

		public Cyrotor.Mercury.Interop.AstarStep[] Steps;
	}
}
