// Stand-in for the game's data BuildingVisualAffinityDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Presentation
{
	public class BuildingVisualAffinityDefinition : OdinDatatableElement
	{
	}
}
