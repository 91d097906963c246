/*
 * Draws a horizontal track with a sliding marker. An outer border squircle is drawn around the
 * widget's local rect, a filled background squircle sits inset by the border thickness, and a
 * circle blip is placed along the track by a 0 to 1 position. Three atom ids are allocated and
 * freed in pairs, and Render submits them. The rects are cached and rebuilt from the UITransform
 * on Load, OnValidate, size or position changes and visibility changes. The last three only
 * rebuild once the widget is loaded. Property setters, which the style mutators call, refresh only
 * the rects and atoms their value affects.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SeesawWidget : UIWidget
	{
		/// <summary>
		/// Each entry pairs a style identifier with a getter that reads the raw field and a setter
		/// that goes through the private property, so a styled value also rebuilds the matching
		/// atom.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<SeesawWidget, Color> OuterBorderColor = new MutatorSet<SeesawWidget, Color>(StyleItemIdentifiers.OuterBorderColor, (SeesawWidget t) => t.outerBorderColor, delegate(SeesawWidget t, Color v)
			{
				t.OuterBorderColor = v;
			});

			public static readonly MutatorSet<SeesawWidget, Color> BackgroundColor = new MutatorSet<SeesawWidget, Color>(StyleItemIdentifiers.BackgroundColor, (SeesawWidget t) => t.backgroundColor, delegate(SeesawWidget t, Color v)
			{
				t.BackgroundColor = v;
			});

			/// <summary>
			/// The blip entries build their own StaticString identifiers, while the border and
			/// background entries use the shared StyleItemIdentifiers.
			/// </summary>
			public static readonly MutatorSet<SeesawWidget, Color> BlipColor = new MutatorSet<SeesawWidget, Color>(new StaticString("Blip Color"), (SeesawWidget t) => t.blipColor, delegate(SeesawWidget t, Color v)
			{
				t.BlipColor = v;
			});

			public static readonly MutatorSet<SeesawWidget, float> BlipMargin = new MutatorSet<SeesawWidget, float>(new StaticString("Blip Margin"), (SeesawWidget t) => t.blipMargin, delegate(SeesawWidget t, float v)
			{
				t.BlipMargin = v;
			});

			public static readonly MutatorSet<SeesawWidget, float> BlipPosition = new MutatorSet<SeesawWidget, float>(new StaticString("Blip Position"), (SeesawWidget t) => t.blipPosition, delegate(SeesawWidget t, float v)
			{
				t.BlipPosition = v;
			});
		}

		[SerializeField]
		private Color outerBorderColor = Color.yellow;

		[SerializeField]
		private float outerBorderThickness = 1f;

		[SerializeField]
		private Color backgroundColor = Color.blue;

		[SerializeField]
		private Color blipColor = Color.yellow;

		[SerializeField]
		private float blipMargin;

		/// <summary>
		/// 0 puts the blip at the left end of the track and 1 at the right end. Range only limits
		/// the inspector; the BlipPosition setter clamps values set from code or styles.
		/// </summary>
		[SerializeField]
		[Range(0f, 1f)]
		private float blipPosition;

		/// <summary>
		/// Each id stays Invalid until AllocateAtoms runs, and Deallocate takes it by ref.
		/// </summary>
		private UIAtomId outerBorderSquircleId = UIAtomId.Invalid;

		private UIAtomId backgroundSquircleId = UIAtomId.Invalid;

		private UIAtomId blipCircleId = UIAtomId.Invalid;

		/// <summary>
		/// These rects are cached in the transform's local space and are read by the Setup methods;
		/// ComputeRectsAndSetupAllAtoms must fill them before any atom is set up.
		/// </summary>
		private Rect outerBorderRect = Rect.zero;

		private Rect backgroundRect = Rect.zero;

		private Rect blipRect = Rect.zero;

		private Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				// A color change leaves the geometry alone, so only this atom's data is rewritten.
				SetupBackgroundAtom();
			}
		}

		private Color OuterBorderColor
		{
			get
			{
				return outerBorderColor;
			}
			set
			{
				outerBorderColor = value;
				SetupOuterBorderAtom();
			}
		}

		private float OuterBorderThickness
		{
			get
			{
				return outerBorderThickness;
			}
			set
			{
				outerBorderThickness = value;
				// Thickness changes the inset of the background rect, and the blip rect is derived
				// from it, so every rect and atom is rebuilt.
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private Color BlipColor
		{
			get
			{
				return blipColor;
			}
			set
			{
				blipColor = value;
				SetupBlipAtom();
			}
		}

		private float BlipMargin
		{
			get
			{
				return blipMargin;
			}
			set
			{
				blipMargin = value;
				// Margin changes both the blip's size and its position, so the rect is recomputed
				// before the atom reads it.
				ComputeBlipRect();
				SetupBlipAtom();
			}
		}

		private float BlipPosition
		{
			get
			{
				return blipPosition;
			}
			set
			{
				// For example, 1.5 becomes 1 and -0.2 becomes 0, which keeps the blip inside the
				// track.
				blipPosition = Mathf.Clamp01(value);
				ComputeBlipRect();
				SetupBlipAtom();
			}
		}

		/// <summary>
		/// Half the transform's height gives fully rounded ends. A 20-high widget gets radius 10 on
		/// all four corners, and the inset background reuses the same value.
		/// </summary>
		private float CornerRadiuses
		{
			get
			{
				return base.UITransform.Height * 0.5f;
			}
		}

		/// <summary>
		/// Submits the three atoms in the order border, background, blip.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			drawer.Squircle(ref outerBorderSquircleId);
			drawer.Squircle(ref backgroundSquircleId);
			drawer.Circle(ref blipCircleId);
		}

		protected override void AllocateAtoms()
		{
			// The two squircles and the circle come from separate typed containers, and
			// DeallocateAtoms must free each id from the container it came from.
			outerBorderSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			backgroundSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			blipCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
		}

		protected override void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref outerBorderSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref backgroundSquircleId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref blipCircleId);
		}

		protected override void Load()
		{
			base.Load();
			// Base.Load runs first, then all rects and atoms are built from the current transform.
			ComputeRectsAndSetupAllAtoms();
		}

		protected override void Unload()
		{
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			// Before loading, the rebuild is skipped; Load performs it anyway.
			if (base.Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		protected override void OnTransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
		{
			if (base.Loaded)
			{
				// The rebuild happens on any position or size change, whichever flag is set.
				ComputeRectsAndSetupAllAtoms();
			}
		}

		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			if (base.Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add(Mutators.OuterBorderColor);
			receiver.Add(Mutators.BackgroundColor);
			receiver.Add(Mutators.BlipColor);
			receiver.Add(Mutators.BlipMargin);
			receiver.Add(Mutators.BlipPosition);
		}

		private void ComputeRectsAndSetupAllAtoms()
		{
			// Example: a 100 by 20 local rect with thickness 1 gives a background rect 98 by 18,
			// inset by 1 on each side.
			outerBorderRect = base.UITransform.LocalRect;
			backgroundRect = outerBorderRect;
			backgroundRect.xMin += outerBorderThickness;
			backgroundRect.xMax -= outerBorderThickness;
			backgroundRect.yMin += outerBorderThickness;
			backgroundRect.yMax -= outerBorderThickness;
			ComputeBlipRect();
			SetupAllAtoms();
		}

		private void ComputeBlipRect()
		{
			// The blip is a square of side background height minus twice the margin, and it slides
			// between the left and right insets. Example: background x 1 to 99, height 18, margin
			// 2 gives size 14. x runs from 3 to 99-2-14=83, so position 0.5 puts the left edge at
			// 43.
			float blipSize = backgroundRect.height - blipMargin * 2f;
			float y = backgroundRect.y + blipMargin;
			float x = backgroundRect.xMin + blipMargin;
			float max = backgroundRect.xMax - blipMargin - blipSize;
			blipRect = new Rect(new Vector2(Mathf.Lerp(x, max, blipPosition), y), blipSize * Vector2.one);
		}

		private void SetupAllAtoms()
		{
			SetupBackgroundAtom();
			SetupOuterBorderAtom();
			SetupBlipAtom();
		}

		private void SetupBackgroundAtom()
		{
			// The background and the blip pass StrokeWidth -1, while the border passes its
			// thickness. Gradient and override ids are -1 here, and TransformId ties the atom to
			// the transform's matrix atom.
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = backgroundColor,
				CornerRadiuses = CornerRadiuses * Vector4.one,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				StrokeWidth = -1f,
				TransformId = base.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref backgroundSquircleId, ref data);
		}

		private void SetupOuterBorderAtom()
		{
			// Same layout as the background, but it uses the full outer rect and the border
			// thickness as its stroke width.
			UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
			{
				Color = outerBorderColor,
				CornerRadiuses = CornerRadiuses * Vector4.one,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = outerBorderRect,
				StrokeWidth = outerBorderThickness,
				TransformId = base.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref outerBorderSquircleId, ref data);
		}

		private void SetupBlipAtom()
		{
			// Circle data carries no corner radii; the blip's square rect sets its size.
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = blipColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = blipRect,
				StrokeWidth = -1f,
				TransformId = base.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref blipCircleId, ref data);
		}
	}
}
