/*
 * Appendix shown only when Refresh is passed true. UnitItem2 passes true from BindAsLocked and
 * false from Bind and BindAsEmpty.
 */
using Cyrotor.Mercury.UI;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public class UnitItemAppendix_Lock : UIComponent, IUnitItemAppendix
	{
		UITransform IUnitItemAppendix.UITransform => UITransform;

		public void Refresh(bool isLocked)
		{
			UITransform.VisibleSelf = isLocked;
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
