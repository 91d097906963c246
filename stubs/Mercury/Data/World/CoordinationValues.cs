// Stand-in for the game's data CoordinationValues.
namespace Cyrotor.Mercury.Data.World
{
	public class CoordinationValues
	{
	}
}
