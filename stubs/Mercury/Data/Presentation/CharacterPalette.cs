// Stand-in for the game's data CharacterPalette.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class CharacterPalette
	{
	}
}
