using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Text helpers of the UI: localization of keys with parameters, rich-text tags and colours,
	/// error and debug texts. One instance is kept in <see cref="Utils.TextUtils"/>; the constants
	/// and pure string helpers are static.
	/// </summary>
	public class TextUtils
	{
		/// <summary>
		/// Hexadecimal colour of the standard text.
		/// </summary>
		public const string StandardColorHexa = "#FFFFFF";

		/// <summary>
		/// Hexadecimal colour of a positive value.
		/// </summary>
		public const string PositiveColorHexa = "#7FD16B";

		/// <summary>
		/// Hexadecimal colour of a negative value.
		/// </summary>
		public const string NegativeColorHexa = "#E24C4C";

		/// <summary>
		/// Second hexadecimal colour of a negative value, used in breakdowns.
		/// </summary>
		public const string NegativeBColorHexa = "#F07A5A";

		/// <summary>
		/// Third hexadecimal colour of a negative value, used for unaffordable costs.
		/// </summary>
		public const string NegativeCColorHexa = "#FF5F5F";

		/// <summary>
		/// Hexadecimal colour of a failure line.
		/// </summary>
		public const string FailureColorHexa = "#FF6A4D";

		/// <summary>
		/// Hexadecimal colour of debug texts.
		/// </summary>
		public const string DebugColorHexa = "#FF00FF";

		/// <summary>
		/// Hexadecimal colour of a variable inside a localized sentence.
		/// </summary>
		public const string VariableColorHexa = "#FFD37A";

		/// <summary>
		/// Hexadecimal colour of an interactive word (a link or a key to press).
		/// </summary>
		public const string InteractiveColorHexa = "#6FC3FF";

		/// <summary>
		/// Hexadecimal colour of error texts.
		/// </summary>
		public const string ErrorColorHexa = "#FF0000";

		/// <summary>
		/// Opening tag that formats a variable inside a localized sentence.
		/// </summary>
		public const string VariableFormattingBeginTag = "<c=" + TextUtils.VariableColorHexa + ">";

		/// <summary>
		/// Closing tag of <see cref="VariableFormattingBeginTag"/>.
		/// </summary>
		public const string VariableFormattingEndTag = "</c>";

		/// <summary>
		/// Opening tag of a failure-coloured text.
		/// </summary>
		public const string ColorFormattingFailureBeginTag = "<c=" + TextUtils.FailureColorHexa + ">";

		/// <summary>
		/// Closing tag of a coloured text.
		/// </summary>
		public const string ColorFormattingEndTag = "</c>";

		/// <summary>
		/// Opening tag of a bold text.
		/// </summary>
		public const string BoldFormattingBeginTag = "<b>";

		/// <summary>
		/// Closing tag of a bold text.
		/// </summary>
		public const string BoldFormattingEndTag = "</b>";

		/// <summary>
		/// The character shown for an infinite amount.
		/// </summary>
		public const string InfinityCharacter = "\u221E";

		/// <summary>
		/// Localization key of the tooltip of a vassal's portrait in the diplomatic banner.
		/// </summary>
		public readonly string DiplomaticBannerPortraitItemVassalTooltipKey = "%DiplomaticBannerPortraitItemVassalTooltip";

		/// <summary>
		/// Localization key of the tooltip of a liege's portrait in the diplomatic banner.
		/// </summary>
		public readonly string DiplomaticBannerPortraitItemLiegeTooltipKey = "%DiplomaticBannerPortraitItemLiegeTooltip";

		/// <summary>
		/// Localization key of the tooltip of a portrait in the diplomatic banner.
		/// </summary>
		public readonly string DiplomaticBannerPortraitItemTooltipKey = "%DiplomaticBannerPortraitItemTooltip";

		/// <summary>
		/// The colour of error texts.
		/// </summary>
		public static readonly Color ErrorColor = Color.red;

		/// <summary>
		/// Localization parameter arrays to reuse, indexed by their length (0 to 9), so that callers
		/// fill parameters without allocating.
		/// </summary>
		public readonly LocalizedStringParameter[][] LocalizationParametersByLength;

		private const char LocalizationKeyPrefix = '%';

		private static readonly char[] RichTextTagDelimiters = new char[] { '<', '>' };

		/// <summary>
		/// Builds the reusable parameter arrays.
		/// </summary>
		public TextUtils()
		{
			this.LocalizationParametersByLength = new LocalizedStringParameter[10][];
			for (int i = 0; i < this.LocalizationParametersByLength.Length; i++)
			{
				this.LocalizationParametersByLength[i] = new LocalizedStringParameter[i];
			}
		}

		/// <summary>
		/// A localization in progress: a key and the parameters added one by one, translated at
		/// the end into a string or a string builder.
		/// </summary>
		public class Context
		{
			private readonly TextUtils textUtils;

			private readonly string key;

			private readonly List<LocalizedStringParameter> parameters;

			private readonly UILocalizationService.Modifiers modifiers;

			private bool formatAllParamsAsVariables;

			/// <summary>
			/// Starts the localization of a key, with room for the given number of parameters; the
			/// modifiers apply to the translation.
			/// </summary>
			public Context(TextUtils textUtils, string key, int parameterCapacity, UILocalizationService.Modifiers modifiers = UILocalizationService.Modifiers.None)
			{
				this.textUtils = textUtils;
				this.key = key;
				this.parameters = new List<LocalizedStringParameter>(Math.Max(0, parameterCapacity));
				this.modifiers = modifiers;
			}

			/// <summary>
			/// Adds the next parameter. A localized parameter is a key that is localized first; an
			/// input parameter is shown as something the player types or presses. A parameter is
			/// always written whole, so alwaysFullString changes nothing here. Every parameter is
			/// taken by its position, whether or not it adds to the format stack.
			/// </summary>
			public Context AddParam(object value, bool asLocalized = false, bool writeAsInput = false, bool shouldCapitalize = true, bool alwaysFullString = false, bool keyword = false, bool addsToFormatStack = true)
			{
				string parameterText = (value != null) ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
				if (asLocalized)
				{
					parameterText = this.textUtils.Localize(parameterText, false);
				}
				if (shouldCapitalize && parameterText.Length > 0 && char.IsLower(parameterText[0]) && asLocalized)
				{
					parameterText = char.ToUpperInvariant(parameterText[0]) + parameterText.Substring(1);
				}
				LocalizedStringParameter parameter = new LocalizedStringParameter
				{
					StringValue = parameterText
				};
				if (writeAsInput)
				{
					parameter.Prefix = TextUtils.ColorFormattingBeginTag(TextUtils.InteractiveColorHexa) + TextUtils.BoldFormattingBeginTag;
					parameter.Suffix = TextUtils.BoldFormattingEndTag + TextUtils.ColorFormattingEndTag;
				}
				else if (keyword)
				{
					TextUtils.SetParameterAsVariableFormat(ref parameter);
				}
				this.parameters.Add(parameter);
				return this;
			}

			/// <summary>
			/// Adds the next parameter with the number that chooses its plural form.
			/// </summary>
			public Context AddParam(string value, float pluralValue, bool asLocalized = false)
			{
				this.AddParam(value, asLocalized, false, true, false);
				LocalizedStringParameter parameter = this.parameters[this.parameters.Count - 1];
				parameter.FloatValue = pluralValue;
				this.parameters[this.parameters.Count - 1] = parameter;
				return this;
			}

			/// <summary>
			/// Formats every parameter, added before or after, as a variable.
			/// </summary>
			public Context FormatAllParamsAsVariables()
			{
				this.formatAllParamsAsVariables = true;
				return this;
			}

			/// <summary>
			/// Translates into a string; the default text is used when the key has no translation.
			/// </summary>
			public string Translate(string defaultText = null, bool ignoreOverFlow = true)
			{
				LocalizedStringParameter[] localizedParameters = this.parameters.ToArray();
				if (this.formatAllParamsAsVariables)
				{
					TextUtils.SetParametersAsVariableFormat(ref localizedParameters);
				}
				return this.ApplyModifiers(this.textUtils.LocalizeWithParameters(this.key, localizedParameters, defaultText, true));
			}

			/// <summary>
			/// Translates into a string in the mode asked; the default text is used when the key has
			/// no translation.
			/// </summary>
			public string Translate(string defaultText, TextContextLocalizationModes localizationModes)
			{
				return this.Translate(defaultText);
			}

			/// <summary>
			/// Translates into a string; with textMappingError, a missing key gives an error text.
			/// </summary>
			public string Translate(bool textMappingError)
			{
				LocalizedStringParameter[] localizedParameters = this.parameters.ToArray();
				if (this.formatAllParamsAsVariables)
				{
					TextUtils.SetParametersAsVariableFormat(ref localizedParameters);
				}
				return this.ApplyModifiers(this.textUtils.LocalizeWithParameters(this.key, localizedParameters, null, textMappingError));
			}

			/// <summary>
			/// Appends the translation to the string builder; with textMappingError, a missing key
			/// gives an error text.
			/// </summary>
			public void TranslateInto(StringBuilder stringBuilder, bool textMappingError)
			{
				stringBuilder.Append(this.Translate(textMappingError));
			}

			/// <summary>
			/// Appends the translation to the string builder; the default text is used when the key
			/// has no translation.
			/// </summary>
			public void Translate(StringBuilder stringBuilder, string defaultText)
			{
				LocalizedStringParameter[] localizedParameters = this.parameters.ToArray();
				if (this.formatAllParamsAsVariables)
				{
					TextUtils.SetParametersAsVariableFormat(ref localizedParameters);
				}
				stringBuilder.Append(this.ApplyModifiers(this.textUtils.LocalizeWithParameters(this.key, localizedParameters, defaultText, true)));
			}

			private string ApplyModifiers(string text)
			{
				if ((this.modifiers & UILocalizationService.Modifiers.Upper) != 0 && text != null)
				{
					return text.ToUpperInvariant();
				}
				return text;
			}

			/// <summary>
			/// The translation.
			/// </summary>
			public override string ToString()
			{
				return this.Translate((string)null, true);
			}
		}

		/// <summary>
		/// Starts a localization whose parameters are added one by one.
		/// </summary>
		public Context StartLocalize(string key, uint parameterCapacity = 0, UILocalizationService.Modifiers modifiers = UILocalizationService.Modifiers.None)
		{
			return new Context(this, key, (int)parameterCapacity, modifiers);
		}

		/// <summary>
		/// Localizes a key. With textMappingError, an empty key gives an error text. No text is
		/// built at run time here, so translateDynamicString changes nothing.
		/// </summary>
		public string Localize(string key, bool textMappingError = true, bool translateDynamicString = true)
		{
			return this.LocalizeWithParameters(key, Array.Empty<LocalizedStringParameter>(), null, textMappingError);
		}

		/// <summary>
		/// Localizes a key with one ready parameter.
		/// </summary>
		public string Localize(string key, ref LocalizedStringParameter parameter)
		{
			return this.LocalizeWithParameters(key, new LocalizedStringParameter[] { parameter }, null, true);
		}

		/// <summary>
		/// Localizes a key with ready parameters.
		/// </summary>
		public string Localize(string key, LocalizedStringParameter[] parameters, bool textMappingError = true)
		{
			return this.LocalizeWithParameters(key, parameters ?? Array.Empty<LocalizedStringParameter>(), null, textMappingError);
		}

		/// <summary>
		/// Localizes a key with parameters given as values (texts, numbers). Trailing booleans are
		/// options, not parameters: the first says whether a missing key gives an error text.
		/// </summary>
		public string Localize(string key, params object[] parameters)
		{
			bool textMappingError = true;
			int count = (parameters != null) ? parameters.Length : 0;
			int firstOption = count;
			while (firstOption > 0 && parameters[firstOption - 1] is bool)
			{
				firstOption--;
			}
			if (firstOption < count)
			{
				textMappingError = (bool)parameters[firstOption];
			}
			LocalizedStringParameter[] localizedParameters = new LocalizedStringParameter[firstOption];
			for (int i = 0; i < firstOption; i++)
			{
				object value = parameters[i];
				if (value is LocalizedStringParameter localizedStringParameter)
				{
					localizedParameters[i] = localizedStringParameter;
				}
				else if (value is float || value is double || value is int || value is long)
				{
					localizedParameters[i] = new LocalizedStringParameter
					{
						FloatValue = Convert.ToSingle(value, CultureInfo.InvariantCulture),
						StringValue = Convert.ToString(value, CultureInfo.InvariantCulture)
					};
				}
				else
				{
					localizedParameters[i] = new LocalizedStringParameter
					{
						StringValue = (value != null) ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty
					};
				}
			}
			return this.LocalizeWithParameters(key, localizedParameters, null, textMappingError);
		}

		/// <summary>
		/// Whether the text is a localization key rather than a text to show as it is.
		/// </summary>
		public static bool IsLocalizationKey(string text)
		{
			return !string.IsNullOrEmpty(text) && text[0] == TextUtils.LocalizationKeyPrefix;
		}

		/// <summary>
		/// A text shown where data is missing, coloured as an error (the colour is left out when
		/// colorize is false).
		/// </summary>
		public string ErrorText(string text, bool colorize = true)
		{
			string content = "#" + (text ?? string.Empty) + "#";
			return colorize ? this.ColorizeText(content, TextUtils.ErrorColorHexa) : content;
		}

		/// <summary>
		/// A text meant for testers, coloured as debug.
		/// </summary>
		public string DebugInfoText(string text)
		{
			return this.ColorizeText(text ?? string.Empty, TextUtils.DebugColorHexa);
		}

		/// <summary>
		/// Wraps the text in a colour tag given in hexadecimal.
		/// </summary>
		public string ColorizeText(string text, string colorHexa)
		{
			return TextUtils.ColorFormattingBeginTag(colorHexa) + text + TextUtils.ColorFormattingEndTag;
		}

		/// <summary>
		/// Wraps the text in a colour tag.
		/// </summary>
		public string ColorizeText(string text, Color color)
		{
			return TextUtils.ColorFormattingBeginTag(color) + text + TextUtils.ColorFormattingEndTag;
		}

		/// <summary>
		/// Wraps the text in italic tags.
		/// </summary>
		public string ItalicText(string text)
		{
			return "<i>" + text + "</i>";
		}

		/// <summary>
		/// Formats the text as a variable of a localized sentence.
		/// </summary>
		public string FormatTextVariable(string text)
		{
			return TextUtils.VariableFormattingBeginTag + text + TextUtils.VariableFormattingEndTag;
		}

		/// <summary>
		/// The opening colour tag for a colour given in hexadecimal.
		/// </summary>
		public static string ColorFormattingBeginTag(string colorHexa)
		{
			return "<c=" + colorHexa + ">";
		}

		/// <summary>
		/// The opening colour tag for a colour.
		/// </summary>
		public static string ColorFormattingBeginTag(Color color)
		{
			return TextUtils.ColorFormattingBeginTag("#" + ColorUtility.ToHtmlStringRGB(color));
		}

		/// <summary>
		/// Reads a colour written in hexadecimal (#RRGGBB or #RRGGBBAA); white when it cannot be read.
		/// </summary>
		public static Color GetColorFromString(string colorHexa)
		{
			string digits = (colorHexa ?? string.Empty).TrimStart('#');
			uint value;
			if ((digits.Length != 6 && digits.Length != 8) || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
			{
				return Color.white;
			}
			if (digits.Length == 6)
			{
				value = (value << 8) | 0xFFu;
			}
			return new Color(((value >> 24) & 0xFFu) / 255f, ((value >> 16) & 0xFFu) / 255f, ((value >> 8) & 0xFFu) / 255f, (value & 0xFFu) / 255f);
		}

		/// <summary>
		/// Formats one localization parameter as a variable.
		/// </summary>
		public static void SetParameterAsVariableFormat(ref LocalizedStringParameter parameter)
		{
			parameter.Prefix = TextUtils.VariableFormattingBeginTag;
			parameter.Suffix = TextUtils.VariableFormattingEndTag;
		}

		/// <summary>
		/// Formats every localization parameter of the array as a variable, and gives the array
		/// back.
		/// </summary>
		public static LocalizedStringParameter[] SetParametersAsVariableFormat(ref LocalizedStringParameter[] parameters)
		{
			if (parameters == null)
			{
				return null;
			}
			for (int i = 0; i < parameters.Length; i++)
			{
				TextUtils.SetParameterAsVariableFormat(ref parameters[i]);
			}
			return parameters;
		}

		/// <summary>
		/// Whether the text has no character other than white space (an empty text counts).
		/// </summary>
		public static bool IsStringOnlySpaces(string text)
		{
			if (text == null)
			{
				return true;
			}
			for (int i = 0; i < text.Length; i++)
			{
				if (!char.IsWhiteSpace(text[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The text without any of the given characters.
		/// </summary>
		public static string RemoveCharsFromString(string text, char[] chars)
		{
			if (string.IsNullOrEmpty(text) || chars == null || chars.Length == 0)
			{
				return text;
			}
			StringBuilder stringBuilder = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				if (Array.IndexOf(chars, text[i]) < 0)
				{
					stringBuilder.Append(text[i]);
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The text without its rich-text tags.
		/// </summary>
		public static string ClearTextFromRichText(string text)
		{
			if (string.IsNullOrEmpty(text) || text.IndexOfAny(TextUtils.RichTextTagDelimiters) < 0)
			{
				return text;
			}
			StringBuilder stringBuilder = new StringBuilder(text.Length);
			bool insideTag = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '<')
				{
					insideTag = true;
				}
				else if (c == '>' && insideTag)
				{
					insideTag = false;
				}
				else if (!insideTag)
				{
					stringBuilder.Append(c);
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Whether a name typed by the player can name an entity (a city, an army, a save); the
		/// reasons why not are added to the failures.
		/// </summary>
		public static bool IsValidEntityName(string text, ref UIFailureFlags failures)
		{
			if (string.IsNullOrEmpty(text) || TextUtils.IsStringOnlySpaces(text))
			{
				failures |= UIFailureFlags.EmptySaveName;
				return false;
			}
			if (text.IndexOfAny(TextUtils.RichTextTagDelimiters) >= 0)
			{
				failures |= UIFailureFlags.ForbiddenCharactersSaveName;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Puts the text on the system clipboard.
		/// </summary>
		public static void CopyTextToClipboard(string text)
		{
			GUIUtility.systemCopyBuffer = text;
		}

		private string LocalizeWithParameters(string key, LocalizedStringParameter[] parameters, string defaultText, bool textMappingError)
		{
			if (string.IsNullOrEmpty(key))
			{
				return textMappingError ? this.ErrorText("Missing localization key") : string.Empty;
			}
			if (!TextUtils.IsLocalizationKey(key))
			{
				return key;
			}
			ILocalizationService localizationService = Services.GetService<ILocalizationService>();
			if (localizationService == null)
			{
				return defaultText ?? key;
			}
			string localizedText = (defaultText != null) ? localizationService.Localize(key, defaultText, parameters) : localizationService.Localize(key, parameters);
			return localizedText ?? defaultText ?? key;
		}
	}
}
