// Stand-in for the game's data TerrainTypeUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class TerrainTypeUIMapper : Cyrotor.UI.UIMapper
	{
		public string BattleSpecialRuleTitle;
		public string BattleSpecialRuleDescription;
	}
}
