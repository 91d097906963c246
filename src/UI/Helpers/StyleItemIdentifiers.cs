/*
 * Holds style item names as static readonly StaticString fields, each built once during type
 * initialization. Unlike the tag names, most literals split the field name into space-separated
 * words, so BackgroundTexture becomes "Background Texture". A few keep the field name unchanged
 * with no spaces: ShapeType, Shape, ShapeOverlay, ConstructibleColor, LeftAnchorPercent,
 * RightAnchorPercent and BottomAnchorPercent. Any lookup by text must use the literal as written,
 * not the field name.
 */
namespace Cyrotor.Mercury.UI.Helpers
{
	public static class StyleItemIdentifiers
	{
		/// <summary>
		/// The background group pairs a texture with its color and gradient, and separately pairs a
		/// plain color, gradient and thickness with highlight variants.
		/// </summary>
		public static readonly StaticString BackgroundTexture = new StaticString("Background Texture");

		public static readonly StaticString BackgroundTextureColor = new StaticString("Background Texture Color");

		public static readonly StaticString BackgroundTextureGradient = new StaticString("Background Texture Gradient");

		public static readonly StaticString BackgroundColor = new StaticString("Background Color");

		public static readonly StaticString BackgroundGradient = new StaticString("Background Gradient");

		public static readonly StaticString BackgroundThickness = new StaticString("Background Thickness");

		public static readonly StaticString BackgroundHighlightColor = new StaticString("Background Highlight Color");

		public static readonly StaticString BackgroundHighlightGradient = new StaticString("Background Highlight Gradient");

		public static readonly StaticString BackgroundHighlightThickness = new StaticString("Background Highlight Thickness");

		/// <summary>
		/// This icon group continues further down at IconTexture. Both groups belong to the same
		/// class, so a new icon item can go in either place.
		/// </summary>
		public static readonly StaticString IconBackgroundTexture = new StaticString("Icon Background Texture");

		public static readonly StaticString IconMaterial = new StaticString("Icon Material");

		public static readonly StaticString IconBackgroundColor = new StaticString("Icon Background Color");

		public static readonly StaticString IconRelativeMargin = new StaticString("Icon Relative Margin");

		/// <summary>
		/// The border items repeat the color, gradient and thickness pattern, adding a margin and a
		/// highlight alpha multiplier.
		/// </summary>
		public static readonly StaticString BorderTexture = new StaticString("Border Texture");

		public static readonly StaticString BorderColor = new StaticString("Border Color");

		public static readonly StaticString BorderGradient = new StaticString("Border Gradient");

		public static readonly StaticString BorderThickness = new StaticString("Border Thickness");

		public static readonly StaticString BorderMargin = new StaticString("Border Margin");

		public static readonly StaticString BorderHighlightColor = new StaticString("Border Highlight Color");

		public static readonly StaticString BorderHighlightGradient = new StaticString("Border Highlight Gradient");

		public static readonly StaticString BorderHighlightAlphaMultiplier = new StaticString("Border Highlight Alpha Multiplier");

		/// <summary>
		/// Inner border items follow the same texture, color, gradient and thickness pattern as the
		/// outer ones, with separate constants of their own.
		/// </summary>
		public static readonly StaticString InnerBorderTexture = new StaticString("Inner Border Texture");

		public static readonly StaticString InnerBorderColor = new StaticString("Inner Border Color");

		public static readonly StaticString InnerBorderGradient = new StaticString("Inner Border Gradient");

		public static readonly StaticString InnerBorderThickness = new StaticString("Inner Border Thickness");

		/// <summary>
		/// Inner shadow has one color but two gradients, one horizontal and one vertical, each a
		/// separate literal.
		/// </summary>
		public static readonly StaticString InnerShadowColor = new StaticString("Inner Shadow Color");

		public static readonly StaticString InnerShadowHorizontalGradient = new StaticString("Inner Shadow Horizontal Gradient");

		public static readonly StaticString InnerShadowVerticalGradient = new StaticString("Inner Shadow Vertical Gradient");

		public static readonly StaticString InnerHighlightColor = new StaticString("Inner Highlight Color");

		public static readonly StaticString InnerHighlightGradient = new StaticString("Inner Highlight Gradient");

		/// <summary>
		/// Contour has color, gradient and thickness but no texture entry.
		/// </summary>
		public static readonly StaticString ContourColor = new StaticString("Contour Color");

		public static readonly StaticString ContourGradient = new StaticString("Contour Gradient");

		public static readonly StaticString ContourThickness = new StaticString("Contour Thickness");

		/// <summary>
		/// Outer border mirrors the border items, including a margin, but has no highlight entries.
		/// </summary>
		public static readonly StaticString OuterBorderTexture = new StaticString("Outer Border Texture");

