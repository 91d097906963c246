// Stand-in for the game's data ResourceAccessPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ResourceAccessPrerequisite
	{
		public int ConstantType;
		public Cyrotor.FixedPoint ConstantValue;
		public Cyrotor.Mercury.Data.Simulation.ResourceType Resource;
	}
}
