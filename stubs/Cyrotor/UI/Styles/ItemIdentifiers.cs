// Stand-in for the maker's style item identifiers.
namespace Cyrotor.UI.Styles
{
	public static class ItemIdentifiers
	{
		public static readonly StaticString Height = new StaticString("Height");

		public static readonly StaticString Width = new StaticString("Width");

		public static readonly StaticString Y = new StaticString("Y");

		public static readonly StaticString Color = new StaticString("Color");

		public static readonly StaticString Gradient = new StaticString("Gradient");

		public static readonly StaticString Thickness = new StaticString("Thickness");

		public static readonly StaticString FontSize = new StaticString("FontSize");

		public static readonly StaticString FontFamily = new StaticString("FontFamily");

		public static readonly StaticString FontFace = new StaticString("FontFace");

		public static readonly StaticString ForceCaps = new StaticString("ForceCaps");

		public static readonly StaticString InterLetterAdditionalSpacing = new StaticString("InterLetterAdditionalSpacing");

		public static readonly StaticString RenderingMode = new StaticString("RenderingMode");

		public static readonly StaticString UseAscent = new StaticString("UseAscent");

		public static readonly StaticString HorizontalAlignment = new StaticString("HorizontalAlignment");

		public static readonly StaticString VerticalAlignment = new StaticString("VerticalAlignment");

		public static readonly StaticString TopLeftCornerRadius = new StaticString("TopLeftCornerRadius");

		public static readonly StaticString TopRightCornerRadius = new StaticString("TopRightCornerRadius");

		public static readonly StaticString BottomLeftCornerRadius = new StaticString("BottomLeftCornerRadius");

		public static readonly StaticString BottomRightCornerRadius = new StaticString("BottomRightCornerRadius");

		public static readonly StaticString BottomAnchorOffset = new StaticString("BottomAnchorOffset");

		public static readonly StaticString PivotYPercent = new StaticString("PivotYPercent");
	}
}
