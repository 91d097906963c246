// Stand-in for the maker's processed text: holds the raw text and its layout settings.
using System;
using Cyrotor.Graphics.Text;
using UnityEngine;

namespace Cyrotor.UI.Text
{
	public class ProcessedText
	{
		public ProcessedText()
		{
		}

		public ProcessedText(IUIFullscreenView view, Matrix4x4 localToGlobalMatrix, Rect localRect, string rawText, FontFamily fontFamily, FontFace fontFace, float fontSize, Color color, FontRenderingMode renderingMode, Alignment alignment, bool useAscent = true, bool sacrificeGlyphSideBearings = false, bool forceCaps = false, uint forceLigatureId = 0, bool kerningEnabled = false, bool forceCharacterWrap = false, float interLetterAdditionalSpacing = 0f, float lineSpacing = 0f, float paragraphSpacing = 0f, int maximumLines = -1, TextStyle style = TextStyle.None, bool cacheShapedText = true, bool cacheRenderedText = true, object userData = null, bool autoTruncate = false, float spaceInterLetter = 0f)
		{
			this.View = view;
			this.LocalToGlobalMatrix = localToGlobalMatrix;
			this.UnscaledLocalRect = localRect;
			this.RawText = rawText ?? string.Empty;
			this.FontFamily = fontFamily;
			this.DefaultFontFace = fontFace;
			this.UnscaledFontSize = fontSize;
			this.DefaultColor = color;
			this.WantedRenderingMode = renderingMode;
			this.Alignment = alignment;
			this.ForceCaps = forceCaps;
			this.InterLetterAdditionalSpacing = interLetterAdditionalSpacing;
			this.MaximumLines = maximumLines;
			this.Style = style;
			if (spaceInterLetter != 0f)
			{
				this.InterLetterAdditionalSpacing = spaceInterLetter;
			}
		}

		public ProcessedText(IUIFullscreenView view, Matrix4x4 localToGlobalMatrix, Rect localRect, string rawText, FontFamily fontFamily, FontFace fontFace, float fontSize, Color color, FontRenderingMode renderingMode, Alignment alignment, bool enableMathematicalZoomCorrection, bool supportMultilines, bool forceCaps, uint forceLigatureId, bool convertToDecomposedCharacters, bool enableFallbackFonts, float additionalInterLetterSpacing)
			: this(view, localToGlobalMatrix, localRect, rawText, fontFamily, fontFace, fontSize, color, renderingMode, alignment, forceCaps: forceCaps, forceLigatureId: forceLigatureId, interLetterAdditionalSpacing: additionalInterLetterSpacing, maximumLines: supportMultilines ? -1 : 1)
		{
		}

		public ProcessedText(IUIFullscreenView view, Matrix4x4 localToGlobalMatrix, Rect localRect, string rawText, FontFamily fontFamily, FontFace fontFace, float fontSize, Color color, FontRenderingMode renderingMode, Alignment alignment, bool wordWrap, bool ignoreTags, bool enableEmojis, uint forceLigatureId, bool keepEmojisRatio, bool scaleEmojisSingleLineOnly, float interLetterAdditionalSpacing, float lineSpacing, float paragraphSpacing, int maximumLines, TextStyle style, bool cacheShapedText, bool cacheRenderedText, object userData)
			: this(view, localToGlobalMatrix, localRect, rawText, fontFamily, fontFace, fontSize, color, renderingMode, alignment, forceLigatureId: forceLigatureId, interLetterAdditionalSpacing: interLetterAdditionalSpacing, lineSpacing: lineSpacing, paragraphSpacing: paragraphSpacing, maximumLines: maximumLines, style: style, cacheShapedText: cacheShapedText, cacheRenderedText: cacheRenderedText, userData: userData)
		{
		}

		public IUIFullscreenView View { get; private set; }

		public int MaximumLines { get; set; } = -1;

		public TextStyle Style { get; set; }

		public string RawText { get; set; } = string.Empty;

		public Rect UnscaledLocalRect { get; set; }

		public Color DefaultColor { get; set; } = Color.white;

		public FontFamily FontFamily { get; set; }

		public FontFace DefaultFontFace { get; set; }

		public float UnscaledFontSize { get; set; } = 14f;

		public float InterLetterAdditionalSpacing { get; set; }

		public Alignment Alignment { get; set; }

		public FontRenderingMode WantedRenderingMode { get; set; }

		public bool ForceCaps { get; set; }

		public Matrix4x4 LocalToGlobalMatrix { get; private set; }

		public void OnPositioningContextChanged()
		{
		}

		public void UpdateLocalToGlobalMatrix(Matrix4x4 localToGlobalMatrix)
		{
			this.LocalToGlobalMatrix = localToGlobalMatrix;
		}

		public float ComputeWidth()
		{
			int longest = 0;
			foreach (string line in (this.RawText ?? string.Empty).Split('\n'))
			{
				longest = Math.Max(longest, line.Length);
			}

			return longest * ((this.UnscaledFontSize * 0.5f) + this.InterLetterAdditionalSpacing);
		}

		public float ComputeHeight()
		{
			return string.IsNullOrEmpty(this.RawText) ? 0f : this.RawText.Split('\n').Length * this.UnscaledFontSize * 1.2f;
		}
	}
}
