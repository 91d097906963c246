// Stand-in for the game's data CharacterPaletteManagerAsset.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class CharacterPaletteManagerAsset
	{
	}
}
