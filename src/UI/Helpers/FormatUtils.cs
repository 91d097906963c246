using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Number formatting of the UI: amounts, ratios, durations, costs, ranks and roman numerals.
	/// One instance is kept in <see cref="Utils.FormatUtils"/>; it localizes through the text helper
	/// it is given.
	/// </summary>
	public class FormatUtils
	{
		/// <summary>
		/// Name of the UI mapper of the money resource.
		/// </summary>
		public static readonly StaticString ResourceMoneyName = new StaticString("Money");

		/// <summary>
		/// Localization keys of the ordinal numbers (first, second, ...), indexed by the number;
		/// index 0 is unused.
		/// </summary>
		public readonly string[] OrdinalLocalizationKeysPerValue = new string[]
		{
			string.Empty,
			"%Ordinal1",
			"%Ordinal2",
			"%Ordinal3",
			"%Ordinal4",
			"%Ordinal5",
			"%Ordinal6",
			"%Ordinal7",
			"%Ordinal8",
			"%Ordinal9",
			"%Ordinal10"
		};

		private static readonly int[] RomanValues = new int[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };

		private static readonly string[] RomanSymbols = new string[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

		private readonly Dependencies dependencies;

		private readonly StringBuilder workingStringBuilder = new StringBuilder();

		private readonly Dictionary<StaticString, string> translationCache = new Dictionary<StaticString, string>();

		/// <summary>
		/// The helpers that the format helper uses.
		/// </summary>
		public class Dependencies
		{
			/// <summary>
			/// Localizes the texts around the numbers.
			/// </summary>
			public TextUtils TextUtils;

			/// <summary>
			/// Finds the UI mappers of the resources.
			/// </summary>
			public DataUtils DataUtils;
		}

		/// <summary>
		/// Keeps the helpers it is given.
		/// </summary>
		public FormatUtils(Dependencies dependencies)
		{
			this.dependencies = dependencies;
		}

		/// <summary>
		/// Formats an amount. The sign is written for positive values when asked (any of the sign
		/// options); colored writes negative values in the negative colour; the rounding decides
		/// the decimals shown.
		/// </summary>
		public string FormatAmount(FixedPoint value, bool colored = false, Rounding rounding = Rounding.Default, bool displaySign = false, int maximumDecimalpoints = 1, bool icon = false, bool postfix = false, bool includeSuffix = false, bool showSign = false, bool withSign = false, bool withPlus = false, bool addsSignForPositiveValues = false, bool formatForResource = false, Rounding round = Rounding.Default)
		{
			return this.FormatAmount((float)value, colored, rounding, displaySign, maximumDecimalpoints, icon, postfix, includeSuffix, showSign, withSign, withPlus, addsSignForPositiveValues, formatForResource, round);
		}

		/// <summary>
		/// Formats an amount given as a float; see the fixed-point overload.
		/// </summary>
		public string FormatAmount(float value, bool colored = false, Rounding rounding = Rounding.Default, bool displaySign = false, int maximumDecimalpoints = 1, bool icon = false, bool postfix = false, bool includeSuffix = false, bool showSign = false, bool withSign = false, bool withPlus = false, bool addsSignForPositiveValues = false, bool formatForResource = false, Rounding round = Rounding.Default)
		{
			Rounding effectiveRounding = (round != Rounding.Default) ? round : rounding;
			float rounded = FormatUtils.Round(value, effectiveRounding);
			int decimals = FormatUtils.DecimalsOf(effectiveRounding, maximumDecimalpoints);
			string text = FormatUtils.FormatNumber(Math.Abs(rounded), decimals);
			bool sign = displaySign || showSign || withSign || withPlus || addsSignForPositiveValues;
			if (rounded < 0f)
			{
				text = "-" + text;
			}
			else if (sign && rounded > 0f)
			{
				text = "+" + text;
			}
			if (includeSuffix || postfix)
			{
				text += "%";
			}
			if (colored && rounded < 0f)
			{
				text = this.dependencies.TextUtils.ColorizeText(text, TextUtils.NegativeColorHexa);
			}
			return text;
		}

		/// <summary>
		/// Formats a whole amount; see the fixed-point overload.
		/// </summary>
		public string FormatAmount(int value, bool colored = false, Rounding rounding = Rounding.Default, bool displaySign = false, int maximumDecimalpoints = 0, bool icon = false, bool postfix = false, bool includeSuffix = false, bool showSign = false, bool withSign = false, bool withPlus = false, bool addsSignForPositiveValues = false, bool formatForResource = false, Rounding round = Rounding.Default)
		{
			return this.FormatAmount((float)value, colored, rounding, displaySign, maximumDecimalpoints, icon, postfix, includeSuffix, showSign, withSign, withPlus, addsSignForPositiveValues, formatForResource, round);
		}

		/// <summary>
		/// Formats a value with its sign, as a net income.
		/// </summary>
		public string FormatNetValue(FixedPoint value)
		{
			return this.FormatAmount(value, false, Rounding.Default, true);
		}

		/// <summary>
		/// Formats a ratio "current/maximum".
		/// </summary>
		public string FormatRatio(FixedPoint current, FixedPoint maximum, Rounding rounding = Rounding.Default)
		{
			return this.FormatRatio((float)current, (float)maximum, rounding);
		}

		/// <summary>
		/// Formats a ratio "current/maximum" of floats.
		/// </summary>
		public string FormatRatio(float current, float maximum, Rounding rounding = Rounding.Default)
		{
			return this.FormatAmount(current, false, rounding) + "/" + this.FormatAmount(maximum, false, rounding);
		}

		/// <summary>
		/// Formats a ratio "current/maximum" of whole numbers.
		/// </summary>
		public string FormatRatio(int current, int maximum, Rounding rounding = Rounding.Default)
		{
			return current.ToString(CultureInfo.InvariantCulture) + "/" + maximum.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Formats a ratio "current/maximum" of two texts already formatted.
		/// </summary>
		public string FormatRatio(string current, string maximum)
		{
			return current + "/" + maximum;
		}

		/// <summary>
		/// Formats a number of turns, with the turn symbol when asked.
		/// </summary>
		public string FormatDuration(int turns, bool withIcon = false, bool writeAsInput = false, bool incomeNotWaving = false)
		{
			return this.FormatDuration(turns.ToString(CultureInfo.InvariantCulture), withIcon);
		}

		/// <summary>
		/// Formats a number of turns given as a fixed-point number (rounded up).
		/// </summary>
		public string FormatDuration(FixedPoint turns, bool withIcon = false)
		{
			return this.FormatDuration((int)Math.Ceiling((float)turns), withIcon);
		}

		/// <summary>
		/// Formats an already written duration, with the turn symbol when asked.
		/// </summary>
		public string FormatDuration(string turns, bool withIcon = false)
		{
			return withIcon ? turns + " [Turn]" : turns;
		}

		/// <summary>
		/// Formats a cost of a resource.
		/// </summary>
		public string FormatCost(FixedPoint cost, UIResourceType resourceType = UIResourceType.None)
		{
			return this.FormatCost(this.FormatAmount(cost), resourceType);
		}

		/// <summary>
		/// Formats a whole cost of a resource.
		/// </summary>
		public string FormatCost(int cost, UIResourceType resourceType = UIResourceType.None)
		{
			return this.FormatCost(this.FormatAmount(cost), resourceType);
		}

		/// <summary>
		/// Formats an already written cost of a resource: the amount followed by the resource
		/// symbol.
		/// </summary>
		public string FormatCost(string cost, UIResourceType resourceType)
		{
			return (resourceType != UIResourceType.None) ? cost + " [" + resourceType.ToString() + "]" : cost;
		}

		/// <summary>
		/// Formats a money cost; when it cannot be afforded it is written as unaffordable.
		/// </summary>
		public string FormatMoneyCost(FixedPoint cost, bool canAfford = true, bool colored = true, bool withSpace = false, string suffix = "", bool withIcon = true, bool useColor = true, bool asLocalized = false)
		{
			string text = this.FormatCost(this.FormatAmount(cost) + (withSpace ? " " : string.Empty) + suffix, withIcon ? UIResourceType.Money : UIResourceType.None);
			return (canAfford || !(colored && useColor)) ? text : this.FormatAsUnaffordable(text);
		}

		/// <summary>
		/// Formats a culture (influence) cost; when it cannot be afforded it is written as
		/// unaffordable.
		/// </summary>
		public string FormatCultureCost(FixedPoint cost, bool canAfford = true)
		{
			string text = this.FormatCost(cost, UIResourceType.Influence);
			return canAfford ? text : this.FormatAsUnaffordable(text);
		}

		/// <summary>
		/// Formats a population cost; shouldBeRed writes it as unaffordable.
		/// </summary>
		public string FormatPopulationCost(FixedPoint cost, bool shouldBeRed = false, bool shouldCapitalize = false)
		{
			string text = this.FormatCost(this.FormatAmount(cost), UIResourceType.Population);
			return shouldBeRed ? this.FormatAsUnaffordable(text) : text;
		}

		/// <summary>
		/// Formats a whole population cost; shouldBeRed writes it as unaffordable.
		/// </summary>
		public string FormatPopulationCost(int cost, bool shouldBeRed = false, bool shouldCapitalize = false)
		{
			string text = this.FormatCost(this.FormatAmount(cost), UIResourceType.Population);
			return shouldBeRed ? this.FormatAsUnaffordable(text) : text;
		}

		/// <summary>
		/// Writes a cost in the colour of what cannot be afforded.
		/// </summary>
		public string FormatAsUnaffordable(string cost)
		{
			return this.dependencies.TextUtils.ColorizeText(cost, TextUtils.NegativeCColorHexa);
		}

		/// <summary>
		/// Formats a rank (1 is first) with its localized ordinal, or the number itself past the
		/// known ordinals.
		/// </summary>
		public string FormatRank(int rank)
		{
			if (rank > 0 && rank < this.OrdinalLocalizationKeysPerValue.Length)
			{
				return this.dependencies.TextUtils.Localize(this.OrdinalLocalizationKeysPerValue[rank], rank.ToString(CultureInfo.InvariantCulture), false);
			}
			return rank.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes a positive number in roman numerals (an empty text for zero or less).
		/// </summary>
		public string ToRoman(int value)
		{
			this.workingStringBuilder.Clear();
			for (int i = 0; i < FormatUtils.RomanValues.Length && value > 0; i++)
			{
				while (value >= FormatUtils.RomanValues[i])
				{
					this.workingStringBuilder.Append(FormatUtils.RomanSymbols[i]);
					value -= FormatUtils.RomanValues[i];
				}
			}
			return this.workingStringBuilder.ToString();
		}

		/// <summary>
		/// Appends the localized description of each descriptor (one a line), keeping each
		/// translation for later calls.
		/// </summary>
		public void TranslateDescriptorsFromCache(DatatableElementReference[] descriptorReferences, ref StringBuilder stringBuilder)
		{
			this.TranslateReferencesFromCache(descriptorReferences, ref stringBuilder);
		}

		/// <summary>
		/// Appends the localized description of each cost modifier (one a line), keeping each
		/// translation for later calls.
		/// </summary>
		public void TranslateCostModifiersFromCache(DatatableElementReference[] costModifierReferences, ref StringBuilder stringBuilder)
		{
			this.TranslateReferencesFromCache(costModifierReferences, ref stringBuilder);
		}

		private void TranslateReferencesFromCache(DatatableElementReference[] references, ref StringBuilder stringBuilder)
		{
			if (references == null)
			{
				return;
			}
			if (stringBuilder == null)
			{
				stringBuilder = new StringBuilder();
			}
			for (int i = 0; i < references.Length; i++)
			{
				if (StaticString.IsNullOrEmpty(references[i].ElementName))
				{
					continue;
				}
				StaticString name = references[i].ElementName;
				string translation;
				if (!this.translationCache.TryGetValue(name, out translation))
				{
					UIMapper uiMapper = this.dependencies.DataUtils.GetUIMapper(name);
					translation = (uiMapper != null) ? this.dependencies.TextUtils.Localize(uiMapper.Description, false) : string.Empty;
					this.translationCache.Add(name, translation);
				}
				if (string.IsNullOrEmpty(translation))
				{
					continue;
				}
				if (stringBuilder.Length > 0)
				{
					stringBuilder.AppendLine();
				}
				stringBuilder.Append(translation);
			}
		}

		private static float Round(float value, Rounding rounding)
		{
			switch (rounding)
			{
			case Rounding.Floor:
				return (float)Math.Floor(value);
			case Rounding.Ceil:
				return (float)Math.Ceiling(value);
			case Rounding.ToZero:
			case Rounding.Integer:
				return (float)Math.Truncate(value);
			case Rounding.Round:
			case Rounding.Round0:
			case Rounding.Nearest:
			case Rounding.NEAREST:
			case Rounding.NearestInt:
			case Rounding.Zero:
				return (float)Math.Round(value, MidpointRounding.AwayFromZero);
			default:
				return value;
			}
		}

		private static int DecimalsOf(Rounding rounding, int maximumDecimalpoints)
		{
			switch (rounding)
			{
			case Rounding.Floor:
			case Rounding.Ceil:
			case Rounding.ToZero:
			case Rounding.Integer:
			case Rounding.Round:
			case Rounding.Round0:
			case Rounding.Nearest:
			case Rounding.NEAREST:
			case Rounding.NearestInt:
			case Rounding.Zero:
				return 0;
			case Rounding.OneFractionDigit:
				return 1;
			case Rounding.TwoDigits:
			case Rounding.TWO_DECIMALS:
				return 2;
			case Rounding.Thousandth:
				return 3;
			default:
				return Math.Max(0, maximumDecimalpoints);
			}
		}

		private static string FormatNumber(float value, int decimals)
		{
			string format = (decimals > 0) ? "#,0." + new string('#', decimals) : "#,0";
			return value.ToString(format, CultureInfo.InvariantCulture);
		}
	}
}
