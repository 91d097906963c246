// Stand-in for the game's data CameraSequenceAction_PanOverSettlement.
namespace Cyrotor.Mercury.Data
{
	public class CameraSequenceAction_PanOverSettlement
	{
	}
}
