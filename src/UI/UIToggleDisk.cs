/*
 * A toggle whose hit test accepts only points inside the ellipse inscribed in its transform's
 * rectangle.
 */
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class UIToggleDisk : UIToggle
  {
    public override bool Contains(Vector2 pointPosition)
    {
      return UIInteractable.IsContainedWithinInscribedEllipse(UITransform, pointPosition);
    }
  }
}
