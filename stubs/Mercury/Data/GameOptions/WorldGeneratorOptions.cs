// Stand-in for the game's data WorldGeneratorOptions.
namespace Cyrotor.Mercury.Data.GameOptions
{
	public class WorldGeneratorOptions
	{
	}
}
