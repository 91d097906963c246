/*
 * Logs an error each time it is enabled, asking that this component be removed.
 */
using Cyrotor.Graphics;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  public class FxComponentFactionNamesProvider : LoadableBehaviour
  {
    protected void OnEnable() => Debug.LogError("Please remove this component.");
  }
}
