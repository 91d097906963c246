// Stand-in for the game's data AbstractWorldArea.
namespace Cyrotor.Mercury.Data.World
{
	public class AbstractWorldArea
	{
	}
}
