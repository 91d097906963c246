/*
 * Draws a header frame as two mirrored strokes, each running along the bottom edge from the label
 * gap out to a rounded corner and then up to the top edge. BuildPaths rebuilds both PathBuilder
 * paths from the transform's current width and height, then UpdateAtoms turns every path curve
 * into one curve atom plus a block of segment atoms. Each UpdateAtoms call first frees all atoms
 * listed in curveAtomIds, so the list always matches the curves of the latest paths. Load must
 * resolve the curve material before Render uses it, and Render only replays the stored atom ids.
 */
using System;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Header widget with two rounded brackets on the sides.
    /// </summary>
    [ExecuteInEditMode]
    public class BracingHeaderWidget : UIWidget
    {
        #region fields
        /// <summary>
        /// Color of the Widget.
        /// </summary>
        [SerializeField] Color color = Color.white;

        /// <summary>
        /// How thick the lines of the Widget should be.
        /// </summary>
        [SerializeField] float thickness = 1;

        /// <summary>
        /// Multiplier of the amount of segments used to draw the curves.
        /// </summary>
        [SerializeField, Range(1, 4)]
        int segmentCountFactor = 1;

        /// <summary>
        /// Radius of the rounded corners.
        /// </summary>
        [SerializeField] float cornerRadius = 10;

        /// <summary>
        /// How long the gap in the middle should be.
        /// </summary>
        [SerializeField] float labelGap = 10;

        /// <summary>
        /// Optional gradient applied to the lines.
        /// </summary>
        [SerializeField] UIGradient.Reference gradient;
        #endregion

        #region Properties
        public float LabelGap
        {
            get
            {
                return labelGap;
            }
            set
            {
                // A change in the gap moves the start point of both paths, so only the full path
                // rebuild reflects it; near-equal values skip that work.
                if (!Mathf.Approximately(value, labelGap))
                {
                    labelGap = value;
                    BuildPaths();
                }
            }
        }

        UnityEngine.Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (color != value)
                {
                    color = value;
                    UpdateAtoms();
                }
            }
        }

        UIGradient Gradient
        {
            get
            {
                return gradient.GetValue();
            }
            set
            {
                // The new gradient's buffer is invalidated before it is stored; null is accepted
                // and leads to curves built with gradient id -1.
                if (!(value is null))
                {
                    value.InvalidateBufferContent();
                }

                gradient.SetValue(value);

                UpdateAtoms();
            }
        }

        float Thickness
        {
            get
            {
                return thickness;
            }
            set
            {
                if (!Mathf.Approximately(thickness, value))
                {
                    thickness = value;
                    UpdateAtoms();
                }
            }
        }

        float CornerRadius
        {
            get
            {
                return cornerRadius;
            }
            set
            {
                if (!Mathf.Approximately(cornerRadius, value))
                {
                    cornerRadius = value;
                    UpdateAtoms();
                }
            }
        }
        #endregion

        /// <summary>
        /// Builder for the left box path.
        /// </summary>
        [NonSerialized] PathBuilder leftPathBuilder;

        /// <summary>
        /// Builder for the right box path.
        /// </summary>
        [NonSerialized] PathBuilder rightPathBuilder;

        /// <summary>
        /// List of curve atoms to be rendered.
        /// </summary>
        [NonSerialized] PerformanceList<UIPrimitiveDrawer.CurveAtomIds> curveAtomIds;

        [NonSerialized] Material resolvedMaterial;
        protected override void Load()
        {
            base.Load();

            // Resolved once per load and then passed to every curve drawn in Render.
            resolvedMaterial = UIMaterialCollection.ResolveMaterial(
                UIPrimitiveType.Curve,
                UIBlendType.Default,
                UIMaterialCollection.DefaultMaterialNameId
                );

            BuildPaths();
        }

        protected override void Unload()
        {
            // The builders are cleared before the atoms are freed; DeallocateAtoms still reads
            // curveAtomIds, so it runs before base.Unload.
            leftPathBuilder.Clear();
            rightPathBuilder.Clear();
            DeallocateAtoms();

            base.Unload();
        }

        protected override void OnTransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
        {
            if (sizeChanged)
            {
                BuildPaths();
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            if (Loaded)
            {
                Gradient?.InvalidateBufferContent();

                BuildPaths();
            }
        }

        /// <summary>
        /// Left empty because the number of atoms depends on the path curves, which exist only
        /// after BuildPaths; UpdateAtoms does the allocation instead.
        /// </summary>
        protected override void AllocateAtoms()
        {
          
        }

        protected override void DeallocateAtoms()
        {
            int count = curveAtomIds.Count;

            for (int i = 0; i < count; i++)
            {
                // Each entry owns both a curve atom and a segment block, and both are released
                // here.
                UIAtomContainer<UIPrimitiveCurveData>.Deallocate(ref curveAtomIds.Data[i].CurveId);
                UIAtomContainer<UIPrimitiveCurveSegmentData>.Deallocate(ref curveAtomIds.Data[i].SegmentsId);
                curveAtomIds.Data[i].SegmentCount = 0;
            }

            // Leaving Count at zero lets UpdateAtoms resize the list from scratch without stale
            // entries.
            curveAtomIds.Clear();
        }

        protected override void Render(UIPrimitiveDrawer drawer)
        {
            int count = curveAtomIds.Count;

            for (int i = 0; i < count; i++)
            {
                // Each entry draws one curve and its segments with the white texture and the
                // resolved material.
                drawer.Curve(ref curveAtomIds.Data[i], UITexture.White, resolvedMaterial);
            }
        }

        void BuildPaths()
        {
            //Build left box
            {
                leftPathBuilder.Clear();

                // The left path starts half the gap left of the centre. With width 200, gap 10 and
                // radius 10 it starts at (95,0), runs to (10,0), bends to (0,10) and rises to
                // (0,Height).
                Vector2 start = new Vector2((UITransform.Width - labelGap) * 0.5f, 0);
                Vector2 start_corner = Vector2.zero;
                Vector2 end_corner = new Vector2(cornerRadius, 0);
                Vector2 top_corner = new Vector2(0, cornerRadius);
                Vector2 top_left_corner = new Vector2(0, UITransform.Height);

                leftPathBuilder.Start(start);
                leftPathBuilder.AbsoluteLineTo(end_corner);
                // Placing both control points on the box corner makes the bend hug that corner.
                leftPathBuilder.AbsoluteBezierTo(start_corner, start_corner, top_corner);
                leftPathBuilder.AbsoluteLineTo(top_left_corner);
                leftPathBuilder.End();
            }

            //Build right box
            {
                rightPathBuilder.Clear();

                // The right path mirrors the left: with width 200 and gap 10 it starts at (105,0),
                // runs to (190,0), bends through (200,0) to (200,10) and rises to (200,Height).
                Vector2 start = new Vector2((UITransform.Width + labelGap) * 0.5f, 0);
                Vector2 end_corner = new Vector2(UITransform.Width, 0);
                Vector2 start_corner = new Vector2(UITransform.Width - cornerRadius, 0);
                Vector2 top_corner = new Vector2(UITransform.Width, cornerRadius);
                Vector2 top_right_corner = new Vector2(UITransform.Width, UITransform.Height);

                rightPathBuilder.Start(start);
                rightPathBuilder.AbsoluteLineTo(start_corner);
                rightPathBuilder.AbsoluteBezierTo(end_corner, end_corner, top_corner);
                rightPathBuilder.AbsoluteLineTo(top_right_corner);
                rightPathBuilder.End();
            }

            UpdateAtoms();
        }

        void UpdateAtoms()
        {

            // Freeing first keeps repeated rebuilds from piling up atoms for curves that no longer
            // exist.
            DeallocateAtoms();

            int curveCount = leftPathBuilder.Curves.Count + rightPathBuilder.Curves.Count;

            // The list gets one entry per curve of both paths; the shared atomIndex continues from
            // the left path into the right, so their entries never overlap.
            curveAtomIds.Resize(curveCount);

            int atomIndex = 0;
            AllocateCurveAtoms(leftPathBuilder, ref atomIndex);
            AllocateCurveAtoms(rightPathBuilder, ref atomIndex);
        }

        void AllocateCurveAtoms(PathBuilder pathBuilder, ref int startIndex)
        {
            UITexture texture = UITexture.White;


            // -1 is stored when no gradient is set, matching the value used for the other atoms.
            int gradientId = !(Gradient is null) ? Gradient.GetAtomId().Index : -1;

            int curveCount = pathBuilder.Curves.Count;
            for (int i = 0; i < curveCount; i++)
            {
                Curve curve = pathBuilder.Curves[i];

                UIPrimitiveCurveData curveData = default;
                curveData.Type = curve.Type;
                curveData.Start = curve.Start;
                curveData.End = curve.End;
                curveData.Control0 = curve.Control0;
                curveData.Control1 = curve.Control1;
                curveData.Texcoords = new Vector4(texture.Coordinates.x, texture.Coordinates.y, texture.Coordinates.width, texture.Coordinates.height);
                // The curve's start and end abscissas are copied from the builder so each atom
                // keeps its place within its path.
                curveData.Abscissas.x = curve.StartAbscissa;
                curveData.Abscissas.y = curve.EndAbscissa;
                curveData.TransformId = UITransform.MatrixAtomId.Index;
                curveData.GradientId = gradientId;
                curveData.Color = color;
                curveData.Thickness = thickness;

                // Allocate and fill curve atom
                UIAtomId curveId = UIAtomContainer<UIPrimitiveCurveData>.Allocate(ref curveData);
                // The entry at startIndex records the curve id so that Render and DeallocateAtoms
                // can reach it later.
                curveAtomIds.Data[startIndex].CurveId = curveId;

                //---------------------------------

                UIPrimitiveCurveSegmentData segmentData = default;
                segmentData.CurveId = curveId.Index;

                // The bound length divided by 5 is scaled up only when thickness exceeds 5, then
                // rounded up and multiplied by segmentCountFactor. Example: length 50 with
                // thickness 1 gives 10 segments; thickness 10 doubles that to 20, and a factor of
                // 2 gives 40.
                int segmentCount = Mathf.CeilToInt(curve.UpperBoundLength() / 5 * Mathf.Max(1,thickness / 5));
                segmentCount = segmentCount * segmentCountFactor;

                UIAtomId segmentId = UIAtomContainer<UIPrimitiveCurveSegmentData>.Allocate(segmentCount);

                curveAtomIds.Data[startIndex].SegmentsId = segmentId;
                curveAtomIds.Data[startIndex].SegmentCount = segmentCount;

                //Allocate and fill Segment atoms
                for (int j = 0; j < segmentCount; j++)
                {
                    // Each segment spans an equal slice of the curve; with 4 segments, j = 1
                    // covers 0.25 to 0.5.
                    float segmentStartAbscissa = (float)j / segmentCount;
                    float segmentEndAbscissa = (float)(j + 1) / segmentCount;

                    segmentData.PositionOnCurve.x = segmentStartAbscissa;
                    segmentData.PositionOnCurve.y = segmentEndAbscissa;
                    UIAtomContainer<UIPrimitiveCurveSegmentData>.SetData(ref segmentId, j, ref segmentData);
                }

                // Advancing the shared index lets the next curve, or the next path, fill the
                // following entry.
                startIndex++;
            }
        }
    }

}
