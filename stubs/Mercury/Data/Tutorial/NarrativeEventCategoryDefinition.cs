// Stand-in for the game's data NarrativeEventCategoryDefinition.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class NarrativeEventCategoryDefinition
	{
	}
}
