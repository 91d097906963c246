// Stand-in for the game's terrain renderer MapValidationReport.
namespace Cyrotor.Mercury.Terrain
{
	public class MapValidationReport
	{
		public enum ReportLevel
		{
			None = 0,
			Warning = 1,
			Error = 2,
		}
	}
}
