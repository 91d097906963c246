/*
 * Reads and writes the alpha, saturation and color parameters of a UI material modifier through
 * three shared StaticString keys, so every call uses the same key objects.
 */
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public static class UIMaterialModifierExtension
  {
    public static readonly StaticString Alpha = new StaticString("Alpha");
    public static readonly StaticString Saturation = new StaticString("Saturation");
    public static readonly StaticString Color = new StaticString("Color");

    public static void SetAlpha(this UIMaterialModifier materialModifier, float alpha)
    {
      materialModifier.SetValue(Alpha, alpha);
    }

    public static float GetAlpha(this UIMaterialModifier materialModifier)
    {
      return materialModifier.GetFloat(Alpha);
    }

    public static void SetSaturation(this UIMaterialModifier materialModifier, float saturation)
    {
      materialModifier.SetValue(Saturation, saturation);
    }

    public static float GetSaturation(this UIMaterialModifier materialModifier)
    {
      return materialModifier.GetFloat(Saturation);
    }

    public static void SetColor(this UIMaterialModifier materialModifier, Vector4 color)
    {
      materialModifier.SetVector4(Color, color);
    }

    public static Color GetColor(this UIMaterialModifier materialModifier)
    {
      // The stored Vector4 becomes a Color with x, y, z and w as r, g, b and a, the same mapping a
      // Color passed to SetColor goes through.
      return (Vector4)materialModifier.GetVector4(Color);
    }
  }
}
