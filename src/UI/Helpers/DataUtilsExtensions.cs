using System.Collections.Generic;
using Cyrotor.UI;
using Cyrotor.Framework.Localization;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Shortcuts to the data helper from a UI mapper or a name.
	/// </summary>
	public static class DataUtilsExtensions
	{
		/// <summary>
		/// The UI mapper of an enum value, or null.
		/// </summary>
		public static UIMapper GetEnumUIMapper(this System.Enum value)
		{
			return Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(value);
		}

		/// <summary>
		/// The image of that size of the UI mapper of that name, or the empty texture.
		/// </summary>
		public static UITexture GetImage(this StaticString name, StaticString imageSize)
		{
			return Utils.DataUtils.GetImage(name, imageSize);
		}

		/// <summary>
		/// The UI mapper of that name, or null.
		/// </summary>
		public static UIMapper GetUIMapper(this StaticString name)
		{
			return Utils.DataUtils.GetUIMapper(name);
		}

		/// <summary>
		/// The UI mapper of that name and type, or null.
		/// </summary>
		public static T GetUIMapper<T>(this StaticString name) where T : UIMapper
		{
			return Utils.DataUtils.GetUIMapper<T>(name);
		}

		/// <summary>
		/// The status category of that name from its database, or null.
		/// </summary>
		public static Cyrotor.Mercury.Data.Simulation.StatusCategory GetStatusCategory(this StaticString statusCategoryName)
		{
			if (StaticString.IsNullOrEmpty(statusCategoryName))
			{
				return null;
			}
			Cyrotor.Framework.IDatabase<Cyrotor.Mercury.Data.Simulation.StatusCategory> database = Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.StatusCategory>();
			return (database != null) ? database.GetValue(statusCategoryName) : null;
		}

		/// <summary>
		/// The data definition of that name and type, or null.
		/// </summary>
		public static T GetDefinition<T>(this StaticString name) where T : class, Cyrotor.Framework.IDatatableElement
		{
			return Utils.GameUtils.GetDefinition<T>(name);
		}
	}
}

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
		public static TextUtils.Context StartLocalize(this string key, uint parameterCapacity = 0)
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

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Shortcuts to the format and game helpers from a number.
	/// </summary>
	public static class FormatUtilsExtensions
	{
		/// <summary>
		/// The amount written out; a value other than zero is coloured as a variable when asked.
		/// </summary>
		public static string FormatAmount(this int value, bool colored = false, bool mustYellowIfNotZero = false)
		{
			string text = Utils.FormatUtils.FormatAmount(value, colored);
			return (mustYellowIfNotZero && value != 0) ? Utils.TextUtils.ColorizeText(text, TextUtils.VariableColorHexa) : text;
		}

		/// <summary>
		/// The value written out as an amount.
		/// </summary>
		public static string Format(this int value, bool colored = false)
		{
			return Utils.FormatUtils.FormatAmount(value, colored);
		}

		/// <summary>
		/// The value written out as an amount.
		/// </summary>
		public static string Format(this FixedPoint value, bool colored = false)
		{
			return Utils.FormatUtils.FormatAmount(value, colored);
		}

		/// <summary>
		/// The value written out as an amount, with the format helper's options.
		/// </summary>
		public static string FormatAmount(this FixedPoint value, bool colored = false, Rounding rounding = Rounding.Default, bool displaySign = false, int maximumDecimalpoints = 1, bool icon = false)
		{
			return Utils.FormatUtils.FormatAmount(value, colored, rounding, displaySign, maximumDecimalpoints, icon);
		}

		/// <summary>
		/// The value written out with at most that many decimals; a negative value coloured when
		/// asked; with showsPlus, a positive value gets a plus sign.
		/// </summary>
		public static string Format(this FixedPoint value, int maximumDecimalPoints, bool colored = false, bool showsPlus = false)
		{
			return Utils.FormatUtils.FormatAmount(value, colored, Rounding.Default, showsPlus, maximumDecimalPoints);
		}

		/// <summary>
		/// A number of turns written out as a duration.
		/// </summary>
		public static string FormatDuration(this int turns, bool withIcon = false)
		{
			return Utils.FormatUtils.FormatDuration(turns, withIcon);
		}

		/// <summary>
		/// One of the colours of the empire of that index.
		/// </summary>
		public static Color GetEmpireColor(this int empireIndex, EmpireColor empireColor = EmpireColor.Primary)
		{
			return Utils.GameUtils.GetEmpireColor(empireIndex, empireColor);
		}
	}
}
