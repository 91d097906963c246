// Stand-in for the game's interop type ArtilleryStrikeReport.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArtilleryStrikeReport
	{
		public int ArtilleryStrikeActionCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArtilleryStrikeGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID AttackerArmyGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID AttackerUnitGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int BattleOrderIndex;

		public int OriginTileIndex;

		public int SimulationArtilleryStrikeState;

		public int TargetTileIndex;

		private readonly List<Cyrotor.Mercury.Interop.ArtilleryStrikeReportAction> actions = new List<Cyrotor.Mercury.Interop.ArtilleryStrikeReportAction>();

		public Cyrotor.Mercury.Interop.ArtilleryStrikeReportAction this[int index]
		{
			get
			{
				return this.actions[index];
			}
			set
			{
				while (this.actions.Count <= index)
				{
					this.actions.Add(default(Cyrotor.Mercury.Interop.ArtilleryStrikeReportAction));
				}
				this.actions[index] = value;
			}
		}
	}
}
