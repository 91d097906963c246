// Stand-in for the game's data MecanimEventData: the asset base of a pawn's animation events.
namespace Cyrotor.Mercury.Data.World
{
	public class MecanimEventData : UnityEngine.ScriptableObject
	{
	}
}
