// Stand-in for the game's data SubtitleElement.
namespace Cyrotor.Mercury.Data
{
	public class SubtitleElement
	{
	}
}
