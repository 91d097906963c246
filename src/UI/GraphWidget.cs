/*
 * Draws a line graph of 2D values inside the widget's UI rect. Refresh copies the caller's values,
 * sorts them by x and stores a Frame that gives the axis bounds. RebuildPath caps ordinates by the
 * max ordinate ratio, maps each value into rect coordinates, skips points that lie on a straight
 * run, and fills the path builder. UpdateAtoms then frees the previous curve atoms and allocates a
 * curve atom with segment atoms for each path curve, which Render draws. The static ComputeFrame
 * and ComputeTicks helpers turn raw values into a Frame with a rounded ordinate step. Color,
 * thickness and ratio changes go through setters that patch existing atoms or rebuild the path.
 */
using System;
using UnityEngine;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;

namespace Cyrotor.Mercury.UI
{
    public class GraphWidget : UIWidget, IUIAnimationTarget
    {
        #region MutatorsProvider

        /// <summary>
        /// Each set pairs an identifier with a getter and a setter that go through the Set methods,
        /// so style or animation changes also reach allocated atoms.
        /// </summary>
        private static class Mutators
        {
            public static readonly MutatorSet<GraphWidget, Color> Color =
            new MutatorSet<GraphWidget, Color>(
                ItemIdentifiers.Color,
                t => t.color,
                (t, x) => t.SetColor(x));

            public static readonly MutatorSet<GraphWidget, float> Thickness =
            new MutatorSet<GraphWidget, float>(
                ItemIdentifiers.Thickness,
                t => t.thickness,
                (t, x) => t.SetThickness(x));

            public static readonly MutatorSet<GraphWidget, float> MaxOrdinateRatio =
            new MutatorSet<GraphWidget, float>(
                new StaticString("MaxOrdinateRatio"),
                t => t.maxOrdinateRatio,
                (t, x) => t.SetMaxOrdinateRatio(x));
        }

        [MutatorsProvider]
        private static void LoadStyles(MutatorsReceiver receiver)
        {
            // Only color and thickness are registered for styles here; the ordinate ratio is
            // registered for animation further down.
            receiver.Add<GraphWidget, Color>(Mutators.Color);
            receiver.Add<GraphWidget, float>(Mutators.Thickness);
        }

        #endregion

        #region Frame

        /// <summary>
        /// Axis bounds in value units, used by ComputeConstants to scale values into the rect.
        /// </summary>
        public struct Frame
        {
            /// <summary>
            /// Every field is zero, so IsValid returns false because 0 &lt; 0 fails.
            /// </summary>
            public static readonly Frame Invalid = default(Frame);

            public float AbscissaOrigin;
            public float AbscissaMax;
            public float OrdinateOrigin;
            public float OrdinateMax;
            public float OrdinateStep;
            /// <summary>
            /// ComputeTicks may overwrite the requested count with the number of tick positions it
            /// actually produced.
            /// </summary>
            public int NumberOfOrdinateSteps;

            public bool IsValid()
            {
                return AbscissaOrigin < AbscissaMax && OrdinateOrigin < OrdinateMax;
            }
        }

        #endregion

        #region Static Properties

        /// <summary>
        /// Kept in a static field so each Sort call reuses one delegate instead of converting the
        /// method group again.
        /// </summary>
        public static readonly AllocFreeSorter.CompareRef<Vector2> CompareAbscissaRef = CompareByAbscissa;

        #endregion

        #region Static Methods

        /// <summary>
        /// Only widens the min and max passed in, so callers seed them with MaxValue and MinValue.
        /// A null or empty array leaves the seeds untouched, and a single point gives min.x equal
        /// to max.x, so both cases return false.
        /// </summary>
        public static bool ComputeExtrema(Vector2[] allValues, ref Vector2 min, ref Vector2 max)
        {
            for (int i = allValues == null ? 0 : allValues.Length, index = 0; index < i; ++index)
            {
                ref Vector2 value = ref allValues[index];
                min.x = Mathf.Min(value.x, min.x);
                min.y = Mathf.Min(value.y, min.y);
                max.x = Mathf.Max(value.x, max.x);
                max.y = Mathf.Max(value.y, max.y);
            }
            return min.x < max.x && min.y <= max.y;             // good enough to determine frame validity
        }

