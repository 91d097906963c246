// Stand-in for the game's data GameEntityLocalizationTag.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class GameEntityLocalizationTag
	{
	}
}
