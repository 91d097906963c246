// Stand-in for the game's data CameraSequenceAction_ActionWithPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CameraSequenceAction_ActionWithPrerequisite
	{
	}
}
