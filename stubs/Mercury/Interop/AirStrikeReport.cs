// Stand-in for the game's interop type AirStrikeReport.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class AirStrikeReport
	{
		public int AirStrikeActionCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID AirStrikeGuid;

		public Cyrotor.Mercury.Interop.AirStrikeReportGroupInfo Attacker;

		public int AttackerTileIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int BattleOrderIndex;

		public Cyrotor.Mercury.Interop.AirStrikeReportGroupInfo Defender;

		public int DefenderTileIndex;

		public Cyrotor.Mercury.Interop.AirStrikeStatus SimulationAirStrikeState;

		private readonly List<Cyrotor.Mercury.Interop.AirStrikeReportAction> actions = new List<Cyrotor.Mercury.Interop.AirStrikeReportAction>();

		public Cyrotor.Mercury.Interop.AirStrikeReportAction this[int index]
		{
			get
			{
				return this.actions[index];
			}
			set
			{
				while (this.actions.Count <= index)
				{
					this.actions.Add(default(Cyrotor.Mercury.Interop.AirStrikeReportAction));
				}
				this.actions[index] = value;
			}
		}
	}
}