		public static readonly StaticString OuterBorderColor = new StaticString("Outer Border Color");

		public static readonly StaticString OuterBorderGradient = new StaticString("Outer Border Gradient");

		public static readonly StaticString OuterBorderThickness = new StaticString("Outer Border Thickness");

		public static readonly StaticString OuterBorderMargin = new StaticString("Outer Border Margin");

		/// <summary>
		/// Corner Radius is distinct from Glow Corner Radius further down.
		/// </summary>
		public static readonly StaticString CornerRadius = new StaticString("Corner Radius");

		/// <summary>
		/// The button items come as texture, color and gradient, plus a highlight color and
		/// gradient.
		/// </summary>
		public static readonly StaticString ButtonTexture = new StaticString("Button Texture");

		public static readonly StaticString ButtonColor = new StaticString("Button Color");

		public static readonly StaticString ButtonGradient = new StaticString("Button Gradient");

		public static readonly StaticString ButtonHighlightColor = new StaticString("Button Highlight Color");

		public static readonly StaticString ButtonHighlightGradient = new StaticString("Button Highlight Gradient");

		/// <summary>
		/// Content items cover background, texture, color, overlay, gradient, saturation, bright
		/// color and gradient, and margin. Each one is a separate literal beginning with "Content".
		/// </summary>
		public static readonly StaticString ContentBackgroundColor = new StaticString("Content Background Color");

		public static readonly StaticString ContentBackgroundGradient = new StaticString("Content Background Gradient");

		public static readonly StaticString ContentTexture = new StaticString("Content Texture");

		public static readonly StaticString ContentColor = new StaticString("Content Color");

		public static readonly StaticString ContentOverlayColor = new StaticString("Content Overlay Color");

		public static readonly StaticString ContentGradient = new StaticString("Content Gradient");

		public static readonly StaticString ContentSaturation = new StaticString("Content Saturation");

		public static readonly StaticString ContentBrightColor = new StaticString("Content Bright Color");

		public static readonly StaticString ContentBrightGradient = new StaticString("Content Bright Gradient");

		public static readonly StaticString ContentMargin = new StaticString("Content Margin");

		/// <summary>
		/// These plain Highlight and Overlay entries have no prefix and are different strings from
		/// the prefixed highlight and overlay items elsewhere.
		/// </summary>
		public static readonly StaticString HighlightColor = new StaticString("Highlight Color");

		public static readonly StaticString HighlightGradient = new StaticString("Highlight Gradient");

		public static readonly StaticString OverlayColor = new StaticString("Overlay Color");

		public static readonly StaticString OverlayGradient = new StaticString("Overlay Gradient");

		/// <summary>
		/// The second icon group covers texture, color, gradient, size, horizontal margin and
		/// alignment.
		/// </summary>
		public static readonly StaticString IconTexture = new StaticString("Icon Texture");

		public static readonly StaticString IconColor = new StaticString("Icon Color");

		public static readonly StaticString IconGradient = new StaticString("Icon Gradient");

		public static readonly StaticString IconHeight = new StaticString("Icon Height");

		public static readonly StaticString IconWidth = new StaticString("Icon Width");

		public static readonly StaticString IconHorizontalMargin = new StaticString("Icon Horizontal Margin");

		public static readonly StaticString IconAlignment = new StaticString("Icon Alignment");

		/// <summary>
		/// Separator Texture is declared apart from the other separator items, further down near
		/// the text entries.
		/// </summary>
		public static readonly StaticString SeparatorThickness = new StaticString("Separator Thickness");

		public static readonly StaticString SeparatorColor = new StaticString("Separator Color");

		public static readonly StaticString SeparatorGradient = new StaticString("Separator Gradient");

		public static readonly StaticString TextContent = new StaticString("Text Content");

		public static readonly StaticString TextColor = new StaticString("Text Color");

		/// <summary>
		/// The text horizontal margin has a general form plus separate Left and Right literals;
		/// each one is a distinct item.
		/// </summary>
		public static readonly StaticString TextHorizontalMargin = new StaticString("Text Horizontal Margin");

		public static readonly StaticString TextHorizontalMarginLeft = new StaticString("Text Horizontal Margin Left");

		public static readonly StaticString TextHorizontalMarginRight = new StaticString("Text Horizontal Margin Right");

		public static readonly StaticString SeparatorTexture = new StaticString("Separator Texture");

		/// <summary>
		/// The value items cover main and next values plus target min and max. The bar items give
		/// Main Bar a texture, but Next Bar gets only a color and a gradient.
		/// </summary>
		public static readonly StaticString MainValue = new StaticString("Main Value");

		public static readonly StaticString NextValue = new StaticString("Next Value");

