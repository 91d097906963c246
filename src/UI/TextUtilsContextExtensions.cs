using System.Text;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Translates a localization in progress into a string builder. It is an extension rather than
	/// a member of <see cref="TextUtils.Context"/> so that Translate(null) still picks the member
	/// that returns the text.
	/// </summary>
	public static class TextUtilsContextExtensions
	{
		/// <summary>
		/// Appends the translation to the string builder; with textMappingError, a missing key
		/// gives an error text.
		/// </summary>
		public static void Translate(this TextUtils.Context context, StringBuilder stringBuilder, bool textMappingError = true)
		{
			context.TranslateInto(stringBuilder, textMappingError);
		}
	}
}
