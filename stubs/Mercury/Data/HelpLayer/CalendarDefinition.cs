// Stand-in for the game's data CalendarDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class CalendarDefinition : DatatableElement
	{
	}
}
