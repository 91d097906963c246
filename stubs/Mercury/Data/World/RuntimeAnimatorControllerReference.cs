// Stand-in for the game's data RuntimeAnimatorControllerReference.
namespace Cyrotor.Mercury.Data.World
{
	public class RuntimeAnimatorControllerReference
	{
	}
}
