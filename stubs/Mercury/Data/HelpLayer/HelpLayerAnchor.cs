// Stand-in for the game's data HelpLayerAnchor.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public enum HelpLayerAnchor
	{
		None = 0,
		Left = 1,
		Bottom = 2,
		Center = 3,
		Top = 4,
		Right = 5,
	}
}
