// Stand-in for the game's data UIVideo.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class UIVideo
	{
	}
}
