/*
 * Returns the UITooltip on the same object as a UI component, or null when the component itself is
 * null.
 */
using Cyrotor.UI;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
  public static class UIComponentExtension
  {
    public static UITooltip GetTooltip(this UIComponent uiComponent)
    {
      if (uiComponent == null)
      {
        return null;
      }

      return uiComponent.GetComponent<UITooltip>();
    }
  }
}
