/*
 * Style keys are bound to the properties of a RoundControlRenderer. Each static field pairs a
 * StyleItemIdentifiers key with a getter and a setter lambda that reach through the widget's
 * WidgetRenderer. A value pushed through a setter goes to the renderer's property setter, so it is
 * stored and the matching draw atoms are rebuilt. Color setters rebuild only their own atom.
 * Thickness, margin and icon-size setters recompute every rect and then rebuild all atoms.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	partial class RoundControlRenderer
	{
		/// <summary>
		/// The class is nested inside RoundControlRenderer so its lambdas can reach that class's
		/// private properties. The constraint guarantees that WidgetRenderer is a
		/// RoundControlRenderer. Static readonly fields belong to each closed generic type, so
		/// every TWidget gets its own set of MutatorSet instances.
		/// </summary>
		internal static class Mutators<TWidget> where TWidget : UIComponent, IUIWidgetWithRenderer<RoundControlRenderer>
		{
			/// <summary>
			/// Only the background atom is rebuilt. No rect changes, so the layout is left alone.
			/// </summary>
			internal static readonly MutatorSet<TWidget, UnityEngine.Color> BackgroundColor = new MutatorSet<TWidget, UnityEngine.Color>(StyleItemIdentifiers.BackgroundColor, (TWidget t) => t.WidgetRenderer.BackgroundColor, delegate(TWidget t, UnityEngine.Color value)
			{
				t.WidgetRenderer.BackgroundColor = value;
			});

			/// <summary>
			/// This setter recomputes every rect. Background thickness insets the button rect, and
			/// the icon rect is centered inside the button rect.
			/// </summary>
			internal static readonly MutatorSet<TWidget, float> BackgroundThickness = new MutatorSet<TWidget, float>(StyleItemIdentifiers.BackgroundThickness, (TWidget t) => t.WidgetRenderer.BackgroundThickness, delegate(TWidget t, float value)
			{
				t.WidgetRenderer.BackgroundThickness = value;
			});

			internal static readonly MutatorSet<TWidget, UnityEngine.Color> ButtonColor = new MutatorSet<TWidget, UnityEngine.Color>(StyleItemIdentifiers.ButtonColor, (TWidget t) => t.WidgetRenderer.ButtonColor, delegate(TWidget t, UnityEngine.Color value)
			{
				t.WidgetRenderer.ButtonColor = value;
			});

			/// <summary>
			/// The ContentBright keys map onto the renderer's ButtonTopBright members. That layer
			/// is filled over the button rect.
			/// </summary>
			internal static readonly MutatorSet<TWidget, UnityEngine.Color> ContentBrightColor = new MutatorSet<TWidget, UnityEngine.Color>(StyleItemIdentifiers.ContentBrightColor, (TWidget t) => t.WidgetRenderer.ButtonTopBrightColor, delegate(TWidget t, UnityEngine.Color value)
			{
				t.WidgetRenderer.ButtonTopBrightColor = value;
			});

			/// <summary>
			/// The renderer's gradient setters call InvalidateBufferContent on a non-null value
			/// before storing it. A null value is allowed and makes the atom's GradientId -1.
			/// </summary>
			internal static readonly MutatorSet<TWidget, UIGradient> ContentBrightGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.ContentBrightGradient, (TWidget t) => t.WidgetRenderer.ButtonTopBrightGradient, delegate(TWidget t, UIGradient value)
			{
				t.WidgetRenderer.ButtonTopBrightGradient = value;
			});

			internal static readonly MutatorSet<TWidget, UnityEngine.Color> BorderColor = new MutatorSet<TWidget, UnityEngine.Color>(StyleItemIdentifiers.BorderColor, (TWidget t) => t.WidgetRenderer.BorderColor, delegate(TWidget t, UnityEngine.Color value)
			{
				t.WidgetRenderer.BorderColor = value;
			});

			internal static readonly MutatorSet<TWidget, UIGradient> BorderGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.BorderGradient, (TWidget t) => t.WidgetRenderer.BorderGradient, delegate(TWidget t, UIGradient value)
			{
				t.WidgetRenderer.BorderGradient = value;
			});

			/// <summary>
			/// Border thickness is only the stroke width of the border ring, which is drawn on the
			/// button rect. Even so, the setter recomputes all rects.
			/// </summary>
			internal static readonly MutatorSet<TWidget, float> BorderThickness = new MutatorSet<TWidget, float>(StyleItemIdentifiers.BorderThickness, (TWidget t) => t.WidgetRenderer.BorderThickness, delegate(TWidget t, float value)
			{
				t.WidgetRenderer.BorderThickness = value;
			});

			internal static readonly MutatorSet<TWidget, UnityEngine.Color> ButtonHighlightColor = new MutatorSet<TWidget, UnityEngine.Color>(StyleItemIdentifiers.ButtonHighlightColor, (TWidget t) => t.WidgetRenderer.ButtonHighlightColor, delegate(TWidget t, UnityEngine.Color value)
			{
				t.WidgetRenderer.ButtonHighlightColor = value;
			});

			internal static readonly MutatorSet<TWidget, UIGradient> ButtonHighlightGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.ButtonHighlightGradient, (TWidget t) => t.WidgetRenderer.ButtonHighlightGradient, delegate(TWidget t, UIGradient value)
			{
				t.WidgetRenderer.ButtonHighlightGradient = value;
			});

			internal static readonly MutatorSet<TWidget, UnityEngine.Color> BackgroundHighlightColor = new MutatorSet<TWidget, UnityEngine.Color>(StyleItemIdentifiers.BackgroundHighlightColor, (TWidget t) => t.WidgetRenderer.BackgroundHighlightColor, delegate(TWidget t, UnityEngine.Color value)
			{
				t.WidgetRenderer.BackgroundHighlightColor = value;
			});

			internal static readonly MutatorSet<TWidget, UIGradient> BackgroundHighlightGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.BackgroundHighlightGradient, (TWidget t) => t.WidgetRenderer.BackgroundHighlightGradient, delegate(TWidget t, UIGradient value)
			{
				t.WidgetRenderer.BackgroundHighlightGradient = value;
			});

			/// <summary>
			/// This thickness is the gap between the margin-inset rect and the background rect, so
			/// changing it moves every inner layer.
			/// </summary>
			internal static readonly MutatorSet<TWidget, float> BackgroundHighlightThickness = new MutatorSet<TWidget, float>(StyleItemIdentifiers.BackgroundHighlightThickness, (TWidget t) => t.WidgetRenderer.BackgroundHighlightThickness, delegate(TWidget t, float value)
			{
				t.WidgetRenderer.BackgroundHighlightThickness = value;
			});

			/// <summary>
			/// ShapeMargin maps to Margin, the outermost inset taken from the widget's local rect.
			/// </summary>
			internal static readonly MutatorSet<TWidget, float> ShapeMargin = new MutatorSet<TWidget, float>(StyleItemIdentifiers.ShapeMargin, (TWidget t) => t.WidgetRenderer.Margin, delegate(TWidget t, float value)
			{
				t.WidgetRenderer.Margin = value;
			});

			/// <summary>
			/// Setting the texture rebuilds only the icon atom, which also re-resolves the icon
			/// material and requests the texture.
			/// </summary>
			internal static readonly MutatorSet<TWidget, UITexture> IconTexture = new MutatorSet<TWidget, UITexture>(StyleItemIdentifiers.IconTexture, (TWidget t) => t.WidgetRenderer.IconTexture, delegate(TWidget t, UITexture value)
			{
				t.WidgetRenderer.IconTexture = value;
			});

			internal static readonly MutatorSet<TWidget, UnityEngine.Color> IconColor = new MutatorSet<TWidget, UnityEngine.Color>(StyleItemIdentifiers.IconColor, (TWidget t) => t.WidgetRenderer.IconColor, delegate(TWidget t, UnityEngine.Color value)
			{
				t.WidgetRenderer.IconColor = value;
			});

			/// <summary>
			/// IconWidth and IconHeight each write one component of the renderer's iconWidthHeight
			/// and then recompute all rects.
			/// </summary>
			internal static readonly MutatorSet<TWidget, float> IconWidth = new MutatorSet<TWidget, float>(StyleItemIdentifiers.IconWidth, (TWidget t) => t.WidgetRenderer.IconWidth, delegate(TWidget t, float value)
			{
				t.WidgetRenderer.IconWidth = value;
			});

			internal static readonly MutatorSet<TWidget, float> IconHeight = new MutatorSet<TWidget, float>(StyleItemIdentifiers.IconHeight, (TWidget t) => t.WidgetRenderer.IconHeight, delegate(TWidget t, float value)
			{
				t.WidgetRenderer.IconHeight = value;
			});
		}
	}
}
