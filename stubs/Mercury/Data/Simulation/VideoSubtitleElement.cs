// Stand-in for the game's data VideoSubtitleElement.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct VideoSubtitleElement
	{
	}
}
