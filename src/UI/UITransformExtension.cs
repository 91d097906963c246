/*
 * Estimates the height a transform needs from the heights of its visible children, plus margins
 * and spacing taken from a vertical UITable1D on it.
 */
using Cyrotor.UI;
using Cyrotor.UI.Layouts;

namespace Cyrotor.Mercury.UI
{
  public static class UITransformExtension
  {
    public static float GetWantedHeight(this UITransform uiTransform)
    {
      float wantedHeight = 0f;

      UITable1D uiTable = uiTransform.GetComponent<UITable1D>();
      float margin = 0;
      float spacing = 0;
      if (uiTable != null && uiTable.Orientation == Orientation.Vertical)
      {
        margin = uiTable.Margin;
        spacing = uiTable.Spacing;
      }

      ref PerformanceList<UITransform> children = ref uiTransform.UITransform.Children;
      int childrenCount = children.Count;
      // With no children, the transform's own height is returned with no margins added.
      if (childrenCount == 0)
      {
        return uiTransform.Height;
      }

      for (int i = 0; i < childrenCount; i++)
      {
        if (children.Data[i].VisibleSelf)
        {
          wantedHeight += children.Data[i].Height;
        }
      }

      // Spacing is added once per gap between all children, hidden or not. Heights 10, 20 (hidden)
      // and 30 with margin 5 and spacing 2 give 40 + 10 + 4 = 54.
      return wantedHeight += (margin * 2) + (spacing * (childrenCount - 1));
    }
  }
}
