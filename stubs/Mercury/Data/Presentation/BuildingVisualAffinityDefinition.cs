// Stand-in for the game's data BuildingVisualAffinityDefinition.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class BuildingVisualAffinityDefinition
	{
	}
}