        public static Frame ComputeFrame(Vector2[] allValues, int numberOfOrdinateTicks)
        {
            var min = new Vector2(float.MaxValue, float.MaxValue);
            var max = new Vector2(float.MinValue, float.MinValue);
            if (!ComputeExtrema(allValues, ref min, ref max))
                return Frame.Invalid;
            return ComputeFrame(ref min, ref max, numberOfOrdinateTicks);
        }

        /// <summary>
        /// The abscissa bounds are kept exactly. Only the ordinate range is rounded to whole tick
        /// steps.
        /// </summary>
        public static Frame ComputeFrame(ref Vector2 min, ref Vector2 max, int numberOfOrdinateTicks)
        {
            Frame frame;

            // compute abscissa extremes
            frame.AbscissaOrigin = min.x;
            frame.AbscissaMax = max.x;

            // compute steps
            frame.NumberOfOrdinateSteps = numberOfOrdinateTicks;
            ComputeTicks(min.y, max.y, ref frame.NumberOfOrdinateSteps, out frame.OrdinateOrigin, out frame.OrdinateMax, out frame.OrdinateStep);
            return frame;
        }

        /// <summary>
        /// Worked example with min 0, max 7 and 5 ticks: step 1.4 becomes a tick step of 2,
        /// offsetMax is ceil(3.5) = 4 and offsetMin is 0. That gives an axis from 0 to 8 and
        /// numberOfTicks 4 - 0 + 1 = 5.
        /// </summary>
        public static void ComputeTicks(float min, float max, ref int numberOfTicks, out float axisOrigin, out float axisMax, out float tickStep)
        {
            var gap = max - min;
            if (!Mathf.Approximately(gap, 0.0f))
            {
                // compute step
                var step = gap / numberOfTicks;
                // The next three lines scale the step into (0.1, 1], round it up to one decimal
                // and scale it back: 1.4 becomes 0.14, then 0.2, then 2.
                var exponent = Mathf.CeilToInt(Mathf.Log10(step));
                tickStep = step * Mathf.Pow(10.0f, -exponent);
                tickStep = Mathf.Ceil(tickStep * 10.0f) / 10.0f;
                tickStep = tickStep * Mathf.Pow(10.0f, exponent);

                // compute extremes
                var offsetMax = (int)Mathf.Ceil(max / tickStep);
                // Pulls the top tick back one step if rounding up overshot max by a whole step or
                // more.
                if (Mathf.Abs((offsetMax * tickStep) - max) >= tickStep)          // avoid empty space on top of the curve
                    --offsetMax;

                var offsetMin = (int)Mathf.Floor(min / tickStep);
                // This pull-up applies only when min is approximately zero.
                if (Mathf.Approximately(min, 0.0f) && Mathf.Abs((offsetMin * tickStep) - min) >= tickStep)    // avoid empty space below the curve if possible
                    ++offsetMin;

                // compute final number of steps
                numberOfTicks = offsetMax - offsetMin + 1;

                axisOrigin = offsetMin * tickStep;
                axisMax = offsetMax * tickStep;
            }
            else
            {
                // compute step
                var gapAbs = Mathf.Abs(max);
                // All ordinates sit at about zero. The axis becomes 0 to numberOfTicks with step
                // 1, and numberOfTicks is returned unchanged.
                if (gapAbs < FixedPoint.Epsilon)   // absolute min/max
                {
                    tickStep = 1;
                    axisOrigin = 0;
                    axisMax = tickStep * numberOfTicks;
                    return;
                }

                // With a flat nonzero curve the step comes from the value's magnitude. A value of
                // 7 gives a tick step of 7, offsets 1 and 1, then origin 0 and max 7. A value of
                // -7 gives offsets -1 and -1, then an axis from -14 to -7.
                var exponent = Mathf.CeilToInt(Mathf.Log10(gapAbs));
                tickStep = gapAbs * Mathf.Pow(10.0f, -exponent);
                tickStep = Mathf.Ceil(tickStep * 10.0f) / 10.0f;
                tickStep = tickStep * Mathf.Pow(10.0f, exponent);

                // compute extremes
                var offsetMax = (int)Mathf.Ceil(max / tickStep);
                var offsetMin = (int)Mathf.Floor(min / tickStep);
                // Ensures the axis spans at least one step when both offsets land on the same
                // multiple.
                if (offsetMin == offsetMax)
                    --offsetMin;

                // compute final number of steps
                // < 2 because 1 will cause the widget to show Min value over Max value
                numberOfTicks = 2;

                axisOrigin = offsetMin * tickStep;
                axisMax = offsetMax * tickStep;
            }
        }

