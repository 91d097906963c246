// Stand-in for the game's data NarrativeEventCategoryDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventCategoryDefinition : OdinDatatableElement
	{
		public bool IsObsolete;

		public Cyrotor.UI.UITexture Picto;
		public static Cyrotor.StaticString CivicsCategoryName;
	}
}
