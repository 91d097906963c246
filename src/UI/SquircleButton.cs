/*
 * A button widget whose text and icon texture, size and color properties read and write the
 * SquircleControlRenderer supplied by the base class. As an IUIResolutionDependent, it passes
 * resolution changes on to that renderer. A static method marked as a mutators provider hands the
 * renderer's style mutators, typed for SquircleButton, to a receiver. These cover shape, border,
 * highlight, icon, font and text settings. The attributes make Unity require a UITransform and run
 * the button in edit mode.
 */
using Cyrotor.Graphics.Text;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[RequireComponent(typeof(UITransform))]
	[ExecuteInEditMode]
	public class SquircleButton : UIButtonWidgetWithRenderer<SquircleControlRenderer>, IUIResolutionDependent
	{
		/// <summary>
		/// No value is stored on the button, so reads return whatever the renderer currently holds,
		/// including values set by styles.
		/// </summary>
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

		/// <summary>
		/// A single Vector2 sets icon width and height together, while styles reach them through
		/// the separate IconWidth and IconHeight mutators.
		/// </summary>
		public Vector2 IconWidthHeight
		{
			get
			{
				return base.WidgetRenderer.IconWidthHeight;
			}
			set
			{
				base.WidgetRenderer.IconWidthHeight = value;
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
		/// The four dimensions are dropped; the renderer's parameterless OnResolutionChanged is
		/// called instead.
		/// </summary>
		public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
		{
			base.WidgetRenderer.OnResolutionChanged();
		}

		/// <summary>
		/// Hands 21 mutators to the receiver. Besides the RoundToggle set, it adds the icon
		/// alignment, content margin, font, text color, letter spacing and corner radius entries.
		/// </summary>
		[Cyrotor.UI.Styles.Scene.MutatorsProvider]
		private static void LoadStyles(Cyrotor.UI.Styles.Scene.MutatorsReceiver receiver)
		{
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.BackgroundColor);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.BackgroundThickness);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.ButtonColor);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.BorderColor);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.BorderGradient);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.ButtonHighlightColor);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.ButtonHighlightGradient);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.BorderThickness);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.IconTexture);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.IconColor);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.IconWidth);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.IconHeight);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.IconAlignment);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.ContentMargin);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.FontFamily);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.FontFace);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.FontSize);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.TextColor);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.InterLetterAdditionalSpacing);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.CornerRadius);
			receiver.Add(SquircleControlRenderer.Mutators<SquircleButton>.ShapeMargin);
		}
	}
}
