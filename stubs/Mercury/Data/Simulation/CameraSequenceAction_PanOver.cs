// Stand-in for the game's data CameraSequenceAction_PanOver.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CameraSequenceAction_PanOver
	{
	}
}
