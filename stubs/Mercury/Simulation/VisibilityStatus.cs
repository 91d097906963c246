// Stand-in for the game's simulation type VisibilityStatus.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum VisibilityStatus
	{
		Explored = 0,
		Unexplored = 1,
		Visible = 2,
		Undiscovered = 3,
		NotVisible = 4,
		Detected = 5,
	}
}
