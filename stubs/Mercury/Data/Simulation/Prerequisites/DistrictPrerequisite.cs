// Stand-in for the game's data DistrictPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class DistrictPrerequisite
	{
		public dynamic TagOperator;
		public dynamic Tags;
	}
}
