// Stand-in for the game's data PaletteColor.
namespace Cyrotor.Mercury.Data
{
	public struct PaletteColor
	{
		public UnityEngine.Color PrimaryColor;
		public UnityEngine.Color SecondaryColor;
		public UnityEngine.Color TertiaryColor;
	}
}
