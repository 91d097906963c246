/*
 * Highlight that uses one minimum size for both width and height and applies the definition's
 * colour through its material modifier.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class Tutorial_SquircleHighlight : Tutorial_AbstractHighlight
  {
    [SerializeField]
    private UIMaterialModifier colorer;
    [SerializeField]
    [Min(0.0f)]
    private float minSize = 1f;

    protected override float MinHeight => this.minSize;

    protected override float MinWidth => this.minSize;

    /// <summary>
    /// The colour's four channels are passed on as a Vector4.
    /// </summary>
    public override void Refresh(TutorialHighlightDefinition definition) => UIMaterialModifierExtension.SetColor(this.colorer, (Vector4) new Color(definition.Color.r, definition.Color.g, definition.Color.b, definition.Color.a));
  }
}
