/*
 * Draws a tab strip outline from UI atoms: a footer line on each side of the tabs along the rect's
 * yMax edge, a separator between neighbouring tabs, a bar on the yMin edge of each inner tab, and
 * a rounded-corner path around the outer side of the first and last tab.
 * ComputeRectsAndSetupAllAtoms derives every rect from the local rect and the serialized sizes,
 * rebuilds both paths and writes the rect atom data. It runs on load, and on inspector edits,
 * visibility changes and rect changes while loaded. AllocateAtoms and DeallocateAtoms handle the
 * rect atoms, while path atoms are freed and reallocated on every rebuild.
 */
using System;
using System.Runtime.CompilerServices;
using Cyrotor;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Binding;
using Cyrotor.UI.Colors;
using Cyrotor.UI.Flow;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mappers;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;

namespace Cyrotor.Mercury.UI
{
	public class TabsWidget : UIWidget
	{
		[Header("Extremities")]
		[SerializeField]
		private float cornerRadius = 10f;

		[SerializeField]
		private int segmentsCount = 12;

		/// <summary>
		/// At least 2 tabs, so numberOfTabs - 2 inner tabs and their bars never go negative.
		/// </summary>
		[SerializeField]
		[Range(2, 9)]
		private int numberOfTabs = 4;

		[SerializeField]
		private float widthPerTab = 192f;

		[SerializeField]
		private float thickness = 2f;

		private UIAtomId leftFooterRectId = UIAtomId.Invalid;

		private UIAtomId rightFooterRectId = UIAtomId.Invalid;

		/// <summary>
		/// One entry per curve of the left path followed by one per curve of the right path, each
		/// holding a curve atom and its block of segment atoms.
		/// </summary>
		private PerformanceList<UIPrimitiveDrawer.CurveAtomIds> pathsAtomIds;

		private PathBuilder leftExtremityPathBuilder;

		private PathBuilder rightExtremityPathBuilder;

		/// <summary>
		/// Sized numberOfTabs - 1 for separators and numberOfTabs - 2 for tops in AllocateAtoms.
		/// </summary>
		private UIAtomId[] separatorsRectId;

		private UIAtomId[] topsRectId;

		private Rect leftFooterRect;

		private Rect rightFooterRect;

		private Rect[] separatorsRect;

		private Rect[] topsRect;

		private Rect[] tabsRect;

		private void RenderPaths(UIPrimitiveDrawer drawer)
		{
			int count = pathsAtomIds.Count;
			for (int i = 0; i < count; i++)
			{
				drawer.Curve(ref pathsAtomIds.Data[i], UITexture.White, StaticString.Empty);
			}
		}

		private void BuildPaths()
		{
			// Atoms from the previous build are released first, since AllocatePathsAtoms allocates
			// fresh ones each time.
			DeallocatePathsAtoms();

			// Compute extremities
			ref Rect firstRect = ref tabsRect[0];
			Vector2 a = new Vector2(firstRect.xMin, firstRect.yMax);
			Vector2 b = new Vector2(firstRect.xMax, firstRect.yMin);

			// c is the first tab's (xMin, yMin) corner, with d and e cornerRadius away from it
			// along each edge. The path runs from a to d along the outer edge, curves around c to
			// e with both control points on the corner, then runs along the yMin edge to b.
			Vector2 c = new Vector2(a.x, b.y);
			Vector2 d = new Vector2(c.x, c.y + cornerRadius);
			Vector2 e = new Vector2(c.x + cornerRadius, c.y);

			//Left extremity
			leftExtremityPathBuilder.Clear();
			leftExtremityPathBuilder.Start(a);
			leftExtremityPathBuilder.AbsoluteLineTo(d);
			leftExtremityPathBuilder.AbsoluteBezierTo(c, c, e);
			leftExtremityPathBuilder.AbsoluteLineTo(b);
			leftExtremityPathBuilder.End();

			//Compute right extremities

			ref Rect lastRect = ref tabsRect[numberOfTabs - 1];
			Vector2 f = new Vector2(lastRect.xMax, lastRect.yMax);
			Vector2 g = new Vector2(lastRect.xMin, lastRect.yMin);

			// Mirror of the left side: h is the last tab's (xMax, yMin) corner and k steps inward
			// by cornerRadius.
			Vector2 h = new Vector2(lastRect.xMax, lastRect.yMin);
			Vector2 i = new Vector2(h.x, h.y + cornerRadius);
			Vector2 k = new Vector2(h.x - cornerRadius, h.y);

			//Right extremity
			rightExtremityPathBuilder.Clear();
			rightExtremityPathBuilder.Start(f);
			rightExtremityPathBuilder.AbsoluteLineTo(i);
			rightExtremityPathBuilder.AbsoluteBezierTo(h, h, k);
			rightExtremityPathBuilder.AbsoluteLineTo(g);
			rightExtremityPathBuilder.End();



			AllocatePathsAtoms();
		}

