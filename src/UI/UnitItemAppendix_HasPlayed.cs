/*
 * Appendix whose visibility follows the flag passed to Refresh. Bind and Unbind only store or
 * clear the owning item, and the tooltip anchor is ignored.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public class UnitItemAppendix_HasPlayed : UIComponent, IUnitItemAppendix
	{
		UITransform IUnitItemAppendix.UITransform => UITransform;
		
		public void Refresh(bool hasPlayed)
		{
			UITransform.VisibleSelf = hasPlayed;
		}
		
		public void Bind(UnitItem2 unitItem)
		{
			this.unitItem = unitItem;
		}
		
		public void Unbind()
		{
			unitItem = null;
		}
		
		public void SetTooltipAnchorFromUnitItem(UITransform anchor)
		{
		}
		
		#region MonoBehaviour
		
		void IUnitItemAppendix.LoadIfNecessary()
		{
			base.LoadIfNecessary();
		}
		
		#endregion
		
		#region Private Variables

		private UnitItem2 unitItem;

		#endregion
	}
}
