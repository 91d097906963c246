// Stand-in for the game's data FormationAnimationInfo.
namespace Cyrotor.Mercury.Data
{
	public class FormationAnimationInfo
	{
		public static Cyrotor.Mercury.Data.FormationAnimationInfo Empty;
		public Cyrotor.Mercury.Data.AnimationMetaState MetaState;
		public Cyrotor.Mercury.Data.World.AnimationSubState SubState;

		public int GetPriority()
		{
			return default;
		}
	}
}