		private void AllocatePathsAtoms()
		{
			pathsAtomIds.Resize(leftExtremityPathBuilder.Curves.Count + rightExtremityPathBuilder.Curves.Count);

			// startIndex is shared, so the right path's curves are stored after all of the left
			// path's curves.
			int startIndex = 0;
			AllocatePathAtoms(leftExtremityPathBuilder, ref startIndex);
			AllocatePathAtoms(rightExtremityPathBuilder, ref startIndex);
		}

		private void AllocatePathAtoms(PathBuilder pathBuilder, ref int startIndex)
		{
			UITexture texture = UITexture.White;

			// At least one segment, so a zero or negative setting still splits each curve and the
			// division below never divides by 0.
			int numberOfSegments = Mathf.Max(segmentsCount, 1);

			for (int i = 0, count = pathBuilder.Curves.Count; i < count; i++)
			{
				Curve curve = pathBuilder.Curves[i];

				UIPrimitiveCurveData data = new UIPrimitiveCurveData
				{
					Type = curve.Type,
					Start = curve.Start,
					End = curve.End,
					Control0 = curve.Control0,
					Control1 = curve.Control1,
					Texcoords = new Vector4(texture.Coordinates.x, texture.Coordinates.y, texture.Coordinates.width, texture.Coordinates.height),
					Abscissas = new Vector2(curve.StartAbscissa, curve.EndAbscissa),
					TransformId = UITransform.MatrixAtomId.Index,
					GradientId = -1,
					Color = Color.white,
					Thickness = thickness
				};

				// Each curve gets its own curve atom plus a block of segment atoms that reference
				// it by index.
				UIAtomId curveId = UIAtomContainer<UIPrimitiveCurveData>.Allocate(ref data);
				pathsAtomIds.Data[startIndex].CurveId = curveId;

				UIPrimitiveCurveSegmentData segmentData = new UIPrimitiveCurveSegmentData { CurveId = curveId.Index };
				UIAtomId segmentsId = UIAtomContainer<UIPrimitiveCurveSegmentData>.Allocate(numberOfSegments);
				pathsAtomIds.Data[startIndex].SegmentsId = segmentsId;
				pathsAtomIds.Data[startIndex].SegmentCount = numberOfSegments;

				for (int j = 0; j < numberOfSegments; j++)
				{
					// Segment j covers the fraction j/n to (j+1)/n of the curve; with 12 segments,
					// segment 3 spans 0.25 to about 0.333.
					float segmentStart = (float)j / numberOfSegments;
					float segmentEnd = (float)(j + 1) / numberOfSegments;
					segmentData.PositionOnCurve.x = segmentStart;
					segmentData.PositionOnCurve.y = segmentEnd;

					UIAtomContainer<UIPrimitiveCurveSegmentData>.SetData(ref segmentsId, j, ref segmentData);
				}
				startIndex += 1;
			}
		}

		private void DeallocatePathsAtoms()
		{
			int count = pathsAtomIds.Count;
			for (int i = 0; i < count; i++)
			{
				UIAtomContainer<UIPrimitiveCurveData>.Deallocate(ref pathsAtomIds.Data[i].CurveId);
				UIAtomContainer<UIPrimitiveCurveSegmentData>.Deallocate(ref pathsAtomIds.Data[i].SegmentsId);
				pathsAtomIds.Data[i].SegmentCount = 0;
			}
			pathsAtomIds.Clear();
		}

		protected override void Render(UIPrimitiveDrawer drawer)
		{
			// Atom ids are valid only while loaded.
			if (!Loaded)
			{
				return;
			}

			drawer.Rect(ref leftFooterRectId);
			drawer.Rect(ref rightFooterRectId);

			for (int i = 0; i < numberOfTabs - 1; i++)
			{
				drawer.Rect(ref separatorsRectId[i]);
			}

			// Only inner tabs have bars; the outer edges of the first and last tab come from the
			// paths.
			for (int i = 0; i < numberOfTabs - 2; i++)
			{
				drawer.Rect(ref topsRectId[i]);
			}

			RenderPaths(drawer);
		}

		protected override void AllocateAtoms()
		{
			leftFooterRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			rightFooterRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();

			separatorsRectId = new UIAtomId[numberOfTabs - 1];
			for (int i = 0; i < numberOfTabs - 1; i++)
			{
				separatorsRectId[i] = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			}

			topsRectId = new UIAtomId[numberOfTabs - 2];
			for (int i = 0; i < numberOfTabs - 2; i++)
			{
				topsRectId[i] = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			}
		}

		protected override void DeallocateAtoms()
		{
			DeallocatePathsAtoms();

			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref leftFooterRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref rightFooterRectId);

