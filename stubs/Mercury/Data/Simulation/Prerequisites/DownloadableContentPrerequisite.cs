// Stand-in for the game's data DownloadableContentPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct DownloadableContentPrerequisite
	{
		public int DownloadableContent;
	}
}
