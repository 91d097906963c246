// Stand-in for the game's data CameraSequenceAction_StartNuclearPreparation.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_StartNuclearPreparation : Cyrotor.Mercury.Data.CameraSequenceAction
	{
	}
}
