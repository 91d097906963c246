/*
 * Appendix showing a food gauge and a stock-over-limit label, visible only while the owning item
 * is in Preview state. Bind hides it. Refresh reads the item's state, so Bind must run first.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public class UnitItemAppendix_FoodGauge : UIComponent, IUnitItemAppendix
	{
		UITransform IUnitItemAppendix.UITransform => UITransform;
		
		public void Refresh(Cyrotor.FixedPoint growthStockInPercent, Cyrotor.FixedPoint growthStock, Cyrotor.FixedPoint growthLimit)
		{
			bool isPreview = (unitItem.UnitItemState == UnitItem2.UnitItemStates.Preview);

			UITransform.VisibleSelf = isPreview;
			
			if (isPreview == true)
			{
				// Main and next values get the same percentage, for example 0.4 for both.
				healthGauge.MainValue = (float)growthStockInPercent;
				healthGauge.NextValue = (float)growthStockInPercent;
				foodLabel.Text = Utils.FormatUtils.FormatRatio(growthStock, growthLimit, Cyrotor.Mercury.UI.Helpers.Rounding.AboveExclusive);
			}
		}
		
		public void Bind(UnitItem2 unitItem)
		{
			this.unitItem = unitItem;
			
			UITransform.VisibleSelf = false;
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
		
		#region SerializeField

		[UnityEngine.SerializeField]
		private CircularGauge healthGauge;
		[UnityEngine.SerializeField]
		private Cyrotor.UI.Renderers.UILabel foodLabel;

		#endregion
		
		#region Private Variables

		private UnitItem2 unitItem;

		#endregion
	}
}
