/*
 * Holds the shared text, data, format and game helpers used across the UI. TextUtils exists from
 * type initialization, while the other three stay null until Initialize builds them in dependency
 * order: data first, then format on text and data, then game on all three. Release drops the three
 * built there and keeps TextUtils.
 */
using Cyrotor.Graphics.Events;
using Cyrotor.Graphics.Themes;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;


namespace Cyrotor.Mercury.UI
{
  internal static class Utils
  {
    internal static TextUtils TextUtils = new TextUtils();
    internal static DataUtils DataUtils;
    internal static FormatUtils FormatUtils;
    internal static GameUtils GameUtils;

    /// <summary>
    /// A text handed over as a localization parameter: it is localized when it is written out,
    /// unless it is given as final text (a name, an address).
    /// </summary>
    internal struct TranslateString
    {
      public readonly string Text;

      public readonly bool Localized;

      public TranslateString(string text, bool localized = true)
      {
        this.Text = text;
        this.Localized = localized;
      }

      public override string ToString()
      {
        // Null or empty text gives an empty string without any localizing. Otherwise Localized
        // picks between TextUtils.Localize and the raw text.
        if (string.IsNullOrEmpty(this.Text))
        {
          return string.Empty;
        }
        return this.Localized ? Utils.TextUtils.Localize(this.Text, false) : this.Text;
      }
    }

    internal static void Initialize()
    {
      DataUtils = new DataUtils();
      FormatUtils = new FormatUtils(new FormatUtils.Dependencies()
      {
        TextUtils = TextUtils,
        DataUtils = DataUtils,
      });
      GameUtils = new GameUtils(new GameUtils.Dependencies()
      {
        TextUtils = TextUtils,
        FormatUtils = FormatUtils,
        DataUtils = DataUtils,
      });
    }

    internal static void Release()
    {
      GameUtils = null;
      FormatUtils = null;
      DataUtils = null;
    }
  }
}
