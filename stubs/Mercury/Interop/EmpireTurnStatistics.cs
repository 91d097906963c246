// Stand-in for the game's interop type EmpireTurnStatistics.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireTurnStatistics
	{
		public Cyrotor.Mercury.FixedPoint EmpireStability;

		public Cyrotor.Mercury.FixedPoint Fame;

		public Cyrotor.Mercury.FixedPoint FoodProduced;

		public Cyrotor.Mercury.FixedPoint IndustryProduced;

		public Cyrotor.Mercury.FixedPoint InfluenceProduced;

		public Cyrotor.Mercury.FixedPoint MoneyProduced;

		public Cyrotor.Mercury.FixedPoint NumberOfCities;

		public Cyrotor.Mercury.FixedPoint NumberOfFollowers;

		public Cyrotor.Mercury.FixedPoint NumberOfMilitaryUnits;

		public Cyrotor.Mercury.FixedPoint NumberOfPopulations;

		public Cyrotor.Mercury.FixedPoint NumberOfTechnologies;

		public Cyrotor.Mercury.FixedPoint NumberOfTradeRoads;

		public Cyrotor.Mercury.FixedPoint ScienceProduced;

	}
}
