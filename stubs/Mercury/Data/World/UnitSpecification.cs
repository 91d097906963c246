// Stand-in for the game's data UnitSpecification.
namespace Cyrotor.Mercury.Data.World
{
	public enum UnitSpecification
	{
		None = 0,
		Cavalry = 1,
		Chariot = 2,
	}
}
