using Cyrotor;
using Cyrotor.ComponentModel;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Modifiers;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Network;
using Cyrotor.Mercury.Simulation.Serialization;
using Cyrotor.Metrics;
using Cyrotor.Path;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Path.Splines;
using Cyrotor.Framework.Simulation;
using Cyrotor.Mercury.Landmarks;
using Cyrotor.Mercury.CollisionModel;
using UnityEngine;

namespace Cyrotor.Mercury
{
	/// <summary>
	/// None is 0 and is the default. The phases follow one another in the order declared, ending
	/// with Finished.
	/// </summary>
	public enum UnitMovementPhase
	{
		None,
		Acceleration,
		Steady,
		Deceleration,
		Finished
	}
}
