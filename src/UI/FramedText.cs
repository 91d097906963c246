/*
 * Draws localized text inside a hollow rounded border, and can resize its own width to fit the
 * text. Serialized fields and style mutators feed a ProcessedText that is built on Load against
 * the main fullscreen view and rebuilt when the font, size or colour change. Transform callbacks
 * keep its matrix and rect current. When autoAdjustWidth is on, AdjustSizesIfNecessary measures
 * the text and writes the width back to the UITransform, which re-enters
 * OnTransformLocalRectChanged; a nesting counter keeps that bounded.
 */
using Cyrotor.Graphics.Text;
using Cyrotor.UI;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using Cyrotor.UI.Text;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[RequireComponent(typeof(UITransform))]
	[ExecuteInEditMode]
	public sealed class FramedText : UIWidget, IUIResolutionDependent
	{
		/// <summary>
		/// Width differences of 0.01 or less are ignored, so AdjustSizesIfNecessary does not
		/// rewrite the width, and raise another rect change, over rounding noise.
		/// </summary>
		private const float Epsilon = 1f / 100f;

		[HeaderAttribute("Border")]
		[SerializeField]
		private UITexture borderTexture = UITexture.None;

		[SerializeField]
		private Color borderColor = Color.white;

		[SerializeField]
		private float borderThickness = 1f;

		[SerializeField]
		private float cornerRadius = 2f;

		[HeaderAttribute("Text")]
		[SerializeField]
		private string text = string.Empty;

		[SerializeField]
		private FontFamily fontFamily;

		[SerializeField]
		private FontFace fontFace;

		[UIMaterialId(UIPrimitiveType.Label)]
		[SerializeField]
		private UIMaterialId textMaterial;

		[SerializeField]
		private uint fontSize = 20;

		[SerializeField]
		private Color textColor = Color.white;

		[SerializeField]
		private FontRenderingMode textRenderingMode;

		[SerializeField]
		private int interLetterAdditionalSpacing = 0;

		[SerializeField]
		private float horizontalMargins = 0;

		[System.NonSerialized]
		private float verticalMargins = 0;

		[SerializeField]
		private bool autoTruncate = false;

		[SerializeField]
		private bool autoAdjustWidth = false;

		/// <summary>
		/// When above 0 and autoAdjustWidth is on, this caps the fitted width and is also the width
		/// the text is measured against before fitting; 0 means no cap.
		/// </summary>
		[SerializeField]
		private float autoAdjustWidthMax = 0;

		/// <summary>
		/// Not serialized and never reassigned here, so the text is centred both ways.
		/// </summary>
		private Alignment textAlignment = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Middle);
		private ProcessedText processedText;
		/// <summary>
		/// Depth of AdjustSizesIfNecessary calls in progress; while nonzero,
		/// OnTransformLocalRectChanged does not start another adjustment.
		/// </summary>
		private int nestedCallsToAdjustSizes = 0;

		public string Text
		{
			get => this.text;
			set
			{
				this.text = value;
				// Before loading there is no processed text, so the raw string is only stored and
				// is localized when Load builds the processed text.
				if (this.Loaded)
				{
					this.processedText.RawText = Utils.TextUtils.Localize(this.text);
					this.AdjustSizesIfNecessary();
				}
			}
		}
		private UITexture BorderTexture
		{
			get => this.borderTexture;
			set
			{
				this.borderTexture = value;
			}
		}
		/// <summary>
		/// Render draws the label only when this is true, so a font size of 0 hides the text even
		/// when the string is set.
		/// </summary>
		private bool HasText => !string.IsNullOrEmpty(this.text) && this.fontSize != 0;

		public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
		{
			if (Loaded)
			{
				this.processedText.OnPositioningContextChanged();
			}
		}
		/// <summary>
		/// The main fullscreen view is loaded first because CreateNewProcessedText passes it to the
		/// ProcessedText constructor.
		/// </summary>
		protected override void Load()
		{
			((UIBehaviour)UIHierarchyManager.Instance.MainFullscreenView).LoadIfNecessary();
			base.Load();
			this.processedText = this.CreateNewProcessedText();
		}
		protected override void Unload()
		{
			this.processedText = null;
			base.Unload();
		}
		protected override void OnValidate()
		{
			base.OnValidate();
			this.RebuildProcessedTextIfLoaded();
		}

		/// <summary>
		/// Rebuilds the processed text from the fields and adjusts the sizes, once loaded.
		/// </summary>
		private void RebuildProcessedTextIfLoaded()
		{
			if (!this.Loaded) { return; }
			this.processedText = this.CreateNewProcessedText();
			this.AdjustSizesIfNecessary();
		}

		protected sealed override void OnTransformGlobalPositionChanged()
		{
			if (Loaded)
			{
				// Only the matrix changes here; a move needs no new text rect.
				this.processedText.UpdateLocalToGlobalMatrix(UITransform.LocalToGlobalMatrix);
			}
		}
		protected sealed override void OnTransformLocalRectChanged()
		{
			if (Loaded)
			{
				this.processedText.UnscaledLocalRect = this.GetLocalRectWithMargins();
				// The width write made inside AdjustSizesIfNecessary lands here; the counter check
				// stops it from recursing, and that method resets the rect itself afterwards.
				if (this.nestedCallsToAdjustSizes == 0)
				{
					this.AdjustSizesIfNecessary();
				}
			}
		}

		protected override void Render(UIPrimitiveDrawer drawer)
		{
			UITransform transform = this.UITransform;
			if (this.HasText)
			{
				drawer.Label(this.textMaterial.Id, this.processedText);
			}
			Rect localRect = transform.LocalRect;
			// The border is queued after the label, over the full local rect without margins, with
			// one radius for all four corners.
			drawer.Squircle(ref transform.MatrixAtomId, ref localRect, cornerRadius, cornerRadius, cornerRadius, cornerRadius, FillMode.Hollow, this.borderThickness, borderTexture: this.borderTexture, color: ref this.borderColor);
		}

		/// <summary>
		/// Registers each style mutator with the receiver for FramedText.
		/// </summary>
		[MutatorsProviderAttribute]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add<FramedText, UITexture>(Mutators.BorderTexture);
			receiver.Add<FramedText, Color>(Mutators.BorderColor);
			receiver.Add<FramedText, float>(Mutators.BorderThickness);
			receiver.Add<FramedText, float>(Mutators.CornerRadius);
			receiver.Add<FramedText>(Mutators.FontFamily);
			receiver.Add<FramedText, FontFace>(Mutators.FontFace);
			receiver.Add<FramedText, uint>(Mutators.FontSize);
			receiver.Add<FramedText, int>(Mutators.InterLetterAdditionalSpacing);
			receiver.Add<FramedText, Color>(Mutators.TextColor);
		}

		private ProcessedText CreateNewProcessedText()
		{
			return new ProcessedText(UIHierarchyManager.Instance.MainFullscreenView, UITransform.LocalToGlobalMatrix, this.GetLocalRectWithMargins(), Utils.TextUtils.Localize(this.text), this.fontFamily, this.fontFace, this.fontSize, this.textColor, this.textRenderingMode, this.textAlignment, autoTruncate: this.autoTruncate, spaceInterLetter: (float)this.interLetterAdditionalSpacing);
		}
		/// <summary>
		/// Does nothing unless autoAdjustWidth is set. The text is measured against the margined
		/// rect, with its width capped at autoAdjustWidthMax, and the new width is that text width
		/// plus both margins, clamped to the cap. For example, text 80 wide with margins of 10
		/// needs 100, and with a cap of 90 the width becomes 90.
		/// </summary>
		private void AdjustSizesIfNecessary()
		{
			if (!autoAdjustWidth)
			{
				return;
			}
			this.processedText.UnscaledLocalRect = this.GetLocalRectWithMargins();
			this.nestedCallsToAdjustSizes++;
			const int maxNestedCalls = 3;
			// Past three nested calls it skips resizing and logs a warning; the counter is
			// decremented on both paths, so it always returns to its entry value.
			if (this.nestedCallsToAdjustSizes <= maxNestedCalls)
			{
				float textWidthNeeded = this.processedText.ComputeWidth() + this.horizontalMargins * 2;
				if (autoAdjustWidthMax > 0 && textWidthNeeded > autoAdjustWidthMax)
				{
					textWidthNeeded = autoAdjustWidthMax;
				}
				if (Mathf.Abs(this.UITransform.Width - textWidthNeeded) > FramedText.Epsilon)
				{
					this.UITransform.Width = textWidthNeeded;
				}
				// Passing false uses the width just set, so the text is placed in the final rect
				// rather than the capped rect it was measured in.
				this.processedText.UnscaledLocalRect = this.GetLocalRectWithMargins(false);
				this.processedText.OnPositioningContextChanged();
			}
			else
			{
				Diagnostics.LogWarning("Detected infinite loop while calling AdjustSizesIfNecessary on '{0}'", this);
			}
			this.nestedCallsToAdjustSizes--;
		}
		/// <summary>
		/// Insets the rect by the margins on each side: a 200x40 rect at (0,0) with
		/// horizontalMargins 8 gives (8, 0, 184, 40). When the flag is set, autoAdjustWidth is on
		/// and the cap is positive, the width is replaced by the cap before the inset.
		/// </summary>
		private Rect GetLocalRectWithMargins(bool useAutoAdjustWidthMax = true)
		{
			Rect localRect = this.UITransform.LocalRect;
			if (autoAdjustWidth && (autoAdjustWidthMax > 0) && useAutoAdjustWidthMax)
			{
				localRect.width = autoAdjustWidthMax;
			}
			return new Rect(localRect.x + this.horizontalMargins, localRect.y + this.verticalMargins,
				localRect.width - this.horizontalMargins * 2, localRect.height - this.verticalMargins * 2);
		}

		/// <summary>
		/// Style setters write the fields directly. The font, size, colour and spacing setters also
		/// update the processed text.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<FramedText, UITexture> BorderTexture = new MutatorSet<FramedText, UITexture>(StyleItemIdentifiers.BorderTexture, (FramedText t) => t.BorderTexture, delegate (FramedText t, UITexture x)
			{
				t.BorderTexture = x;
			});

			public static readonly MutatorSet<FramedText, Color> BorderColor = new MutatorSet<FramedText, Color>(StyleItemIdentifiers.BorderColor, (FramedText t) => t.borderColor, delegate (FramedText t, Color x)
			{
				t.borderColor = x;
			});

			public static readonly MutatorSet<FramedText, float> BorderThickness = new MutatorSet<FramedText, float>(StyleItemIdentifiers.BorderThickness, (FramedText t) => t.borderThickness, delegate (FramedText t, float x)
			{
				t.borderThickness = x;
			});

			public static readonly MutatorSet<FramedText, float> CornerRadius = new MutatorSet<FramedText, float>(StyleItemIdentifiers.CornerRadius, (FramedText t) => t.cornerRadius, delegate (FramedText t, float x)
			{
				t.cornerRadius = x;
			});

			public static readonly MutatorSet<FramedText, FontFamily> FontFamily = new MutatorSet<FramedText, FontFamily>(ItemIdentifiers.FontFamily, (FramedText t) => t.fontFamily, delegate (FramedText t, FontFamily x)
			{
				t.fontFamily = x;
				t.RebuildProcessedTextIfLoaded();
			});

			public static readonly MutatorSet<FramedText, FontFace> FontFace = new MutatorSet<FramedText, FontFace>(ItemIdentifiers.FontFace, (FramedText t) => t.fontFace, delegate (FramedText t, FontFace x)
			{
				t.fontFace = x;
				t.RebuildProcessedTextIfLoaded();
			});

			public static readonly MutatorSet<FramedText, uint> FontSize = new MutatorSet<FramedText, uint>(ItemIdentifiers.FontSize, (FramedText t) => t.fontSize, delegate (FramedText t, uint x)
			{
				t.fontSize = x;
				t.RebuildProcessedTextIfLoaded();
			});

			public static readonly MutatorSet<FramedText, int> InterLetterAdditionalSpacing = new MutatorSet<FramedText, int>(ItemIdentifiers.InterLetterAdditionalSpacing, (FramedText t) => t.interLetterAdditionalSpacing, delegate (FramedText t, int x)
			{
				t.interLetterAdditionalSpacing = x;
				// Updates the existing processed text in place instead of rebuilding it.
				t.processedText.InterLetterAdditionalSpacing = x;
			});

			public static readonly MutatorSet<FramedText, Color> TextColor = new MutatorSet<FramedText, Color>(StyleItemIdentifiers.TextColor, (FramedText t) => t.textColor, delegate (FramedText t, Color x)
			{
				t.textColor = x;
				t.RebuildProcessedTextIfLoaded();
			});
		}
	}
}
