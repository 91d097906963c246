// Stand-in for the game's data LandmarkNameAffinityDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class LandmarkNameAffinityDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public class LandmarkLocalizedNameCollection
		{
			public Cyrotor.Framework.DatatableElementReference LandmarkReference;
			public string[] LocalizedNames;
		}

		public LandmarkLocalizedNameCollection[] LandmarkLocalizedNameCollections;
	}
}
