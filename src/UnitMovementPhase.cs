/*
 * Lists five movement phases; declaration order gives None 0 through Finished 4.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Framework.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury
{
	public enum UnitMovementPhase
	{
		None,
		Acceleration,
		Steady,
		Deceleration,
		Finished
	}
}
