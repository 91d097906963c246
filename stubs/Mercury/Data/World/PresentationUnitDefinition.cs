// Stand-in for the game's data PresentationUnitDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class PresentationUnitDefinition
	{
	}
}
