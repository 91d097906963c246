/*
 * Drag area that enables AutoMove before base loading. When a drag starts, it resets the state of
 * every child control except the one raising the event.
 */
using Cyrotor.UI.Interactables;
using UnityEngine;

#nullable enable
namespace Cyrotor.Mercury.UI
{
  [ExecuteInEditMode]
  public class ScrollingDragArea : UIDragArea
  {
    protected override void Load()
    {
      this.AutoMove = true;
      base.Load();
      this.DragStart += new System.Action<IUIDragArea, Vector2>(this.ScrollingDragArea_DragStart);
    }

    protected override void Unload()
    {
      this.DragStart -= new System.Action<IUIDragArea, Vector2>(this.ScrollingDragArea_DragStart);
      base.Unload();
    }

    private void ScrollingDragArea_DragStart(IUIDragArea dragArea, Vector2 mousePosition)
    {
      IUIControl[] childControls = this.GetComponentsInChildren<IUIControl>();
      int length = childControls.Length;
      for (int index = 0; index < length; ++index)
      {
        // GetComponentsInChildren also returns components on this object itself, so the comparison
        // keeps the dragging area from resetting itself.
        if (childControls[index] != dragArea)
          childControls[index].ResetState();
      }
    }
  }
}
