// Stand-in for the maker's round UI tooltip area.
namespace Cyrotor.UI.Interactables
{
	public class UITooltipDisk : UITooltip
	{
		public override bool Contains(UnityEngine.Vector2 pointPosition)
		{
			return UIInteractable.IsContainedWithinInscribedEllipse(this.UITransform, pointPosition);
		}
	}
}
