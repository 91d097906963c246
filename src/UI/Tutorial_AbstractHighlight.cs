/*
 * Tutorial highlight that follows a target component. Once attached, it listens to the target's
 * global position and size changes and fits its own rect to the target, clipped by masking
 * ancestors. Subclasses supply minimum sizes and apply a highlight definition. Detach must only
 * follow AttachTo, since it unsubscribes from the stored target.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.UI;
using Cyrotor.UI.Masks;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public abstract class Tutorial_AbstractHighlight : UIShowable, ITutorialHighlight
  {
    private int targetIndex = -1;
    private UIComponent target;
    private Rect lastTargetGlobalRect = Rect.zero;
    private Rect lastGlobalRect = Rect.zero;

    Cyrotor.Framework.Guid ITutorialHighlight.PrefabGuid { get; set; }

    public UIComponent Target => this.target;

    public int TargetIndex => this.targetIndex;

    public int LayerIdentifierSelf
    {
      get => this.UITransform.LayerIdentifierSelf;
      set => this.UITransform.LayerIdentifierSelf = value;
    }

    void ITutorialHighlight.Show(bool instant = false) => this.Show(instant);

    void ITutorialHighlight.Hide(bool instant = false) => this.Hide(instant);

    bool ITutorialHighlight.Shown => this.Shown;

    void ITutorialHighlight.UpdateVisibility(bool visible, bool instant = false) => this.UpdateVisibility(visible, instant);

    public void AttachTo(UIComponent component, int targetIndex)
    {
      this.target = component;
      this.targetIndex = targetIndex;
      this.target.UITransform.GlobalPositionOrSizeChange += new System.Action<bool, bool>(this.Target_GlobalPositionOrSizeChange);
      // Cached rects are reset so the following UpdatePosition does not skip on an unchanged rect.
      this.lastTargetGlobalRect = Rect.zero;
      this.lastGlobalRect = Rect.zero;
      this.UpdatePosition();
    }

    public void Detach()
    {
      this.Hide();
      this.lastTargetGlobalRect = Rect.zero;
      this.lastGlobalRect = Rect.zero;
      this.target.UITransform.GlobalPositionOrSizeChange -= new System.Action<bool, bool>(this.Target_GlobalPositionOrSizeChange);
      this.target = (UIComponent) null;
      this.targetIndex = -1;
    }

    public void UpdatePosition()
    {
      Rect globalRect = this.Target.UITransform.GlobalRect;
      // Skips work when the target's global rect has not changed since the last update.
      if (globalRect == this.lastTargetGlobalRect)
        return;
      this.lastTargetGlobalRect = globalRect;
      float minHeight = this.MinHeight;
      float minWidth = this.MinWidth;
      // Clipping is only tried when the target itself meets the minimum size; otherwise its rect
      // is used as is.
      if ((double) globalRect.width >= (double) minWidth && (double) globalRect.height >= (double) minHeight)
      {
        for (UITransform uiTransform = this.Target.UITransform.Parent; (UnityEngine.Object) uiTransform != (UnityEngine.Object) null; uiTransform = uiTransform.Parent)
        {
          // Each ancestor with a mask or image effect clips the rect: a target spanning x 0 to 100
          // under a mask spanning 20 to 80 ends up at 20 to 80.
          if ((UnityEngine.Object) ((Component) uiTransform).GetComponent<UIMask>() != (UnityEngine.Object) null || (UnityEngine.Object) ((Component) uiTransform).GetComponent<UIImageEffect>() != (UnityEngine.Object) null)
          {
            Rect rect = uiTransform.GlobalRect;
            globalRect.xMin = Mathf.Max(globalRect.xMin, rect.xMin);
            globalRect.xMax = Mathf.Min(globalRect.xMax, rect.xMax);
            globalRect.yMin = Mathf.Max(globalRect.yMin, rect.yMin);
            globalRect.yMax = Mathf.Min(globalRect.yMax, rect.yMax);
            // Once clipping makes the rect smaller than the minimum, outer ancestors are not
            // checked.
            if ((double) globalRect.width < (double) minWidth || (double) globalRect.height < (double) minHeight)
              break;
          }
        }
      }
      this.UITransform.Rect = globalRect;
    }

    public bool CanBeShown()
    {
      // Not shown when the target is not globally visible or when the fitted rect is below the
      // minimum in either dimension.
      if (!this.Target.UITransform.VisibleGlobally || (double) this.UITransform.Rect.width < (double) this.MinWidth || (double) this.UITransform.Rect.height < (double) this.MinHeight)
        return false;
      return true;
    }

    private void Target_GlobalPositionOrSizeChange(bool positionChanged, bool sizeChanged) => this.UpdatePosition();

    protected abstract float MinHeight { get; }

    protected abstract float MinWidth { get; }

    public abstract void Refresh(TutorialHighlightDefinition definition);
  }
}
