/*
 * Appendix that becomes visible when Refresh is passed true and sets its picto from the mapper's
 * picto-size image, or no texture when the mapper or image is missing. When hidden, the picto
 * keeps its last texture. Bind only stores the owning item.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class UnitItemAppendix_CurrentOrder : UIComponent, IUnitItemAppendix
	{
		UITransform IUnitItemAppendix.UITransform => UITransform;
		
		public void Refresh(bool visible, UIMapper uiMapper)
		{
			UITransform.VisibleSelf = visible;
			
			if (visible)
			{
				picto.Texture = (uiMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto)) ?? UITexture.None;
			}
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
		private UIAbstractImage picto;

		#endregion
		
		#region Private Variables

		private UnitItem2 unitItem;
		
		#endregion
	}
}
