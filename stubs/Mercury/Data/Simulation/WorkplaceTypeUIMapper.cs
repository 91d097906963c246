// Stand-in for the game's data WorkplaceTypeUIMapper.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class WorkplaceTypeUIMapper : Cyrotor.UI.UIMapper
	{
		public string OutputDescription;
		public string OutputPerPopDescription;
		public string OutputPerPopTitle;
	}
}
