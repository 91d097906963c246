// Stand-in for the game's data PinsSubsetConfigDefinition.
namespace Cyrotor.Mercury.Data.UI
{
	public class PinsSubsetConfigDefinition
	{
	}
}