        #endregion

        #region Fields 

        /// <summary>
        /// Holds the curves from the last RebuildPath; UpdateAtoms reads them to allocate atoms.
        /// </summary>
        [NonSerialized]
        private PathBuilder pathBuilder;
        /// <summary>
        /// One entry per path curve, holding its curve atom id, segment atom id and segment count.
        /// </summary>
        [NonSerialized]
        private PerformanceList<UIPrimitiveDrawer.CurveAtomIds> curveAtomIds;
        [NonSerialized]
        private Material resolvedMaterial;
        /// <summary>
        /// The widget's own sorted copy of the values passed to Refresh; the caller's array is not
        /// kept.
        /// </summary>
        [NonSerialized]
        private Vector2[] allValuesRaw;
        /// <summary>
        /// Rebuilt from the raw values on every RebuildPath, with ordinates capped by
        /// maxOrdinateRatio.
        /// </summary>
        [NonSerialized]
        private Vector2[] allValuesProcessed;
        [NonSerialized]
        private Frame allValuesFrame = Frame.Invalid;

        [SerializeField]
        private Color color = Color.white;
        /// <summary>
        /// Min and Range only constrain inspector edits; SetThickness stores any value it is given.
        /// </summary>
        [SerializeField, Min(1.0f)]
        private float thickness = 2.0f;
        [SerializeField, Range(0.0f, 1.0f)]
        private float maxOrdinateRatio = 1.0f;

        #endregion

        #region Properties 

        public Color Color
        {
            get { return color; }
        }

        public bool HasValues
        {
            // Clear invalidates the frame, so this turns false even though the arrays keep their
            // length.
            get { return allValuesFrame.IsValid() && allValuesRaw != null && allValuesRaw.Length != 0; }
        }

        public float Thickness
        {
            get { return thickness; }
        }

        public float MaxOrdinateRatio
        {
            get { return maxOrdinateRatio; }
        }

        #endregion

        #region Setters

        /// <summary>
        /// When loaded, each curve atom's data is read, given the new color and written back
        /// without rebuilding geometry. When not loaded, only the field changes, and UpdateAtoms
        /// reads it later.
        /// </summary>
        public void SetColor(Color color)
        {
            this.color = color;

            // update already existing atoms
            if (Loaded)
            {
                for (int i = curveAtomIds.Count, index = 0; index < i; ++index)
                {
                    var data = UIAtomContainer<UIPrimitiveCurveData>.GetData(ref curveAtomIds.Data[index].CurveId);
                    data.Color = color;
                    UIAtomContainer<UIPrimitiveCurveData>.SetData(ref curveAtomIds.Data[index].CurveId, ref data);
                }
            }
        }

        /// <summary>
        /// Same in-place update as SetColor, applied to the stroke thickness.
        /// </summary>
        public void SetThickness(float thickness)
        {
            this.thickness = thickness;

            // update already existing atoms
            if (Loaded)
            {
                for (int i = curveAtomIds.Count, index = 0; index < i; ++index)
                {
                    var data = UIAtomContainer<UIPrimitiveCurveData>.GetData(ref curveAtomIds.Data[index].CurveId);
                    data.Thickness = thickness;
                    UIAtomContainer<UIPrimitiveCurveData>.SetData(ref curveAtomIds.Data[index].CurveId, ref data);
                }
            }
        }

