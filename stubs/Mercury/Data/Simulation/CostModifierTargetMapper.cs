// Stand-in for the game's data CostModifierTargetMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CostModifierTargetMapper
	{
	}
}
