// Stand-in for the game's terrain renderer IWorldMapFeedbackProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapFeedbackProvider
	{
	}
}
