// Stand-in for the game's data RuntimeAnimatorControllerReference.
namespace Cyrotor.Mercury.Data.World
{
	public class RuntimeAnimatorControllerReference
	{
		public Cyrotor.Framework.Guid Guid;
		public UnityEngine.RuntimeAnimatorController Value;
	}
}
