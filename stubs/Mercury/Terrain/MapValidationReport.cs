// Stand-in for the game's terrain renderer MapValidationReport.
namespace Cyrotor.Mercury.Terrain
{
	public class MapValidationReport
	{
	}
}
