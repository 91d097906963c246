/*
 * Returns a copy of a color with the same red, green and blue and a new alpha; the input color is
 * not changed.
 */
namespace Cyrotor.Mercury.UI
{
  public static class UnityColorExtension
  {
    public static UnityEngine.Color ChangeAlpha(this UnityEngine.Color color, float newAlpha)
    {
      return new UnityEngine.Color(color.r, color.g, color.b, newAlpha);
    }
  }
}
