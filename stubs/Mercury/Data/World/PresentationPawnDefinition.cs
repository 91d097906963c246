// Stand-in for the game's data PresentationPawnDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnDefinition
	{
	}
}
