using Cyrotor.Framework.Localization;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Shortcuts to the text helper from a localization key or a text.
	/// </summary>
	public static class TextUtilsExtensions
	{
		/// <summary>
		/// Localizes the key. With textMappingError, an empty key gives an error text.
		/// </summary>
		public static string Localize(this string key, bool textMappingError = true)
		{
			return Utils.TextUtils.Localize(key, textMappingError);
		}

		/// <summary>
		/// Localizes the key with parameters given as values; trailing booleans are options (see
		/// <see cref="TextUtils.Localize(string, object[])"/>).
		/// </summary>
		public static string Localize(this string key, params object[] parameters)
		{
			return Utils.TextUtils.Localize(key, parameters);
		}

		/// <summary>
		/// Localizes the key with ready parameters.
		/// </summary>
		public static string Localize(this string key, LocalizedStringParameter[] parameters, bool textMappingError = true)
		{
			return Utils.TextUtils.Localize(key, parameters, textMappingError);
		}

		/// <summary>
		/// Starts a localization of the key whose parameters are added one by one.
		/// </summary>
		public static TextUtils.Context StartLocalize(this string key, int parameterCapacity = 0)
		{
			return Utils.TextUtils.StartLocalize(key, parameterCapacity);
		}

		/// <summary>
		/// The text shown where data is missing.
		/// </summary>
		public static string ErrorText(this string text, bool colorize = true)
		{
			return Utils.TextUtils.ErrorText(text, colorize);
		}

		/// <summary>
		/// The text meant for testers.
		/// </summary>
		public static string DebugInfoText(this string text)
		{
			return Utils.TextUtils.DebugInfoText(text);
		}

		/// <summary>
		/// The text wrapped in a colour tag.
		/// </summary>
		public static string ColorizeText(this string text, Color color)
		{
			return Utils.TextUtils.ColorizeText(text, color);
		}

		/// <summary>
		/// The text wrapped in a colour tag given in hexadecimal.
		/// </summary>
		public static string ColorizeText(this string text, string colorHexa)
		{
			return Utils.TextUtils.ColorizeText(text, colorHexa);
		}

		/// <summary>
		/// The text as a static string.
		/// </summary>
		public static StaticString AsStatic(this string text)
		{
			return new StaticString(text);
		}
	}
}
