// Stand-in for the game's data GameSpeedDefinition.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class GameSpeedDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public float CalendarSpeedFactor = 1f;
	}
}
