// Stand-in for the game's data UnitSpecification.
namespace Cyrotor.Mercury.Data.World
{
	public class UnitSpecification
	{
	}
}
