// Stand-in for the game's data PresentationPawnAbstractDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnAbstractDefinition
	{
	}
}