        /// <summary>
        /// Unlike color and thickness, this changes point positions, so the path and atoms are
        /// rebuilt. Without values the clamped ratio is only stored for the next rebuild.
        /// </summary>
        public void SetMaxOrdinateRatio(float ratio)
        {
            // clamp new value
            var newValue = Mathf.Clamp01(ratio);

            // don't process if value is the same
            if (Mathf.Approximately(maxOrdinateRatio, newValue))
                return;

            // store new value
            maxOrdinateRatio = newValue;

            // update 
            if (HasValues)
            {
                RebuildPath();
                UpdateAtoms();
            }
        }

        #endregion

        #region Frame Lifecycle

        /// <summary>
        /// The values are copied and sorted ascending by x, so the caller may reuse its array. The
        /// frame is stored as given, typically one built by ComputeFrame, and is not recomputed.
        /// </summary>
        public void Refresh(Vector2[] values, ref Frame frame)
        {
            int allValuesRawSize = values == null ? 0 : values.Length;

            // resize raw buffer
            Array.Resize(ref allValuesRaw, allValuesRawSize);

            // copy current values into raw buffer
            if (values != null)
                Array.Copy(values, allValuesRaw, allValuesRawSize);

            // sort raw values
            AllocFreeSorter.Sort(allValuesRaw, CompareAbscissaRef);

            // store frame
            allValuesFrame = frame;

            RebuildPath();
            UpdateAtoms();
        }

        /// <summary>
        /// Atoms and path are dropped and the buffers zeroed in place, keeping their length so the
        /// next Refresh can reuse them.
        /// </summary>
        public void Clear()
        {
            pathBuilder.Clear();
            DeallocateAtoms();

            allValuesFrame = Frame.Invalid;
            if (allValuesRaw != null)
            {
                int allValuesRawSize = allValuesRaw == null ? 0 : allValuesRaw.Length;
                Array.Clear(allValuesRaw, 0, allValuesRawSize);
            }

            if (allValuesProcessed != null)
            {
                int allValuesProcessedSize = allValuesProcessed == null ? 0 : allValuesProcessed.Length;
                Array.Clear(allValuesProcessed, 0, allValuesProcessedSize);
            }
        }

        #endregion

        #region IUIAnimationTarget

        /// <summary>
        /// Registers all three mutators, so the ordinate ratio can be animated as well.
        /// </summary>
        void IUIAnimationTarget.CreateAnimationItems(IUIAnimationItemsCollection animationItemsCollection)
        {
            animationItemsCollection.Add<GraphWidget, Color>(Mutators.Color);
            animationItemsCollection.Add<GraphWidget, float>(Mutators.Thickness);
            animationItemsCollection.Add<GraphWidget, float>(Mutators.MaxOrdinateRatio);
        }

        #endregion

        #region Widget Lifecycle

        /// <summary>
        /// One curve draw per allocated curve entry, using a white texture and the material
        /// resolved in Load.
        /// </summary>
        protected override void Render(UIPrimitiveDrawer drawer)
        {
            for (int i = curveAtomIds.Count, index = 0; index < i; ++index)
                drawer.Curve(ref curveAtomIds.Data[index], UITexture.White, resolvedMaterial);
        }

        /// <summary>
        /// Atoms are allocated in UpdateAtoms once a path exists, so nothing is needed here.
        /// </summary>
        protected override void AllocateAtoms()
        {
        }

        /// <summary>
        /// Frees both atoms of each entry and empties the list. UpdateAtoms calls this first, so
        /// each rebuild starts from no atoms.
        /// </summary>
        protected override void DeallocateAtoms()
        {
            for (int i = curveAtomIds.Count, index = 0; index < i; ++index)
            {
                UIAtomContainer<UIPrimitiveCurveData>.Deallocate(ref curveAtomIds.Data[index].CurveId);
                UIAtomContainer<UIPrimitiveCurveSegmentData>.Deallocate(ref curveAtomIds.Data[index].SegmentsId);
                curveAtomIds.Data[index].SegmentCount = 0;
            }
            curveAtomIds.Clear();
        }

