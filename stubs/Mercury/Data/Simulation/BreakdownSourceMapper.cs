// Stand-in for the game's data BreakdownSourceMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class BreakdownSourceMapper
	{
	}
}
