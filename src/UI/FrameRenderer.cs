/*
 * Draws a single-color rectangular border around its UITransform's local rect, as four strips of
 * rectThickness that lie just outside that rect.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Traits;
using UnityEngine;

#nullable enable
namespace Cyrotor.Mercury.UI
{
  [RequireComponent(typeof (UITransform))]
  [ExecuteInEditMode]
  public class FrameRenderer : UIRenderer, IUITraitColor, IUITrait<Color>
  {
    [SerializeField]
    private Color color = Color.white;
    [SerializeField]
    private float rectThickness;

    public Color Color
    {
      get => this.color;
      set => this.color = value;
    }

    protected override void Render(UIPrimitiveDrawer drawer)
    {
      Rect localRect = this.UITransform.LocalRect;
      localRect.xMin -= this.rectThickness;
      localRect.xMax += this.rectThickness;
      localRect.yMin -= this.rectThickness;
      localRect.yMax += this.rectThickness;
      Rect[] rectArray = new Rect[4]
      {
        localRect,
        localRect,
        localRect,
        localRect
      };
      // Example: a rect spanning x 0..100 with thickness 2 grows to -2..102, so strip 0 covers
      // -2..0 and strip 1 covers 100..102. The top and bottom strips span the full grown width, so
      // each corner is drawn twice.
      rectArray[0].xMax = rectArray[0].xMin + this.rectThickness;
      rectArray[1].xMin = rectArray[1].xMax - this.rectThickness;
      rectArray[2].yMax = rectArray[2].yMin + this.rectThickness;
      rectArray[3].yMin = rectArray[3].yMax - this.rectThickness;
      for (int index = 0; index < 4; ++index)
        drawer.Rect(ref this.UITransform.MatrixAtomId, ref rectArray[index], UITexture.White, ref AffineTransform2d.Identity, ref this.color);
    }
  }
}
