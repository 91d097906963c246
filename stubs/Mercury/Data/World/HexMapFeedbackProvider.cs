// Stand-in for the game's data HexMapFeedbackProvider.
namespace Cyrotor.Mercury.Data.World
{
	public class HexMapFeedbackProvider
	{
	}
}
