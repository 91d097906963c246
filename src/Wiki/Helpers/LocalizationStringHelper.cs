/*
 * Converts game markup in localized strings into HTML for the wiki. Bold colored spans are
 * rewritten first. Then bracketed icon names, optionally wrapped in a color tag, become icon
 * elements. The two small types below hold an expression's text together with its operator, and an
 * operator's token and traits.
 */
using System.Text.RegularExpressions;
using Cyrotor.Mercury.Wiki;
using Group = System.Text.RegularExpressions.Group;
using Match = System.Text.RegularExpressions.Match;

namespace Cyrotor.Mercury.Wiki.Helpers
{
	public static class LocalizationStringHelper
	{
		private static string boldColoredTags = @"<b><c=(?<color>.+?)>(?<text>.+?)</c></b>";
		private static Regex matchBoldColored = new Regex(boldColoredTags);
		private static string iconTags = @"(<c=(?<color>.+?)>)?\[(?<iconName>.+?)](</c>)?";
		private static Regex matchIcon = new Regex(iconTags);
		/// <summary>
		/// The order matters: a bold colored span's &lt;c=...&gt; wrapper is consumed first, so it
		/// is not mistaken for an icon's color. Example:
		/// "&lt;b&gt;&lt;c=FF0000&gt;Hi&lt;/c&gt;&lt;/b&gt;" becomes "&lt;b
		/// style='color:#FF0000;'&gt;Hi&lt;/b&gt;".
		/// </summary>
		public static string FormatString(string input)
		{
			return ReplaceIcon(ReplaceBoldColored(input));
		}

		private static string ReplaceBoldColored(string input)
		{
			return matchBoldColored.Replace(input, "<b style='color:#${color};'>${text}</b>");
		}

		private static string ReplaceIcon(string input)
		{
			return matchIcon.Replace(input, ReplaceIconMatchEvaluator);
		}

		/// <summary>
		/// Example: "&lt;c=00FF00&gt;[FoodColored]&lt;/c&gt;" gives "&lt;i class='icon-food'
		/// style='color:#00FF00;'&gt;&lt;/i&gt;", while "[FoodColored]" gives "&lt;i
		/// class='icon-food colored'&gt;&lt;/i&gt;". The " colored" class is kept only when no
		/// color was captured. An optional color group that did not match has an empty value, so
		/// color stays empty.
		/// </summary>
		private static string ReplaceIconMatchEvaluator(Match match)
		{
			var color = string.Empty;
			var iconName = string.Empty;
			var suffix = string.Empty;

			var c = match.Groups.Count;
			for (int i = 0; i < c; i++)
			{
				Group group = match.Groups[i];
				if (group.Name == "color")
				{
					color = group.Value;
				}
				if (group.Name == "iconName")
				{
					if (group.Value.Contains("Colored"))
					{
						iconName = group.Value.Replace("Colored", string.Empty).ToLower();
						suffix = " colored";
					}
					else
						iconName = group.Value.ToLower();
				}
			}
			if (string.IsNullOrEmpty(color))
				return $"<i class='icon-{iconName}{suffix}'></i>";
			return $"<i class='icon-{iconName}' style='color:#{color};'></i>";
		}
	}

	internal struct RpnExpression
	{
		public string Ex;
		public RpnOperator Op;

		public RpnExpression(string e)
		{
			this.Ex = e;
			this.Op = null;
		}

		/// <summary>
		/// An operator builds infix text such as "a + b", while a function builds call text such as
		/// "max(a, b)".
		/// </summary>
		public RpnExpression(string e1, string e2, RpnOperator o)
		{
			if (!o.IsFunction)
				this.Ex = e1 + " " + o.Token + " " + e2;
			else
				this.Ex = o.Token + "(" + e1 + ", " + e2 + ")";
			this.Op = o;
		}
	}

	internal class RpnOperator
	{
		public string Token;
		public int Precedence;
		public bool IsRightAssociative;
		public bool IsFunction;

		public RpnOperator(string t, int p, bool i = false, bool isFunction = false)
		{
			this.Token = t;
			this.Precedence = p;
			this.IsRightAssociative = i;
			this.IsFunction = isFunction;
		}
	}
}
