/*
 * A button that draws two borders. It has the same text and icon forwarding as SquircleButton, and
 * it adds the button gradient and the inner border's color and gradient. All of these are stored
 * in its SquircleControlWithAdditionalBorderRenderer, not on the widget. Resolution changes from
 * IUIResolutionDependent are passed to the renderer without the dimensions. A static method marked
 * as a mutators provider hands that renderer's style mutators, typed for this class, to a
 * receiver. Their entries name outer and inner border settings separately, rather than the single
 * border of SquircleButton. The attributes make Unity require a UITransform and run the widget in
 * edit mode.
 */
using Cyrotor.Graphics.Text;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[RequireComponent(typeof(UITransform))]
	[ExecuteInEditMode]
	public class SquircleButtonWithAdditionalBorder : UIButtonWidgetWithRenderer<SquircleControlWithAdditionalBorderRenderer>, IUIResolutionDependent
	{
		public string Text
		{
			get
			{
				return base.WidgetRenderer.Text;
			}
			set
			{
				base.WidgetRenderer.Text = value;
			}
		}

		/// <summary>
		/// This class exposes no icon-size property, so the IconWidth and IconHeight style entries
		/// below are how icon size gets set here.
		/// </summary>
		public UITexture Icon
		{
			get
			{
				return base.WidgetRenderer.IconTexture;
			}
			set
			{
				base.WidgetRenderer.IconTexture = value;
			}
		}

		public Color IconColor
		{
			get
			{
				return base.WidgetRenderer.IconColor;
			}
			set
			{
				base.WidgetRenderer.IconColor = value;
			}
		}

		/// <summary>
		/// Forwards to the renderer; a style applying the ButtonGradient mutator writes the same
		/// value, so the last writer wins.
		/// </summary>
		public UIGradient ButtonGradient
		{
			get
			{
				return base.WidgetRenderer.ButtonGradient;
			}
			set
			{
				base.WidgetRenderer.ButtonGradient = value;
			}
		}

		/// <summary>
		/// Only the inner border's color and gradient are exposed as properties. Outer border
		/// values and both thicknesses are set through the style mutators.
		/// </summary>
		public Color InnerBorderColor
		{
			get
			{
				return base.WidgetRenderer.InnerBorderColor;
			}
			set
			{
				base.WidgetRenderer.InnerBorderColor = value;
			}
		}

		public UIGradient InnerBorderGradient
		{
			get
			{
				return base.WidgetRenderer.InnerBorderGradient;
			}
			set
			{
				base.WidgetRenderer.InnerBorderGradient = value;
			}
		}

		/// <summary>
		/// The arguments are ignored, and the renderer is told only that the resolution changed.
		/// </summary>
		public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
		{
			base.WidgetRenderer.OnResolutionChanged();
		}

		/// <summary>
		/// Hands 25 mutators to the receiver. Compared with SquircleButton, a ButtonGradient entry
		/// is added, and the single BorderColor, BorderGradient and BorderThickness become separate
		/// OuterBorder and InnerBorder color, gradient and thickness entries.
		/// </summary>
		[Cyrotor.UI.Styles.Scene.MutatorsProvider]
		private static void LoadStyles(Cyrotor.UI.Styles.Scene.MutatorsReceiver receiver)
		{
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.BackgroundColor);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.BackgroundThickness);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.ButtonColor);
			// The button fill has both a color and a gradient entry, whereas SquircleButton
			// registers only ButtonColor.
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.ButtonGradient);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.OuterBorderColor);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.OuterBorderGradient);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.OuterBorderThickness);
			// The inner border entries here and the InnerBorderColor and InnerBorderGradient
			// properties above write the same renderer values.
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.InnerBorderColor);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.InnerBorderGradient);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.InnerBorderThickness);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.ButtonHighlightColor);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.ButtonHighlightGradient);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.IconTexture);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.IconColor);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.IconWidth);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.IconHeight);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.IconAlignment);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.ContentMargin);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.FontFamily);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.FontFace);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.FontSize);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.TextColor);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.InterLetterAdditionalSpacing);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.CornerRadius);
			receiver.Add(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleButtonWithAdditionalBorder>.ShapeMargin);
		}
	}
}
