/*
 * Plain data for one settlement on the timemap: its GUID, empire index, tile index, status, name
 * and capital flag.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
	public struct TimemapSettlementInfo
	{
		public SimulationEntityGUID SettlementGUID;

		public int EmpireIndex;

		public int TileIndex;

		public SettlementStatuses SettlementStatus;

		public string SettlementName;

		public bool IsCapital;
	}
}
