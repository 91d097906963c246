// Stand-in for the maker's UI animator: the forms of its resets that name their option otherwise.
namespace Cyrotor.UI.Animations.Scene
{
	public static class UIAnimatorComponentExtensions
	{
		public static void ResetToBeginning(this UIAnimatorComponent animator, bool withEvents)
		{
			animator.ResetToBeginning(!withEvents);
		}

		public static void ResetAtRatio(this UIAnimatorComponent animator, float ratio, bool applyValueNow)
		{
			animator.ResetAtRatio(ratio, applyValueNow);
		}
	}
}
