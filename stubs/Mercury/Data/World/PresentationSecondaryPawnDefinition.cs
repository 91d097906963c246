// Stand-in for the game's data PresentationSecondaryPawnDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class PresentationSecondaryPawnDefinition
	{
	}
}
