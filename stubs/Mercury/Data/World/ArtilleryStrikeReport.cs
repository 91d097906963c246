// Stand-in for the game's data ArtilleryStrikeReport.
namespace Cyrotor.Mercury.Data.World
{
	public class ArtilleryStrikeReport
	{
		public int ArtilleryStrikeActionCount;
		public dynamic ArtilleryStrikeGUID;
		public dynamic AttackerArmyGUID;
		public dynamic AttackerUnitGUID;
		public dynamic BattleGUID;
		public int BattleOrderIndex;
		public int OriginTileIndex;
		public int TargetTileIndex;
	}
}