        /// <summary>
        /// The material is resolved for the curve primitive with the default blend type and the
        /// default material name.
        /// </summary>
        protected override void Load()
        {
            base.Load();

            // resolve material
            resolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Curve, default(UIBlendType), UIMaterialCollection.DefaultMaterialNameId);

            // Atoms may have been released while unloaded; the path is rebuilt from the kept
            // values and turned back into atoms.
            if (HasValues)
                RebuildPath();
            // Runs even without values: it frees any atoms and returns early when the path has no
            // curves.
            UpdateAtoms();
        }

        /// <summary>
        /// Raw values and the frame are kept, so a later Load can rebuild the path from them.
        /// </summary>
        protected override void Unload()
        {
            resolvedMaterial = null;

            pathBuilder.Clear();

            base.Unload();
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // rebuild atoms if necessary 
            if (Loaded && HasValues)
            {
                RebuildPath();
                UpdateAtoms();
            }
        }

        /// <summary>
        /// Rebuilds atoms from the current path as it stands; point positions are not recomputed.
        /// </summary>
        protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
        {
            base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);

            // no opacity mutator, manually update atoms
            if (Loaded)
                UpdateAtoms();
        }

        /// <summary>
        /// The rect size feeds the unit scale in ComputeConstants, so every point position changes
        /// with it.
        /// </summary>
        protected sealed override void OnTransformLocalRectChanged()
        {
            // rebuild atoms with new dimensions
            if (Loaded && HasValues)
            {
                RebuildPath();
                UpdateAtoms();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Example: origin (0,0), unit (10,5), height 100 and value (3,4) give (30,20), then y =
        /// 100 - 20 = 80. OrdinateMax maps to y = 0 and OrdinateOrigin to the rect height.
        /// </summary>
        private static Vector2 ComputePoint(Vector2 value, Vector2 origin, Vector2 unit, Vector2 transformWidthHeight)
        {
            var point = (value - origin) * unit;
            point.y = transformWidthHeight.y - point.y;
            return point;
        }

        /// <summary>
        /// Orders values by ascending x, the order RebuildPath expects when it draws them left to
        /// right.
        /// </summary>
        private static int CompareByAbscissa(ref Vector2 lhs, ref Vector2 rhs)
        {
            return lhs.x.CompareTo(rhs.x);
        }

        /// <summary>
        /// Pipeline: cap the ordinates, compute the scale, then emit a line per kept point. With no
        /// processed values the path stays cleared and UpdateAtoms will allocate nothing.
        /// </summary>
        private void RebuildPath()
        {
            ProcessValues();

            var allValuesProcessedSize = allValuesProcessed == null ? 0 : allValuesProcessed.Length;

            ComputeConstants(ref allValuesFrame, out var origin, out var unit, out var transformWidthHeight);

            pathBuilder.Clear();

            if (allValuesProcessedSize == 0)
                return;

            // The first value always starts the path.
            ref var firstValue = ref allValuesProcessed[0];
            var firstPoint = ComputePoint(firstValue, origin, unit, transformWidthHeight);
            pathBuilder.Start(firstPoint);

            var previousOrigin = firstValue;

            for (int i = 1; i < allValuesProcessedSize; ++i)
            {
                ref var current = ref allValuesProcessed[i];

                // The last value is always emitted, so the path ends on the final point.
                if (i < allValuesProcessedSize - 1)
                {
                    ref var initialNext = ref allValuesProcessed[i + 1];
                    // Slope from the last emitted point to the next value. If the current value
                    // lies approximately on that line it is skipped. For example, with emitted
                    // (0,0), current (1,1) and next (2,2), the predicted y is 1, so (1,1) adds no
                    // line.
                    float originTargetSlope = (initialNext.y - previousOrigin.y) / (initialNext.x - previousOrigin.x);

                    if (Mathf.Approximately(previousOrigin.y + originTargetSlope * (current.x - previousOrigin.x), current.y))
                        continue;
                }

                var currentPoint = ComputePoint(current, origin, unit, transformWidthHeight);
                pathBuilder.AbsoluteLineTo(currentPoint);
                previousOrigin = current;
            }
            pathBuilder.End();
        }

        /// <summary>
        /// The raw values stay unchanged, so raising the ratio again restores the original peaks.
        /// </summary>
        private void ProcessValues()
        {
            var allValuesProcessedSize = allValuesRaw == null ? 0 : allValuesRaw.Length;
            Array.Resize(ref allValuesProcessed, allValuesProcessedSize);
            Array.Copy(allValuesRaw, allValuesProcessed, allValuesProcessedSize);

            if (!Mathf.Approximately(maxOrdinateRatio, 1.0f))
            {
                // Cap at the given fraction of the frame's ordinate range: origin 0, max 8 and
                // ratio 0.5 give 4, so a value of 6 is drawn at 4.
                var value = allValuesFrame.OrdinateOrigin + (allValuesFrame.OrdinateMax - allValuesFrame.OrdinateOrigin) * maxOrdinateRatio;
                for (int i = 0; i < allValuesProcessedSize; ++i)
                    allValuesProcessed[i].y = Mathf.Min(value, allValuesProcessed[i].y);
            }
        }

        /// <summary>
        /// The unit is rect size per value unit: a width of 200 over abscissas 0 to 10 gives 20 per
        /// unit.
        /// </summary>
        private void ComputeConstants(ref Frame frame, out Vector2 origin, out Vector2 unit, out Vector2 widthHeight)
        {
            widthHeight = UITransform.WidthHeight;
            origin = new Vector2(
                (float)frame.AbscissaOrigin,
                (float)frame.OrdinateOrigin);

            unit = new Vector2(
                widthHeight.x / (frame.AbscissaMax - frame.AbscissaOrigin),
                widthHeight.y / (frame.OrdinateMax - frame.OrdinateOrigin));
        }

        /// <summary>
        /// One curve atom per path curve carries geometry, color, thickness and the widget's
        /// transform atom index. GradientId -1 and the white texture coordinates go with it.
        /// </summary>
        private void UpdateAtoms()
        {
            DeallocateAtoms();

            if (pathBuilder.Curves == null || pathBuilder.Curves.Count == 0)
                return;

            curveAtomIds.Resize(pathBuilder.Curves.Count);

            var texture = UITexture.White;
            for (int i = pathBuilder.Curves.Count, index = 0; index < i; ++index)
            {
                var curve = pathBuilder.Curves[index];

                // allocate curve
                UIPrimitiveCurveData curveData = new UIPrimitiveCurveData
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
                    Color = color,
                    Thickness = thickness
                };
                UIAtomId curveId = UIAtomContainer<UIPrimitiveCurveData>.Allocate(ref curveData);
                curveAtomIds.Data[index].CurveId = curveId;

                // allocate curve segments
                UIPrimitiveCurveSegmentData segmentsData = default;
                {
                    // determine a maximum length 
                    var numberOfSegment = Mathf.CeilToInt(curve.UpperBoundLength() / 5.0f);

                    // allocate segments
                    UIAtomId segmentsId = UIAtomContainer<UIPrimitiveCurveSegmentData>.Allocate(numberOfSegment);
                    curveAtomIds.Data[index].SegmentsId = segmentsId;
                    curveAtomIds.Data[index].SegmentCount = numberOfSegment;

                    // parameterize curve into segments
                    for (int j = 0; j < numberOfSegment; ++j)
                    {
                        // Fractions of the curve's parameter, from 0 to 1. With 5 segments the
                        // j-th covers [j/5, (j+1)/5].
                        var start = (j * 1.0f) / numberOfSegment;
                        var end = ((j + 1) * 1.0f) / numberOfSegment;

                        // set data into container
                        segmentsData.CurveId = curveId.Index;
                        segmentsData.PositionOnCurve.x = start;
                        segmentsData.PositionOnCurve.y = end;
                        UIAtomContainer<UIPrimitiveCurveSegmentData>.SetData(ref segmentsId, j, ref segmentsData);
                    }
                }
            }
        }

        #endregion
    }
}
