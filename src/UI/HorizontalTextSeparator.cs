namespace Cyrotor.Mercury.UI
{
	using Cyrotor.Graphics.Text;
	using Cyrotor.Mercury.Terrain;
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.UI;
	using Cyrotor.UI.Styles;
	using Cyrotor.UI.Styles.Scene;
	using Cyrotor.UI.Text;
	using Cyrotor.UI.Themes.Providers;
	using UnityEngine;

	/// <summary>
	/// A horizontal separator with an optional text label.
	/// </summary>
	[RequireComponent(typeof(UITransform))]
	[ExecuteInEditMode]
	public sealed class HorizontalTextSeparator : UIWidget, IUIResolutionDependent
	{
		/// <summary>
		/// Background color.
		/// </summary>
		[SerializeField]
		private Color backgroundColor = Color.white;

		/// <summary>
		/// Background gradient.
		/// </summary>
		[SerializeField]
		private UIGradient.Reference backgroundGradient;

		/// <summary>
		/// The font family used to render the text.
		/// </summary>
		[SerializeField]
		private FontFamily fontFamily;

		/// <summary>
		/// The text displayed by this separator.
		/// </summary>
		[Header("Text")]
		[SerializeField]
		private string text = string.Empty;

		/// <summary>
		/// The font face used to render the text.
		/// </summary>
		[SerializeField]
		private FontFace textFontFace;

		/// <summary>
		/// The font size in pixels (at 100% UI scaling).
		/// </summary>
		[SerializeField]
		private uint textFontSize = 20;

		/// <summary>
		/// The color of the text.
		/// </summary>
		[SerializeField]
		private Color textColor = Color.white;

		/// <summary>
		/// Margins on the left, top, right and bottom of the text.
		/// </summary>
		[SerializeField]
		private RectMargins textMargins = RectMargins.None;

		/// <summary>
		/// Text alignment.
		/// </summary>
		[SerializeField]
		private Alignment textAlignment = Alignment.CenterCenter;

		/// <summary>
		/// Material used to render the text.
		/// </summary>
		[SerializeField]
		[UIMaterialId(UIPrimitiveType.Text)]
		private UIMaterialId textMaterial;

		/// <summary>
		/// Wanted rendering mode.
		/// </summary>
		[SerializeField]
		private FontRenderingMode textRenderingMode;

		/// <summary>
		/// Force uppercase.
		/// </summary>
		[SerializeField]
		private bool forceCaps;

		/// <summary>
		/// Additional letter spacing.
		/// </summary>
		[SerializeField]
		private int interLetterAdditionalSpacing;

		/// <summary>
		/// The processed text used to render the text.
		/// </summary>
		private ProcessedText processedText;

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		public string Text
		{
			get
			{
				return this.text;
			}

			set
			{
				this.text = value;
				// Before Load there is no processedText; the stored value is read when it is
				// created.
				if (base.Loaded)
				{
					// Localization happens here and in CreateNewProcessedText, so the field keeps
					// the raw key or text while processedText holds the localized string.
					this.processedText.RawText = Utils.TextUtils.Localize(this.text, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the background gradient.
		/// </summary>
		/// <value>The background gradient.</value>
		private UIGradient BackgroundGradient
		{
			get
			{
				return this.backgroundGradient.GetValue();
			}

			set
			{
				// A gradient assigned from a style has its buffer invalidated so it is refilled
				// before the next draw.
				if (value != null)
				{
					value.InvalidateBufferContent();
				}

				this.backgroundGradient.SetValue(value);
			}
		}

		/// <summary>
		/// Gets or sets the font family.
		/// </summary>
		/// <value>The font family.</value>
		private FontFamily FontFamily
		{
			get
			{
				return this.fontFamily;
			}

			set
			{
				if (this.fontFamily != value)
				{
					this.fontFamily = value;
					if (base.Loaded)
					{
						this.processedText.FontFamily = this.fontFamily;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the font face.
		/// </summary>
		/// <value>The font face.</value>
		private FontFace FontFace
		{
			get
			{
				return this.textFontFace;
			}

			set
			{
				if (this.textFontFace != value)
				{
					this.textFontFace = value;
					if (base.Loaded)
					{
						this.processedText.DefaultFontFace = this.textFontFace;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the size of the font.
		/// </summary>
		/// <value>The size of the font.</value>
		private uint FontSize
		{
			get
			{
				return this.textFontSize;
			}

			set
			{
				if (this.textFontSize != value)
				{
					this.textFontSize = value;
					if (base.Loaded)
					{
						this.processedText.UnscaledFontSize = this.textFontSize;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the text.
		/// </summary>
		/// <value>
		///   <para><c>Color.White</c> by default.</para>
		/// </value>
		private Color TextColor
		{
			get
			{
				return this.textColor;
			}

			set
			{
				if (this.textColor != value)
				{
					this.textColor = value;
					if (base.Loaded)
					{
						this.processedText.DefaultColor = this.textColor;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the textHorizontalMarginLeft, in pixels at 100% UI scaling.
		/// </summary>
		private float TextHorizontalLeftMargin
		{
			get
			{
				return this.textMargins.Left;
			}

			set
			{
				// Approximately avoids rebuilding the text rect over float noise from style
				// values.
				if (!Mathf.Approximately(this.textMargins.Left, value))
				{
					// Goes through Margins, not the field, so the change reaches processedText
					// through its Margins setter.
					RectMargins rectMargins = this.Margins;
					rectMargins.Left = value;
					this.Margins = rectMargins;
				}
			}
		}

		/// <summary>
		/// Gets or sets the textHorizontalMarginRight, in pixels at 100% UI scaling.
		/// </summary>
		private float TextHorizontalRightMargin
		{
			get
			{
				return this.textMargins.Right;
			}

			set
			{
				if (!Mathf.Approximately(this.textMargins.Right, value))
				{
					RectMargins rectMargins = this.Margins;
					rectMargins.Right = value;
					this.Margins = rectMargins;
				}
			}
		}

		/// <summary>
		/// Gets or sets margins on the left, top, right and bottom of the text.
		/// </summary>
		private RectMargins Margins
		{
			get
			{
				return this.textMargins;
			}

			set
			{
				// Skipped when unchanged so style reapplication does not re-layout the text each
				// time.
				if (this.textMargins != value)
				{
					this.textMargins = value;
					if (base.Loaded)
					{
						this.processedText.UnscaledLocalRect = this.LocalRectWithMargins;
					}
				}
			}
		}

		/// <summary>
		/// Gets the local rect that takes text margins into account.
		/// </summary>
		/// <value>The local rect with margins.</value>
		private Rect LocalRectWithMargins
		{
			get
			{
				// Margins shrink the widget rect inward, in pixels at 100% UI scaling; with a rect
				// of x=0, width=200 and margins Left=10, Right=30, the text rect starts at x=10
				// with width 160. Margins wider than the rect give a negative width.
				Rect localRect = base.UITransform.LocalRect;
				return new Rect(
					localRect.x + this.textMargins.Left,
					localRect.y + this.textMargins.Top,
					localRect.width - this.textMargins.Left - this.textMargins.Right,
					localRect.height - this.textMargins.Top - this.textMargins.Bottom);
			}
		}

		/// <summary>
		/// Gets or sets the text alignment.
		/// </summary>
		private Alignment TextAlignment
		{
			get
			{
				return this.textAlignment;
			}

			set
			{
				if (this.textAlignment != value)
				{
					this.textAlignment = value;
					if (base.Loaded)
					{
						this.processedText.Alignment = this.textAlignment;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the rendering mode.
		/// </summary>
		/// <value>The rendering mode.</value>
		private FontRenderingMode TextRenderingMode
		{
			get
			{
				return this.textRenderingMode;
			}

			set
			{
				if (this.textRenderingMode != value)
				{
					this.textRenderingMode = value;
					if (base.Loaded)
					{
						this.processedText.WantedRenderingMode = this.textRenderingMode;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the force caps.
		/// </summary>
		/// <value>The force caps.</value>
		private bool ForceCaps
		{
			get
			{
				return this.forceCaps;
			}

			set
			{
				if (this.forceCaps != value)
				{
					this.forceCaps = value;
					if (base.Loaded)
					{
						this.processedText.ForceCaps = this.forceCaps;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the inter letter additional spacing.
		/// </summary>
		/// <value>The inter letter additional spacing.</value>
		private int InterLetterAdditionalSpacing
		{
			get
			{
				return this.interLetterAdditionalSpacing;
			}

			set
			{
				if (this.interLetterAdditionalSpacing != value)
				{
					this.interLetterAdditionalSpacing = value;
					if (base.Loaded)
					{
						this.processedText.InterLetterAdditionalSpacing = this.interLetterAdditionalSpacing;
					}
				}
			}
		}

		/// <summary>
		/// Called when resolution is changed.
		/// </summary>
		/// <param name="oldWidth">Old width.</param>
		/// <param name="oldHeight">Old height.</param>
		/// <param name="newWidth">New width.</param>
		/// <param name="newHeight">New height.</param>
		public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
		{
			if (base.Loaded)
			{
				// Lets the text re-measure against the new screen size, since the font size is
				// given at 100% UI scaling.
				this.processedText.OnPositioningContextChanged();
			}
		}

		/// <summary>
		/// Used to load internal state.
		/// </summary>
		protected override void Load()
		{
			// The main fullscreen view must be loaded first, because CreateNewProcessedText passes
			// it to the new ProcessedText as its positioning context.
			UIHierarchyManager.Instance.MainFullscreenView.LoadIfNecessary();
			base.Load();
			// Created after base.Load so that base.UITransform and its LocalToGlobalMatrix are
			// ready; until this runs, every setter only stores its field and the values are picked
			// up here.
			this.processedText = this.CreateNewProcessedText();
		}

		/// <summary>
		/// Called when removed from the hierarchy.
		/// </summary>
		protected override void Unload()
		{
			// Dropped before base.Unload; every other access is guarded by base.Loaded, so nothing
			// touches the null reference afterwards.
			this.processedText = null;
			base.Unload();
		}

		/// <summary>
		/// Called when a serialized value of this instance is changed.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();
			if (!base.Loaded)
			{
				return;
			}

			// The gradient buffer is invalidated so edits to the referenced gradient show without
			// reassigning it.
			this.BackgroundGradient?.InvalidateBufferContent();
			// Rebuilt rather than patched because any serialized field may have changed in the
			// inspector; the fresh instance reads them all at once.
			this.processedText = this.CreateNewProcessedText();
		}

		/// <summary>
		/// Called when a change occurs on global transform.
		/// </summary>
		protected sealed override void OnTransformGlobalPositionChanged()
		{
			if (base.Loaded)
			{
				// processedText keeps its own copy of the local-to-global matrix, so moves must be
				// forwarded or the label stays behind.
				this.processedText.UpdateLocalToGlobalMatrix(base.UITransform.LocalToGlobalMatrix);
			}
		}

		/// <summary>
		/// Called when the local rect has been modified.
		/// </summary>
		protected sealed override void OnTransformLocalRectChanged()
		{
			if (base.Loaded)
			{
				// The background follows the rect directly in Render, but the text rect is cached
				// in processedText and must be pushed on every rect change.
				this.processedText.UnscaledLocalRect = this.LocalRectWithMargins;
			}
		}

		/// <summary>
		/// Request the primitives to be drawn with the specified drawer.
		/// </summary>
		/// <param name="drawer">A primitive drawer.</param>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			// The background is always drawn over the full rect, without margins; only the label
			// honours them.
			Rect localRect = base.UITransform.LocalRect;
			drawer.Rect(
					ref base.UITransform.MatrixAtomId,
					ref localRect,
					StaticString.Empty,
					UITexture.White,
					ref AffineTransform2d.Identity,
					ref this.backgroundColor,
					this.BackgroundGradient);
			// An empty text draws only the bar. The check uses the raw text, so a key that
			// localizes to an empty string still goes to the drawer.
			if (!string.IsNullOrEmpty(this.text))
			{
				drawer.Label(this.textMaterial.Id, this.processedText);
			}
		}

		/// <summary>
		/// Load the styles of this widget.
		/// </summary>
		/// <param name="receiver">A mutators receiver.</param>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			// Each registration lets style sheets read and write one property through the matching
			// setter in Mutators, so style changes take the same Loaded-guarded path as code
			// changes.
			receiver.Add<HorizontalTextSeparator, Color>(Mutators.BackgroundColor);
			receiver.Add<HorizontalTextSeparator>(Mutators.BackgroundGradient);
			receiver.Add<HorizontalTextSeparator>(Mutators.FontFamily);
			receiver.Add<HorizontalTextSeparator, FontFace>(Mutators.FontFace);
			receiver.Add<HorizontalTextSeparator, uint>(Mutators.FontSize);
			receiver.Add<HorizontalTextSeparator, Color>(Mutators.TextColor);
			// Alignment is split into two int items so a style can set one axis and keep the
			// other.
			receiver.Add<HorizontalTextSeparator, int>(Mutators.HorizontalAlignment);
			receiver.Add<HorizontalTextSeparator, int>(Mutators.VerticalAlignment);
			receiver.Add<HorizontalTextSeparator, float>(Mutators.TextHorizontalMarginLeft);
			receiver.Add<HorizontalTextSeparator, float>(Mutators.TextHorizontalMarginRight);
			receiver.Add<HorizontalTextSeparator, FontRenderingMode>(Mutators.RenderingMode);
			receiver.Add<HorizontalTextSeparator, bool>(Mutators.ForceCaps);
			receiver.Add<HorizontalTextSeparator, int>(Mutators.InterLetterAdditionalSpacing);
		}

		/// <summary>
		/// Creates the new processed text.
		/// </summary>
		/// <returns>The new processed text.</returns>
		private ProcessedText CreateNewProcessedText()
		{
			// Single line only, with zoom correction on and fallback fonts off; glyphs missing
			// from the family are not substituted.
			return new ProcessedText(
				UIHierarchyManager.Instance.MainFullscreenView,
				base.UITransform.LocalToGlobalMatrix,
				this.LocalRectWithMargins,
				Utils.TextUtils.Localize(this.text, false),
				this.fontFamily,
				this.textFontFace,
				this.textFontSize,
				this.textColor,
				this.textRenderingMode,
				this.textAlignment,
				enableMathematicalZoomCorrection: true,
				supportMultilines: false,
				this.forceCaps,
				forceLigatureId: 0,
				convertToDecomposedCharacters: true,
				enableFallbackFonts: false,
				this.interLetterAdditionalSpacing);
		}

		/// <summary>
		/// Private mutator utilities.
		/// </summary>
		private static class Mutators
		{
			/// <summary>
			/// Mutator for the property backgroundColor.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, Color> BackgroundColor = new MutatorSet<HorizontalTextSeparator, Color>(
				StyleItemIdentifiers.BackgroundColor,
				t => t.backgroundColor,
				(t, x) => t.backgroundColor = x);

			/// <summary>
			/// Mutator for the property BackgroundGradient.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, UIGradient> BackgroundGradient = new MutatorSet<HorizontalTextSeparator, UIGradient>(
				StyleItemIdentifiers.BackgroundGradient,
				t => t.BackgroundGradient,
				(t, x) => t.BackgroundGradient = x);

			/// <summary>
			/// Mutator for the property FontFamily.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, FontFamily> FontFamily = new MutatorSet<HorizontalTextSeparator, FontFamily>(
				ItemIdentifiers.FontFamily,
				t => t.fontFamily,
				(t, x) => t.FontFamily = x);

			/// <summary>
			/// Mutator for the property FontFace.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, FontFace> FontFace = new MutatorSet<HorizontalTextSeparator, FontFace>(
				ItemIdentifiers.FontFace,
				t => t.textFontFace,
				(t, x) => t.FontFace = x);

			/// <summary>
			/// Mutator for the property FontSize.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, uint> FontSize = new MutatorSet<HorizontalTextSeparator, uint>(
				ItemIdentifiers.FontSize,
				t => t.textFontSize,
				(t, x) => t.FontSize = x);

			/// <summary>
			/// Mutator for the property TextColor.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, Color> TextColor = new MutatorSet<HorizontalTextSeparator, Color>(
				StyleItemIdentifiers.TextColor,
				t => t.textColor,
				(t, x) => t.TextColor = x);

			/// <summary>
			/// Mutator for the property Alignment.Horizontal.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, int> HorizontalAlignment = new MutatorSet<HorizontalTextSeparator, int>(
				ItemIdentifiers.HorizontalAlignment,
				t => (int)t.TextAlignment.Horizontal,
				(t, x) => t.TextAlignment = new Alignment((Cyrotor.UI.HorizontalAlignment)x, t.TextAlignment.Vertical));

			/// <summary>
			/// Mutator for the property Alignment.Vertical.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, int> VerticalAlignment = new MutatorSet<HorizontalTextSeparator, int>(
				ItemIdentifiers.VerticalAlignment,
				t => (int)t.TextAlignment.Vertical,
				(t, x) => t.TextAlignment = new Alignment(t.TextAlignment.Horizontal, (Cyrotor.UI.VerticalAlignment)x));

			/// <summary>
			/// Mutator for the property TextHorizontalMargin towards the left side.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, float> TextHorizontalMarginLeft = new MutatorSet<HorizontalTextSeparator, float>(
				StyleItemIdentifiers.TextHorizontalMarginLeft,
				t => t.TextHorizontalLeftMargin,
				(t, x) => t.TextHorizontalLeftMargin = x);

			/// <summary>
			/// Mutator for the property TextHorizontalMargin towards the right side.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, float> TextHorizontalMarginRight = new MutatorSet<HorizontalTextSeparator, float>(
				StyleItemIdentifiers.TextHorizontalMarginRight,
				t => t.TextHorizontalRightMargin,
				(t, x) => t.TextHorizontalRightMargin = x);

			/// <summary>
			/// Mutator for the property TextRenderingMode.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, FontRenderingMode> RenderingMode = new MutatorSet<HorizontalTextSeparator, FontRenderingMode>(
				ItemIdentifiers.RenderingMode,
				t => t.textRenderingMode,
				(t, x) => t.TextRenderingMode = x);

			/// <summary>
			/// Mutator for the property ForceCaps.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, bool> ForceCaps = new MutatorSet<HorizontalTextSeparator, bool>(
				ItemIdentifiers.ForceCaps,
				t => t.forceCaps,
				(t, x) => t.ForceCaps = x);

			/// <summary>
			/// Mutator for the property InterLetterAdditionalSpacing.
			/// </summary>
			public static readonly MutatorSet<HorizontalTextSeparator, int> InterLetterAdditionalSpacing = new MutatorSet<HorizontalTextSeparator, int>(
				ItemIdentifiers.InterLetterAdditionalSpacing,
				t => t.interLetterAdditionalSpacing,
				(t, x) => t.InterLetterAdditionalSpacing = x);
		}
	}
}
