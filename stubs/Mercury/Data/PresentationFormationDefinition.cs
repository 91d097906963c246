// Stand-in for the game's data PresentationFormationDefinition.
namespace Cyrotor.Mercury.Data
{
	public class PresentationFormationDefinition
	{
	}
}
