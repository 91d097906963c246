// Stand-in for the game's data CalendarDefinition.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class CalendarDefinition
	{
	}
}
