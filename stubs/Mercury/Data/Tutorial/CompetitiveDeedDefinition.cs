// Stand-in for the game's data CompetitiveDeedDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class CompetitiveDeedDefinition : OdinDatatableElement
	{
		public bool IsObsolete;
	}
}
