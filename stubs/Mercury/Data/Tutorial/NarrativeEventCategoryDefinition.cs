// Stand-in for the game's data NarrativeEventCategoryDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class NarrativeEventCategoryDefinition : OdinDatatableElement
	{
		public bool IsObsolete;
	}
}