			for (int i = 0; i < numberOfTabs - 1; i++)
			{
				UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref separatorsRectId[i]);
			}
			for (int i = 0; i < numberOfTabs - 2; i++)
			{
				UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref topsRectId[i]);
			}
		}

		protected override void Load()
		{
			base.Load();
			ComputeRectsAndSetupAllAtoms();
		}

		protected override void Unload()
		{
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();

			if (Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Reactivity changes leave the drawing unchanged.
		/// </summary>
		protected override void OnReactivityChanged(ref UIReactivityState reactivityState, bool instant)
		{
		}

		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			if (Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		protected sealed override void OnTransformLocalRectChanged()
		{
			if (Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private void ComputeRectsAndSetupAllAtoms()
		{
			Rect localRect = UITransform.LocalRect;
			int numberOfSeparator = numberOfTabs - 1;
			// Each footer takes half the width left after tabs and separators: width 1000 with 4
			// tabs of 192 and thickness 2 leaves 1000 - (768 + 6) = 226, so 113 per side.
			float footerRectWidth = (localRect.width - (numberOfTabs * widthPerTab + numberOfSeparator * thickness)) * 0.5f;


			// Each footer stops half a thickness short of the tab strip and lies along the yMax
			// edge.
			leftFooterRect = new Rect()
			{
				xMin = localRect.xMin,
				xMax = localRect.xMin + footerRectWidth - thickness * 0.5f,
				yMin = localRect.yMax - thickness,
				yMax = localRect.yMax
			};

			rightFooterRect = new Rect()
			{
				xMin = localRect.xMax - footerRectWidth + thickness * 0.5f,
				xMax = localRect.xMax,
				yMin = localRect.yMax - thickness,
				yMax = localRect.yMax
			};

			// x walks left to right from the end of the left footer, advancing by a tab width,
			// then by a separator thickness before each later tab.
			float x = localRect.xMin + footerRectWidth;

			Array.Resize(ref tabsRect, numberOfTabs);
			Array.Resize(ref separatorsRect, numberOfTabs - 1);

			tabsRect[0] = new Rect
			{
				xMin = x,
				xMax = x + widthPerTab,
				yMin = localRect.yMin,
				yMax = localRect.yMax
			};
			x += widthPerTab;
			for (int i = 1; i < numberOfTabs; ++i)
			{
				// Separators reach half a thickness past yMin so they meet the top bars.
				separatorsRect[i - 1] = new Rect()
				{
					xMin = x,
					xMax = x + thickness,
					yMin = localRect.yMin - thickness * 0.5f,
					yMax = localRect.yMax
				};

				x += thickness;

				tabsRect[i] = new Rect
				{
					xMin = x,
					xMax = x + widthPerTab,
					yMin = localRect.yMin,
					yMax = localRect.yMax
				};

				x += widthPerTab;
			}


			Array.Resize(ref topsRect, numberOfTabs - 2);
			for (int i = 0; i < numberOfTabs; ++i)
			{
				// Only tabs 1 to numberOfTabs - 2 get a bar, stored at i - 1 and centred on the
				// tab's yMin edge.
				if (i > 0 && i < numberOfTabs - 1)
				{
					topsRect[i - 1] = new Rect()
					{
						xMin = tabsRect[i].xMin,
						xMax = tabsRect[i].xMax,
						yMin = tabsRect[i].yMin - thickness * 0.5f,
						yMax = tabsRect[i].yMin + thickness * 0.5f
					};
				}
			}

			// Paths read tabsRect, so they are built after the rects; SetupAllAtoms then writes
			// the rects into the atoms created in AllocateAtoms.
			BuildPaths();
			SetupAllAtoms();
		}

		private void SetupAllAtoms()
		{
			UIPrimitiveRectData leftRectData = CreateRect(ref leftFooterRect);
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref leftFooterRectId, ref leftRectData);

			UIPrimitiveRectData rightRectData = CreateRect(ref rightFooterRect);
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref rightFooterRectId, ref rightRectData);

			for (int i = 0; i < numberOfTabs - 1; ++i)
			{
				UIPrimitiveRectData separatorRectData = CreateRect(ref separatorsRect[i]);
				UIAtomContainer<UIPrimitiveRectData>.SetData(ref separatorsRectId[i], ref separatorRectData);
			}

			for (int i = 0; i < numberOfTabs - 2; ++i)
			{
				UIPrimitiveRectData topsRectData = CreateRect(ref topsRect[i]);
				UIAtomContainer<UIPrimitiveRectData>.SetData(ref topsRectId[i], ref topsRectData);
			}
		}

		private UIPrimitiveRectData CreateRect(ref Rect rect)
		{
			// A plain white untextured rect with no gradient or slicing; TransformId ties it to
			// the widget's matrix atom so it moves with the transform.
			UIPrimitiveRectData data = new UIPrimitiveRectData
			{
				Position = rect,
				Color = Color.white,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0U,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				StrokeWidth = -1f,
				Texcoords = UITexture.White.Coordinates
			};

			return data;
		}

	}
}
