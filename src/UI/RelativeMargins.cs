/*
 * Serializable set of four margins, each limited in the inspector to -1..1, with None as the
 * all-zero value. Range limits only inspector editing; code may assign any float.
 */
namespace Cyrotor.Mercury.UI
{
  using System;
  using Cyrotor.Graphics.Binarization;
  using UnityEngine;

#nullable enable
  [Serializable]
  public struct RelativeMargins
  {
    public static readonly RelativeMargins None = new RelativeMargins()
    {
      Top = 0.0f,
      Bottom = 0.0f,
      Left = 0.0f,
      Right = 0.0f
    };
    [SerializeField]
    [Range(-1f, 1f)]
    public float Top;
    [SerializeField]
    [Range(-1f, 1f)]
    public float Bottom;
    [SerializeField]
    [Range(-1f, 1f)]
    public float Left;
    [SerializeField]
    [Range(-1f, 1f)]
    public float Right;
  }
}
