// Stand-in for the game's data TextGameOptionDefinition.
namespace Cyrotor.Mercury.Data.GameOptions
{
	public class TextGameOptionDefinition
	{
	}
}
