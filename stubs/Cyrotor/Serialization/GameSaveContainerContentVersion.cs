// Stand-in for the framework's game save container content versions.
namespace Cyrotor.Serialization
{
	public enum GameSaveContainerContentVersion
	{
		V0,
		V1
	}
}
