// Stand-in for the game's data AnimatorOverrideControllerReference.
namespace Cyrotor.Mercury.Data.World
{
	public class AnimatorOverrideControllerReference
	{
		public Cyrotor.Framework.Guid Guid;
		public UnityEngine.AnimatorOverrideController Value;
	}
}
