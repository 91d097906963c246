/*
 * Draws a horizontal rule split into a left and a right segment around a centred icon or text
 * label, and exposes its look to the style system through mutators. Load builds a ProcessedText
 * from the current fields. Transform, resolution and Title changes push updates into that text
 * object, and OnValidate rebuilds it. Each Render call first runs ComputeRects to lay out the
 * content box and both segments. It then draws the icon, or the text if there is no icon, followed
 * by the two segments, with the right one drawn mirrored.
 */
using Cyrotor.Graphics.Text;
using Cyrotor.UI;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[RequireComponent(typeof(UITransform))]
	[ExecuteInEditMode]
	public class HorizontalSeparator : UIWidget, IUIResolutionDependent
	{
		/// <summary>
		/// Each mutator pairs a style item identifier with a getter and setter for one field;
		/// LoadStyles registers them all with the style receiver.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<HorizontalSeparator, Color> SeparatorColor = new MutatorSet<HorizontalSeparator, Color>(Helpers.StyleItemIdentifiers.SeparatorColor, (HorizontalSeparator t) => t.separatorColor, delegate(HorizontalSeparator t, Color x)
			{
				t.separatorColor = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, UITexture> SeparatorTexture = new MutatorSet<HorizontalSeparator, UITexture>(Helpers.StyleItemIdentifiers.SeparatorTexture, (HorizontalSeparator t) => t.separatorTexture, delegate(HorizontalSeparator t, UITexture x)
			{
				t.separatorTexture = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, UIGradient> Gradient = new MutatorSet<HorizontalSeparator, UIGradient>(ItemIdentifiers.Gradient, (HorizontalSeparator t) => t.SeparatorGradient, delegate(HorizontalSeparator t, UIGradient x)
			{
				t.SeparatorGradient = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, float> SeparatorThickness = new MutatorSet<HorizontalSeparator, float>(Helpers.StyleItemIdentifiers.SeparatorThickness, (HorizontalSeparator t) => t.separatorThickness, delegate(HorizontalSeparator t, float x)
			{
				t.separatorThickness = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, Color> IconColor = new MutatorSet<HorizontalSeparator, Color>(Helpers.StyleItemIdentifiers.IconColor, (HorizontalSeparator t) => t.iconColor, delegate(HorizontalSeparator t, Color x)
			{
				t.iconColor = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, UITexture> IconTexture = new MutatorSet<HorizontalSeparator, UITexture>(Helpers.StyleItemIdentifiers.IconTexture, (HorizontalSeparator t) => t.icon, delegate(HorizontalSeparator t, UITexture x)
			{
				t.icon = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, UIMaterialId> IconMaterial = new MutatorSet<HorizontalSeparator, UIMaterialId>(Helpers.StyleItemIdentifiers.IconMaterial, (HorizontalSeparator t) => t.iconMaterial, delegate(HorizontalSeparator t, UIMaterialId x)
			{
				t.iconMaterial = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, FontFamily> FontFamily = new MutatorSet<HorizontalSeparator, FontFamily>(ItemIdentifiers.FontFamily, (HorizontalSeparator t) => t.fontFamily, delegate(HorizontalSeparator t, FontFamily x)
			{
				t.fontFamily = x;
				// processedText is null before Load and after Unload, so the value is then only
				// stored and gets picked up by CreateNewProcessedText on the next Load.
				if (t.processedText != null)
				{
					t.processedText.FontFamily = x;
				}
			});

			/// <summary>
			/// Goes through the TextColor property rather than the field, so a loaded text object
			/// gets the new default color too.
			/// </summary>
			public static readonly MutatorSet<HorizontalSeparator, Color> TextColor = new MutatorSet<HorizontalSeparator, Color>(Helpers.StyleItemIdentifiers.TextColor, (HorizontalSeparator t) => t.TextColor, delegate(HorizontalSeparator t, Color x)
			{
				t.TextColor = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, FontFace> FontFace = new MutatorSet<HorizontalSeparator, FontFace>(ItemIdentifiers.FontFace, (HorizontalSeparator t) => t.fontFace, delegate(HorizontalSeparator t, FontFace x)
			{
				t.fontFace = x;
				if (t.processedText != null)
				{
					t.processedText.DefaultFontFace = x;
				}
			});

			public static readonly MutatorSet<HorizontalSeparator, uint> FontSize = new MutatorSet<HorizontalSeparator, uint>(ItemIdentifiers.FontSize, (HorizontalSeparator t) => t.fontSize, delegate(HorizontalSeparator t, uint x)
			{
				t.fontSize = x;
				if (t.processedText != null)
				{
					t.processedText.UnscaledFontSize = x;
				}
			});

			/// <summary>
			/// This mutator, like ForceCaps and InterLetterAdditionalSpacing, only stores the
			/// field; an existing processedText keeps the old setting until Load or OnValidate
			/// rebuilds it.
			/// </summary>
			public static readonly MutatorSet<HorizontalSeparator, bool> UseAscent = new MutatorSet<HorizontalSeparator, bool>(ItemIdentifiers.UseAscent, (HorizontalSeparator t) => t.useAscent, delegate(HorizontalSeparator t, bool x)
			{
				t.useAscent = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, bool> ForceCaps = new MutatorSet<HorizontalSeparator, bool>(ItemIdentifiers.ForceCaps, (HorizontalSeparator t) => t.forceCaps, delegate(HorizontalSeparator t, bool x)
			{
				t.forceCaps = x;
			});

			public static readonly MutatorSet<HorizontalSeparator, int> InterLetterAdditionalSpacing = new MutatorSet<HorizontalSeparator, int>(ItemIdentifiers.InterLetterAdditionalSpacing, (HorizontalSeparator t) => t.interLetterAdditionalSpacing, delegate(HorizontalSeparator t, int x)
			{
				t.interLetterAdditionalSpacing = x;
			});

			/// <summary>
			/// Read on the next ComputeRects call, so no rebuild is needed.
			/// </summary>
			public static readonly MutatorSet<HorizontalSeparator, float> ContentMargin = new MutatorSet<HorizontalSeparator, float>(Helpers.StyleItemIdentifiers.ContentMargin, (HorizontalSeparator t) => t.contentMargin, delegate(HorizontalSeparator t, float x)
			{
				t.contentMargin = x;
			});
		}

		[SerializeField]
		[UIMaterialId(UIPrimitiveType.Rectangle)]
		private UIMaterialId iconMaterial;

		[SerializeField]
		private FontFamily fontFamily;

		[SerializeField]
		private FontFace fontFace;

		[SerializeField]
		[UIMaterialId(UIPrimitiveType.Label)]
		private UIMaterialId textMaterial;

		[Header("Separators")]
		[SerializeField]
		private UITexture separatorTexture = UITexture.None;

		[SerializeField]
		private Color separatorColor = Color.white;

		/// <summary>
		/// Becomes the height of both separator segments, which are centred vertically in the rect.
		/// </summary>
		[SerializeField]
		private float separatorThickness = 2f;

		[SerializeField]
		private UIGradient.Reference separatorGradient;

		/// <summary>
		/// Gap left on each side between the icon or text and the neighbouring segment.
		/// </summary>
		[SerializeField]
		private float contentMargin = 8f;

		/// <summary>
		/// Applied only to the icon or text box, after the segments are placed, so the segments do
		/// not move with it.
		/// </summary>
		[SerializeField]
		private Vector2 contentOffset = Vector2.zero;

		[Header("Icon")]
		[SerializeField]
		private UITexture icon = UITexture.None;

		[SerializeField]
		private Color iconColor = Color.white;

		/// <summary>
		/// Used as-is for the icon box; the icon is not scaled to fit the rect.
		/// </summary>
		[SerializeField]
		[UIVector2("Width :", "Height :", 50f, 50f)]
		private Vector2 iconSize = new Vector2(20f, 20f);

		[SerializeField]
		private UIGradient.Reference iconGradient;

		[Header("Text")]
		[SerializeField]
		private string text = string.Empty;

		[SerializeField]
		private Color textColor = Color.white;

		[SerializeField]
		private uint fontSize = 20u;

		[SerializeField]
		private bool useAscent;

		[SerializeField]
		private bool forceCaps;

		[SerializeField]
		private int interLetterAdditionalSpacing;

		/// <summary>
		/// Fixed to centre/centre and not serialized, so styles and the inspector cannot change it.
		/// </summary>
		private Alignment textAlignment = new Alignment(HorizontalAlignment.Center, VerticalAlignment.Center);

		/// <summary>
		/// Created in Load and cleared in Unload; members that dereference it check base.Loaded
		/// first.
		/// </summary>
		private Cyrotor.UI.Text.ProcessedText processedText;

		public UITexture Icon
		{
			get
			{
				return icon;
			}
			set
			{
				icon = value;
			}
		}

		/// <summary>
		/// When not loaded, the new text is only stored and is localized later, when
		/// CreateNewProcessedText runs.
		/// </summary>
		public string Title
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				if (base.Loaded)
				{
					processedText.RawText = Utils.TextUtils.Localize(text, false);
				}
			}
		}

		private UITexture SeparatorTexture
		{
			get
			{
				return separatorTexture;
			}
			set
			{
				separatorTexture = value;
			}
		}

		private Color TextColor
		{
			get
			{
				return textColor;
			}
			set
			{
				textColor = value;
				if (processedText != null)
				{
					processedText.DefaultColor = value;
				}
			}
		}

		/// <summary>
		/// An icon takes precedence over text in both Render and ComputeRects, so text is ignored
		/// while an icon is defined.
		/// </summary>
		private bool HasIcon => icon.IsDefined;

		/// <summary>
		/// A zero font size counts as no text, the same as a null or empty string.
		/// </summary>
		private bool HasText
		{
			get
			{
				if (!string.IsNullOrEmpty(text))
				{
					return fontSize > 0;
				}
				return false;
			}
		}

		/// <summary>
		/// The incoming gradient has its buffer content invalidated before it is stored; a null
		/// value is stored without that step.
		/// </summary>
		private UIGradient SeparatorGradient
		{
			get
			{
				return separatorGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				separatorGradient.SetValue(value);
			}
		}

		private UIGradient IconGradient
		{
			get
			{
				return iconGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				iconGradient.SetValue(value);
			}
		}

		/// <summary>
		/// The sizes are not used; the text is only told to recompute its positioning.
		/// </summary>
		public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
		{
			if (base.Loaded)
			{
				processedText.OnPositioningContextChanged();
			}
		}

		protected override void Load()
		{
			// The fullscreen view must be loaded before CreateNewProcessedText passes it to the
			// ProcessedText constructor.
			UIHierarchyManager.Instance.MainFullscreenView.LoadIfNecessary();
			base.Load();
			processedText = CreateNewProcessedText();
		}

		protected override void Unload()
		{
			// The text object is dropped before the base unload, so later guarded calls see
			// base.Loaded false and skip it.
			processedText = null;
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			if (base.Loaded)
			{
				// Inspector edits can change fields whose mutators do not touch processedText, so
				// the text is rebuilt rather than patched.
				SeparatorGradient?.InvalidateBufferContent();
				IconGradient?.InvalidateBufferContent();
				processedText = CreateNewProcessedText();
			}
		}

		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add<HorizontalSeparator, Color>(Mutators.SeparatorColor);
			receiver.Add<HorizontalSeparator, UITexture>(Mutators.SeparatorTexture);
			receiver.Add<HorizontalSeparator>(Mutators.Gradient);
			receiver.Add<HorizontalSeparator, float>(Mutators.SeparatorThickness);
			receiver.Add<HorizontalSeparator, Color>(Mutators.IconColor);
			receiver.Add<HorizontalSeparator, UITexture>(Mutators.IconTexture);
			receiver.Add<HorizontalSeparator, UIMaterialId>(Mutators.IconMaterial);
			receiver.Add<HorizontalSeparator>(Mutators.FontFamily);
			receiver.Add<HorizontalSeparator, Color>(Mutators.TextColor);
			receiver.Add<HorizontalSeparator, FontFace>(Mutators.FontFace);
			receiver.Add<HorizontalSeparator, uint>(Mutators.FontSize);
			receiver.Add<HorizontalSeparator, bool>(Mutators.UseAscent);
			receiver.Add<HorizontalSeparator, bool>(Mutators.ForceCaps);
			receiver.Add<HorizontalSeparator, int>(Mutators.InterLetterAdditionalSpacing);
			receiver.Add<HorizontalSeparator, float>(Mutators.ContentMargin);
		}

		/// <summary>
		/// Keeps the text's matrix in step with the transform; the rects drawn by Render read the
		/// transform directly.
		/// </summary>
		protected sealed override void OnTransformGlobalPositionChanged()
		{
			if (base.Loaded)
			{
				processedText.UpdateLocalToGlobalMatrix(UITransform.LocalToGlobalMatrix);
			}
		}

		protected sealed override void OnTransformLocalRectChanged()
		{
			if (base.Loaded)
			{
				processedText.UnscaledLocalRect = UITransform.LocalRect;
			}
		}

		private Cyrotor.UI.Text.ProcessedText CreateNewProcessedText()
		{
			// Localizes the raw text and passes fixed options: normal rendering, centre alignment,
			// no kerning and no forced character wrap.
			return new Cyrotor.UI.Text.ProcessedText(UIHierarchyManager.Instance.MainFullscreenView, UITransform.LocalToGlobalMatrix, UITransform.LocalRect, Utils.TextUtils.Localize(text, false), fontFamily, fontFace, fontSize, TextColor, FontRenderingMode.Normal, textAlignment, useAscent, sacrificeGlyphSideBearings: false, forceCaps, 0u, kerningEnabled: false, forceCharacterWrap: false, interLetterAdditionalSpacing);
		}

		protected override void Render(UIPrimitiveDrawer drawer)
		{
			UITransform uITransform = UITransform;
			// Scales x by -1, so the right segment's texture is drawn mirrored relative to the
			// left one.
			AffineTransform2d transform = new AffineTransform2d(Vector2.zero, 0f, new Vector2(-1f, 1f));
			ComputeRects(out var leftSeparatorRect, out var rightSeparatorRect, out var iconOrTextRect);
			if (HasIcon)
			{
				// The icon is drawn with identity texture transform and the icon gradient; when
				// there is neither an icon nor text, only the two segments are drawn.
				drawer.Rect(ref uITransform.MatrixAtomId, ref iconOrTextRect, iconMaterial.Id, icon, ref AffineTransform2d.Identity, ref iconColor, IconGradient, UIBlendType.Default);
			}
			else if (HasText)
			{
				drawer.Label(textMaterial.Id, processedText, UIBlendType.Default);
			}
			// The separator segments use an empty material id, unlike the icon and text, which use
			// their configured materials.
			drawer.Rect(ref uITransform.MatrixAtomId, ref leftSeparatorRect, StaticString.Empty, separatorTexture, ref AffineTransform2d.Identity, ref separatorColor, SeparatorGradient, UIBlendType.Default);
			drawer.Rect(ref uITransform.MatrixAtomId, ref rightSeparatorRect, StaticString.Empty, separatorTexture, ref transform, ref separatorColor, SeparatorGradient, UIBlendType.Default);
		}

		/// <summary>
		/// Worked example: a rect at 0,0 of 200x30 with a 20x20 icon and margin 8 gives an icon box
		/// at x 90, y 5, a left segment at x 0 of width 82, and a right segment at x 118 of width
		/// 82, both at y 14 when the thickness is 2.
		/// </summary>
		private void ComputeRects(out Rect leftSeparatorRect, out Rect rightSeparatorRect, out Rect iconOrTextRect)
		{
			Rect localRect = UITransform.LocalRect;
			// With neither an icon nor text the box stays 0x0, so the segments are split around a
			// central gap of twice contentMargin.
			iconOrTextRect = new Rect(localRect.x, localRect.y, 0f, 0f);
			if (HasIcon)
			{
				iconOrTextRect.width = iconSize.x;
				iconOrTextRect.height = iconSize.y;
			}
			else if (HasText)
			{
				iconOrTextRect.width = processedText.ComputeWidth();
				iconOrTextRect.height = processedText.ComputeHeight();
			}
			// Horizontal centring is not rounded, so the box can land on a fractional x.
			iconOrTextRect.x = localRect.x + (localRect.width / 2f - iconOrTextRect.width / 2f);
			leftSeparatorRect = (rightSeparatorRect = localRect);
			// Each segment gets half of whatever width is left after the content and both margins;
			// when those exceed the rect width, the result is negative.
			leftSeparatorRect.width = (localRect.width - iconOrTextRect.width - contentMargin * 2f) / 2f;
			rightSeparatorRect.width = leftSeparatorRect.width;
			leftSeparatorRect.height = (rightSeparatorRect.height = separatorThickness);
			leftSeparatorRect.x = iconOrTextRect.x - leftSeparatorRect.width - contentMargin;
			rightSeparatorRect.x = iconOrTextRect.x + iconOrTextRect.width + contentMargin;
			// Vertical positions are rounded to whole units, which keeps thin separators from
			// straddling two pixel rows.
			iconOrTextRect.y = localRect.y + Mathf.Round(localRect.height / 2f - iconOrTextRect.height / 2f);
			leftSeparatorRect.y = localRect.y + Mathf.Round(localRect.height / 2f - leftSeparatorRect.height / 2f);
			rightSeparatorRect.y = localRect.y + Mathf.Round(localRect.height / 2f - rightSeparatorRect.height / 2f);
			// The offset is added last, after the segment x positions have already been taken from
			// the unshifted box.
			iconOrTextRect.x += contentOffset.x;
			iconOrTextRect.y += contentOffset.y;
		}
	}
}
