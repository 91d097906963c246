// Stand-in for the game's data PaletteColor.
namespace Cyrotor.Mercury.Data
{
	public struct PaletteColor
	{
	}
}
