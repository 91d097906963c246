// Stand-in for the game's terrain renderer WorldSpaceLinesWithSteps.
namespace Cyrotor.Mercury.Terrain
{
	public class WorldSpaceLinesWithSteps
	{
	}
}
