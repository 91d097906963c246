// Stand-in for the maker's round UI button.
namespace Cyrotor.UI.Interactables
{
	public class UIButtonDisk : UIButton
	{
		public override bool Contains(UnityEngine.Vector2 pointPosition)
		{
			return UIInteractable.IsContainedWithinInscribedEllipse(this.UITransform, pointPosition);
		}
	}
}
