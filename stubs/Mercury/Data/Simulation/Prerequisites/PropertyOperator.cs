// Stand-in for the game's data PropertyOperator.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public enum PropertyOperator
	{
		None = 0,
		Different = 1,
		Equal = 2,
		MoreOrEqual = 3,
		LessOrEqual = 4,
	}
}
