// Stand-in for the game's data CameraSequenceDefinition.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceDefinition
	{
	}
}
