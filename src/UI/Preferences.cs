/*
 * Holds one process-wide static flag, DontLoadUI, whose setter writes only when the new value
 * differs from the stored one.
 */
namespace Cyrotor.Mercury.UI
{
  using System.Xml.Serialization;
  using Cyrotor.Framework;
  using Cyrotor.Graphics.Profiles;
  using Cyrotor.IO;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.Sandbox;
  using Cyrotor.Steamworks.Infrastructure;
  using UnityEngine;

  public static class Preferences
  {
    private static bool dontLoadUI;

    public static bool DontLoadUI
    {
      get => Preferences.dontLoadUI;
      set
      {
        if (Preferences.dontLoadUI == value)
          return;
        Preferences.dontLoadUI = value;
      }
    }
  }
}
