/*
 * Appendix showing health and regeneration, visible only for a filled item whose health ratio is
 * above zero. Refresh reads the item's state, so Bind must run first.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public class UnitItemAppendix_HealthGauge : UIComponent, IUnitItemAppendix
	{
		UITransform IUnitItemAppendix.UITransform => UITransform;
		
		public void Refresh(Cyrotor.FixedPoint healthRatio, Cyrotor.FixedPoint healthRegenRatio)
		{
			UITransform.VisibleSelf = (this.unitItem.UnitItemState == UnitItem2.UnitItemStates.Filled) && (healthRatio > Cyrotor.FixedPoint.Zero);
			
			// Negative ratios are raised to zero before the float cast; for example, -0.25 becomes
			// 0 while the gauge is hidden.
			Cyrotor.FixedPoint clampedHealthRatio = Cyrotor.FixedPoint.Max(healthRatio, Cyrotor.FixedPoint.Zero);
			Cyrotor.FixedPoint clampedHealthRegenRatio = Cyrotor.FixedPoint.Max(healthRegenRatio, Cyrotor.FixedPoint.Zero);
			
			this.healthGauge.Health = (float)clampedHealthRatio;
			this.healthGauge.Regeneration = (float)clampedHealthRegenRatio;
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
		
		#region SerializeField

		[UnityEngine.SerializeField]
		private UnitItemHealthGauge healthGauge;

		#endregion
		
		#region Private Variables

		private UnitItem2 unitItem;

		#endregion
	}
}
