/*
 * Blends a serialized base color with a runtime dynamic color by a weight and writes the result
 * into one chosen target: an image's color or a custom background widget's background color.
 * RefreshMutator turns the target choice into the applyMix delegate during Load, and again on
 * inspector validation once loaded. RefreshMix then pushes the current blend through that delegate
 * each time one of the three inputs changes value. The style mutators reach the base color and
 * weight through the property setters, so style-driven changes take the same path. Unload clears
 * the delegate, so later property changes write nothing.
 */
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  [ExecuteInEditMode]
  public class DynamicColorMixerComponent : UIIndexedComponent, IUIStyleTarget
  {
    /// <summary>
    /// Getters read the fields directly, while setters go through the properties so that a
    /// style-applied value also triggers RefreshMix.
    /// </summary>
    public static class Mutators
    {
      public static readonly MutatorSet<DynamicColorMixerComponent, Color> Color = new MutatorSet<DynamicColorMixerComponent, Color>(ItemIdentifiers.Color, (DynamicColorMixerComponent t) => t.baseColor, (DynamicColorMixerComponent t, Color c) => { t.BaseColor = c; });
      public static readonly MutatorSet<DynamicColorMixerComponent, float> MixColorWeight = new MutatorSet<DynamicColorMixerComponent, float>(new StaticString("MixColorWeight"), (DynamicColorMixerComponent t) => t.dynamicColorWeight, (DynamicColorMixerComponent t, float w) => { t.DynamicColorWeight = w; });
    }

    /// <summary>
    /// None can be chosen in the inspector, but RefreshMutator's default branch then clears the
    /// delegate and logs a warning.
    /// </summary>
    private enum TargetFields
    {
      None,
      UIAbstractImage_Color,
      CustomBackgroundWidget_BackgroundColor
    }

    [SerializeField]
    private Color baseColor = Color.white;
    /// <summary>
    /// Starts as Color.clear, which RefreshMix treats as no dynamic color and passes the base color
    /// through unblended.
    /// </summary>
    [System.NonSerialized]
    private Color dynamicColor = Color.clear;
    /// <summary>
    /// Passed as the blend factor to ColorInterpolator.Interpolate between the base and dynamic
    /// colors.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    private float dynamicColorWeight;
    [SerializeField]
    private TargetFields targetField = TargetFields.UIAbstractImage_Color;
    [Header("Targets")]
    [SerializeField]
    private CustomBackgroundWidget customBackgroundWidget;
    [SerializeField]
    private UIAbstractImage image;

    /// <summary>
    /// Null before Load, after Unload, or when the chosen target is missing; RefreshMix returns
    /// early in those states. The lambdas take the component as an argument and read the target
    /// field at call time.
    /// </summary>
    private System.Action<DynamicColorMixerComponent, Color> applyMix;

    [SerializeField]
    private UIStyleController styleController;

    public Color BaseColor
    {
      get
      {
        return baseColor;
      }
      set
      {
        // Comparing first means that assigning an unchanged value, such as a repeated style
        // application, does not rewrite the target.
        if (baseColor != value)
        {
          baseColor = value;
          RefreshMix();
        }
      }
    }

    public Color DynamicColor
    {
      get
      {
        return dynamicColor;
      }
      set
      {
        if (dynamicColor != value)
        {
          dynamicColor = value;
          RefreshMix();
        }
      }
    }

    public float DynamicColorWeight
    {
      get
      {
        return dynamicColorWeight;
      }
      set
      {
        if (dynamicColorWeight != value)
        {
          dynamicColorWeight = value;
          RefreshMix();
        }
      }
    }

    /// <summary>
    /// Returned by reference, so the interface works on this component's stored controller field
    /// itself.
    /// </summary>
    ref UIStyleController IUIStyleTarget.StyleController => ref styleController;

    bool IUIStyleTarget.IsStyleValueApplied(StaticString key)
    {
      return this.styleController.ContainsValue(key);
    }

    protected override void OnReactivityChanged(ref UIReactivityState reactivityState, bool instant)
    {
      styleController.UpdateReactivity(ref reactivityState, instant);
    }

    /// <summary>
    /// The targets are loaded first so the delegate writes into loaded widgets. The delegate is
    /// built before binding the style controller, so any setter call made while binding already has
    /// somewhere to write. The final RefreshMix applies the current state even if binding changed
    /// nothing.
    /// </summary>
    protected override void Load()
    {
      this.image?.LoadIfNecessary();
      this.customBackgroundWidget?.LoadIfNecessary();

      base.Load();

      this.RefreshMutator();
      styleController.Bind(this);
      this.RefreshMix();
    }

    protected override void Unload()
    {
      this.styleController.Unbind();
      this.applyMix = null;

      base.Unload();
    }

    /// <summary>
    /// Inspector edits to the target choice or colors are re-applied only while loaded; before Load
    /// the delegate does not exist yet.
    /// </summary>
    protected override void OnValidate()
    {
      base.OnValidate();

      if (Loaded)
      {
        RefreshMutator();
        RefreshMix();
      }
    }

    [MutatorsProvider]
    private static void LoadStyles(MutatorsReceiver receiver)
    {
      receiver.Add(DynamicColorMixerComponent.Mutators.Color);
      receiver.Add(DynamicColorMixerComponent.Mutators.MixColorWeight);
    }

    private void RefreshMutator()
    {
      // && binds tighter than ||, so this reads as (image target without an image) or (background
      // target without a widget).
      if (this.targetField == TargetFields.UIAbstractImage_Color && this.image == null || targetField == TargetFields.CustomBackgroundWidget_BackgroundColor && this.customBackgroundWidget == null)
      {
        this.applyMix = null;
        Diagnostics.LogWarning("Missing Target on DynamicColorMixerComponent '" + this.UITransform + "'");
      }
      else
      {
        switch (this.targetField)
        {
          case TargetFields.UIAbstractImage_Color:
            if (this.image != null)
            {
              this.applyMix = (t, v) => t.image.Color = v;
              break;
            }
            Cyrotor.Diagnostics.LogWarning("Missing image on DynamicColorMixerComponent '" + this.UITransform + "'");
            break;
          case TargetFields.CustomBackgroundWidget_BackgroundColor:
            // The guard above has already ensured the widget is set for this target.
            this.applyMix = (t, v) => t.customBackgroundWidget.BackgroundColor = v;
            break;
          // Reached for None.
          default:
            this.applyMix = null;
            Diagnostics.LogWarning($"TargetFields '{targetField}' is not implemented");
            break;
        }
      }
    }

    private void RefreshMix()
    {
      if (this.applyMix == null)
      {
        return;
      }

      // An exact match with all four channels zero is required. A dynamic color of (0, 0, 0, 0.01)
      // is still blended.
      if (this.dynamicColor == Color.clear)
      {
        this.applyMix.Invoke(this, this.baseColor);
        return;
      }

      // Seeded with the base color and passed by ref to receive the interpolated result.
      Color mixedColor = this.baseColor;
      Cyrotor.UI.Interpolators.ColorInterpolator.Interpolate(this.baseColor, this.dynamicColor, this.dynamicColorWeight, ref mixedColor);
      this.applyMix.Invoke(this, mixedColor);
    }
  }
}
