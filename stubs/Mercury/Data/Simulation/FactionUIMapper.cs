// Stand-in for the game's data FactionUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionUIMapper : Cyrotor.UI.UIMapper
	{
		public string Quote;
		public string HistoricalDescription;
	}
}
