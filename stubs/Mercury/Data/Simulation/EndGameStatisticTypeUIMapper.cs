// Stand-in for the game's data EndGameStatisticTypeUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class EndGameStatisticTypeUIMapper : Cyrotor.UI.UIMapper
	{
		public bool ForceIntegerOrdinates;
	}
}
