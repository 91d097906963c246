/*
 * Keeps the parent transform at least as large as this element along the enabled axes, setting
 * each enabled parent axis to the larger of this element's size and a configured minimum. The
 * resize runs once at load and again whenever this element's size changes while it has a parent
 * and is globally visible. It also runs when this element becomes globally visible.
 */
using UnityEngine;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    [ExecuteInEditMode]
    public class UIParentResizer : UIComponent
    {
        [SerializeField]
		private float parentMinimumWidth;
        [SerializeField]
		private float parentMinimumHeight;

        [SerializeField]
        private bool affectsParentWidth = true;
        [SerializeField]
        private bool affectsParentHeight = true;
	
		protected override void Load()
		{
            base.Load();
            UITransform.VisibleGloballyChange += ((System.Action<bool>)UITransform_VisibleGloballyChange);
			UITransform.PositionOrSizeChange += new System.Action<bool, bool>(UITransform_PositionOrSizeChange);
            // Treated as a size change so the parent fits as soon as the component loads, rather
            // than on the first later change.
            UITransform_PositionOrSizeChange(false, true);
		}
	
	    protected override void Unload()
		{
			UITransform.VisibleGloballyChange -= ((System.Action<bool>)UITransform_VisibleGloballyChange);
			UITransform.PositionOrSizeChange -= new System.Action<bool, bool>(UITransform_PositionOrSizeChange);
    	    base.Unload();
		}

        private void UITransform_PositionOrSizeChange(bool position, bool size)
		{
			// We first make sure the object is authorized to process the event and that all mandatory conditions are encoutered
			if (!size || UITransform.Parent == null || !UITransform.VisibleGlobally)
				return;

			// The size handler is detached while the parent is resized and reattached afterwards,
			// so a size change raised on this element during that resize cannot call this handler
			// again recursively.
			UITransform.PositionOrSizeChange -= new System.Action<bool, bool>(UITransform_PositionOrSizeChange);
            ResizeParent();
            UITransform.PositionOrSizeChange += new System.Action<bool, bool>(UITransform_PositionOrSizeChange);
		}

        private void UITransform_VisibleGloballyChange(bool visible)
        {
            if (UITransform.Parent == null || !visible)
            {
                return;
            }
            ResizeParent();
        }

        private void ResizeParent()
        {
            if (UITransform.Parent == null)
                return;

            Vector2 parentSize = UITransform.Parent.WidthHeight;
            if (this.affectsParentWidth)
                parentSize.x = Mathf.Max(this.parentMinimumWidth, this.UITransform.Width);
            if (this.affectsParentHeight)
                parentSize.y = Mathf.Max(this.parentMinimumHeight, this.UITransform.Height);

            UITransform.Parent.WidthHeight = parentSize;
        }
    }
}
