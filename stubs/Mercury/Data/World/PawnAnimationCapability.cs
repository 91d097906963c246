// Stand-in for the game's data PawnAnimationCapability.
namespace Cyrotor.Mercury.Data.World
{
	public struct PawnAnimationCapability
	{
	}
}
