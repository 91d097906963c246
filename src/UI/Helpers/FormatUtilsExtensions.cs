using UnityEngine;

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
		/// The value written out with at most that many decimals.
		/// </summary>
		public static string Format(this FixedPoint value, int maximumDecimalPoints)
		{
			return Utils.FormatUtils.FormatAmount(value, false, Rounding.Default, false, maximumDecimalPoints);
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
