// Stand-in for the game's simulation type NarrativeEventChoiceEffectResultTypes.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum NarrativeEventChoiceEffectResultTypes
	{
		InvalidChoice = 0,
	}
}
