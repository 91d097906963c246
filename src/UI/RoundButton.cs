/*
 * A round button whose icon texture, colour and size properties hold no state of their own and
 * simply forward to its `RoundControlRenderer`. `LoadStyles` registers that renderer's generic
 * mutators, instantiated for `RoundButton`, covering background, button, border and highlight
 * colours, gradients and thicknesses, shape margin, and icon texture, colour, width and height.
 * This lets scene styles drive the renderer directly.
 */
using Cyrotor.UI;
using Cyrotor.UI.Mutators;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[ExecuteInEditMode]
	[RequireComponent(typeof(UITransform))]
	public class RoundButton : UIButtonWidgetWithRenderer<RoundControlRenderer>
	{
		public UITexture Icon
		{
			get
			{
				return WidgetRenderer.IconTexture;
			}
			set
			{
				WidgetRenderer.IconTexture = value;
			}
		}

		public Color IconColor
		{
			get
			{
				return WidgetRenderer.IconColor;
			}
			set
			{
				WidgetRenderer.IconColor = value;
			}
		}

		/// <summary>
		/// The size is passed to the renderer as a single Vector2. Style mutators register width
		/// and height as separate items.
		/// </summary>
		public Vector2 IconWidthHeight
		{
			get
			{
				return WidgetRenderer.IconWidthHeight;
			}
			set
			{
				WidgetRenderer.IconWidthHeight = value;
			}
		}

		/// <summary>
		/// Each entry is the renderer's mutator closed over RoundButton, so style values are
		/// applied to this widget's renderer instance.
		/// </summary>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.BackgroundColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.BackgroundThickness);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.ButtonColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.ContentBrightColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.ContentBrightGradient);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.BorderColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.BorderGradient);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.BorderThickness);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.ButtonHighlightColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.ButtonHighlightGradient);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.BackgroundHighlightColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.BackgroundHighlightGradient);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.BackgroundHighlightThickness);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.ShapeMargin);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.IconTexture);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.IconColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.IconWidth);
			receiver.Add(RoundControlRenderer.Mutators<RoundButton>.IconHeight);
		}
	}
}
