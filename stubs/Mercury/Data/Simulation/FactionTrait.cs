// Stand-in for the game's data FactionTrait.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionTrait
	{
	}
}
