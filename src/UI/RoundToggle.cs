/*
 * A toggle widget that keeps no state of its own: its icon texture, color and size properties read
 * and write the RoundControlRenderer supplied by the base class. A static method marked as a
 * mutators provider hands the renderer's style mutators, typed for RoundToggle, to a receiver.
 * Those mutators let styles drive the renderer's colors, gradients, thicknesses, margin and icon
 * settings. The attributes make Unity add a UITransform alongside the toggle and run it in edit
 * mode as well.
 */
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[RequireComponent(typeof(UITransform))]
	[ExecuteInEditMode]
	public class RoundToggle : UIToggleWidgetWithRenderer<RoundControlRenderer>
	{
		/// <summary>
		/// Forwards straight to the renderer with no copy, so a value set here and one applied by a
		/// style mutator overwrite each other.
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

		/// <summary>
		/// Hands the receiver 18 renderer mutators, each typed for RoundToggle. The order of the
		/// Add calls is the only order the code defines.
		/// </summary>
		[Cyrotor.UI.Styles.Scene.MutatorsProvider]
		private static void LoadStyles(Cyrotor.UI.Styles.Scene.MutatorsReceiver receiver)
		{
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.BackgroundColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.BackgroundThickness);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.ButtonColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.ContentBrightColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.ContentBrightGradient);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.BorderColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.BorderGradient);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.BorderThickness);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.ButtonHighlightColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.ButtonHighlightGradient);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.BackgroundHighlightColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.BackgroundHighlightGradient);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.BackgroundHighlightThickness);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.ShapeMargin);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.IconTexture);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.IconColor);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.IconWidth);
			receiver.Add(RoundControlRenderer.Mutators<RoundToggle>.IconHeight);
		}
	}
}
