// Stand-in for the game's interop type EmpireTurnStatistics.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireTurnStatistics
	{
		public Cyrotor.FixedPoint EmpireStability;

		public Cyrotor.FixedPoint Fame;

		public Cyrotor.FixedPoint FoodProduced;

		public Cyrotor.FixedPoint IndustryProduced;

		public Cyrotor.FixedPoint InfluenceProduced;

		public Cyrotor.FixedPoint MoneyProduced;

		public Cyrotor.FixedPoint NumberOfCities;

		public Cyrotor.FixedPoint NumberOfFollowers;

		public Cyrotor.FixedPoint NumberOfMilitaryUnits;

		public Cyrotor.FixedPoint NumberOfPopulations;

		public Cyrotor.FixedPoint NumberOfTechnologies;

		public Cyrotor.FixedPoint NumberOfTradeRoads;

		public Cyrotor.FixedPoint ScienceProduced;
	}
}