		public static readonly StaticString TargetMinValue = new StaticString("Target Min Value");

		public static readonly StaticString TargetMaxValue = new StaticString("Target Max Value");

		public static readonly StaticString MainBarColor = new StaticString("Main Bar Color");

		public static readonly StaticString MainBarTexture = new StaticString("Main Bar Texture");

		public static readonly StaticString MainBarGradient = new StaticString("Main Bar Gradient");

		public static readonly StaticString NextBarColor = new StaticString("Next Bar Color");

		public static readonly StaticString NextBarGradient = new StaticString("Next Bar Gradient");

		/// <summary>
		/// Handle has a color and a gradient only.
		/// </summary>
		public static readonly StaticString HandleColor = new StaticString("Handle Color");

		public static readonly StaticString HandleGradient = new StaticString("Handle Gradient");

		/// <summary>
		/// The glow items cover color, gradient, texture, thickness and their own corner radius.
		/// </summary>
		public static readonly StaticString GlowColor = new StaticString("Glow Color");

		public static readonly StaticString GlowGradient = new StaticString("Glow Gradient");

		public static readonly StaticString GlowTexture = new StaticString("Glow Texture");

		public static readonly StaticString GlowThickness = new StaticString("Glow Thickness");

		public static readonly StaticString GlowCornerRadius = new StaticString("Glow Corner Radius");

		/// <summary>
		/// ShapeType, Shape and ShapeOverlay have no spaces, while Shape Stroke, Shape Stroke
		/// Highlight and Shape Margin do. Match each one's exact text.
		/// </summary>
		public static readonly StaticString ShapeType = new StaticString("ShapeType");

		public static readonly StaticString Shape = new StaticString("Shape");

		public static readonly StaticString ShapeOverlay = new StaticString("ShapeOverlay");

		public static readonly StaticString ShapeStroke = new StaticString("Shape Stroke");

		public static readonly StaticString ShapeStrokeHighlight = new StaticString("Shape Stroke Highlight");

		public static readonly StaticString ShapeMargin = new StaticString("Shape Margin");

		/// <summary>
		/// These unprefixed highlight items, for alpha multiplier and thickness, sit alongside the
		/// outer highlight thickness and color as separate literals.
		/// </summary>
		public static readonly StaticString HighlightAlphaMultiplier = new StaticString("Highlight Alpha Multiplier");

		public static readonly StaticString HighlightThickness = new StaticString("Highlight Thickness");

		public static readonly StaticString OuterHighlightThickness = new StaticString("Outer Highlight Thickness");

		public static readonly StaticString OuterHighlightColor = new StaticString("Outer Highlight Color");

		/// <summary>
		/// ConstructibleColor is written without a space, unlike most color items in this class.
		/// </summary>
		public static readonly StaticString ConstructibleColor = new StaticString("ConstructibleColor");

		/// <summary>
		/// Anchor percents exist for left, right and bottom only; there is no top anchor constant,
		/// and all three are written without spaces.
		/// </summary>
		public static readonly StaticString LeftAnchorPercent = new StaticString("LeftAnchorPercent");

		public static readonly StaticString RightAnchorPercent = new StaticString("RightAnchorPercent");

		public static readonly StaticString BottomAnchorPercent = new StaticString("BottomAnchorPercent");

		/// <summary>
		/// Blur has a color and a gradient.
		/// </summary>
		public static readonly StaticString BlurColor = new StaticString("Blur Color");

		public static readonly StaticString BlurGradient = new StaticString("Blur Gradient");

		/// <summary>
		/// The lock items pair a texture and a stroke texture with their colors, plus a single
		/// combined width-height value and a Y offset.
		/// </summary>
		public static readonly StaticString LockTexture = new StaticString("Lock Texture");

		public static readonly StaticString LockTextureColor = new StaticString("Lock Texture Color");

		public static readonly StaticString LockStrokeTexture = new StaticString("Lock Stroke Texture");

		public static readonly StaticString LockStrokeTextureColor = new StaticString("Lock Stroke Texture Color");

		public static readonly StaticString LockWidthHeight = new StaticString("Lock Width Height");

		public static readonly StaticString LockYOffset = new StaticString("Lock Y Offset");

		/// <summary>
		/// The four side margins are plain "Left/Right/Top/Bottom Margin" literals. They are
		/// different strings from the prefixed margins such as Border Margin or Content Margin.
		/// </summary>
		public static readonly StaticString LeftMargin = new StaticString("Left Margin");

		public static readonly StaticString RightMargin = new StaticString("Right Margin");

		public static readonly StaticString TopMargin = new StaticString("Top Margin");

		public static readonly StaticString BottomMargin = new StaticString("Bottom Margin");
	}
}
