/*
 * Extension predicates classify an input event by testing a single bit of its type value, together
 * with its mouse button or key code. IsExitEvent accepts a right click or an Escape key event.
 */
using Cyrotor.Framework.Input;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
  public static class InputEventExtension
  {
    public static bool IsExitEvent(this InputEvent inputEvent)
    {
      return inputEvent.IsRightClick() || inputEvent.IsEscapeKey();
    }

    public static bool IsLeftClickDown(this InputEvent inputEvent)
    {
      // Type is tested as a bit mask, so an event whose type also carries other bits still
      // matches.
      return ((int) inputEvent.Type & 8) != 0 && inputEvent.Button == MouseButton.Left;
    }

    public static bool IsLeftClickUp(this InputEvent inputEvent)
    {
      return ((int) inputEvent.Type & 16) != 0 && inputEvent.Button == MouseButton.Left;
    }

    public static bool IsRightClick(this InputEvent inputEvent)
    {
      return ((int) inputEvent.Type & 16) != 0 && inputEvent.Button == MouseButton.Right;
    }

    public static bool IsEscapeKey(this InputEvent inputEvent)
    {
      return ((int) inputEvent.Type & 128) != 0 && inputEvent.Key == 27;
    }
  }
}
