/*
 * Bundles one air strike's attacker and defender unit lists into a single value type: the units on
 * each side, which to destroy or damage, a mapping from each defender unit to a list of units, the
 * attackers that remain, and entity counts per side.
 */
namespace Cyrotor.Mercury.Presentation
{
	using System.Collections.Generic;
	using Cyrotor.Graphics.Scheduling;
	using Cyrotor.Graphics.Trackers;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.Mercury.Terrain;
	using Hexagon;
	using UnityEngine;

	public struct AirStrikeData
	{
		public List<PresentationAirUnit> AttackerUnits;
		public List<PresentationAirUnit> AttackerUnitsToDestroy;
		public List<PresentationAirUnit> AttackerUnitsToDamage;

		public List<PresentationAirUnit> DefenderUnits;
		public List<PresentationAirUnit> DefenderUnitsToDestroy;
		public List<PresentationAirUnit> DefenderUnitsToDamage;

		public Dictionary<PresentationAirUnit, List<PresentationAirUnit>> DefenderUnitTargets;

		public List<PresentationAirUnit> RemainingAttackerUnits;

		public int AttackerEntityCount;
		public int DefenderEntityCount;

		/// <summary>
		/// A default instance of this struct has every list and the dictionary set to null, so call
		/// Initialize before adding to any of them; copies of the struct share the same list
		/// objects rather than getting their own.
		/// </summary>
		public void Initialize()
		{
			AttackerUnits = new List<PresentationAirUnit>();
			AttackerUnitsToDestroy = new List<PresentationAirUnit>();
			AttackerUnitsToDamage = new List<PresentationAirUnit>();

			DefenderUnits = new List<PresentationAirUnit>();
			DefenderUnitsToDestroy = new List<PresentationAirUnit>();
			DefenderUnitsToDamage = new List<PresentationAirUnit>();

			DefenderUnitTargets = new Dictionary<PresentationAirUnit, List<PresentationAirUnit>>();

			RemainingAttackerUnits = new List<PresentationAirUnit>();

			AttackerEntityCount = 0;
			DefenderEntityCount = 0;
		}
	}
}
