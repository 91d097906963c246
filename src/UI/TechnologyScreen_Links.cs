/*
 * Draws the connector lines between technology items and keeps one Link object per connection.
 * BindLink takes a Link from the pool or creates one, binds it to a start and an end item, and
 * builds its path. UnbindAllLinks returns every active link to the pool. RefreshViewport decides
 * which links are drawn, and RefreshAllLinks picks each link's color from the two technologies'
 * states. SpecificUpdate advances each link's alpha animator, and Render draws the visible links
 * with the shared gradient and thickness, while DoReserveLinks can fill the pool over several
 * frames before any binding.
 */
using Cyrotor;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    [ExecuteInEditMode]
    public class TechnologyScreen_Links : UIWidget
    {
        /// <summary>
        /// Number of links DoReserveLinks adds to the pool, one per frame.
        /// </summary>
        public const int ReserveLinksCount = 50;

        [SerializeField]
        private UIGradient.Reference linksGradient;

        [SerializeField]
        private Color lockedColor = new Color(0.6f, 0.6f, 0.6f);

        [SerializeField]
        private Color availableColor = new Color(1f, 0.87f, 0.58f);

        [SerializeField]
        private Color completedColor = new Color(0.88f, 0.72f, 0.96f);

        [SerializeField]
        private float thickness = 1;

        /// <summary>
        /// Offset of the rounded elbow on L-shaped links; each link clamps it to the lengths of its
        /// two straight segments.
        /// </summary>
        [SerializeField]
        private float curviness = 40;

        /// <summary>
        /// Copied into each new link's alpha animator by GetOrCreateLink; changing it later does
        /// not reach links that already exist.
        /// </summary>
        [SerializeField]
        private float linksAlphaModifierAnimatorSpeed = float.MaxValue;

        [SerializeField]
        private AnimationCurve linksAlphaModifierAnimatorCurve = AnimationCurve.Linear(0, 0, 1, 1);

        /// <summary>
        /// Links currently bound to a start and an end item; only these are colored, animated and
        /// rendered.
        /// </summary>
        [NonSerialized]
        private List<Link> activeLinks = new List<Link>();

        /// <summary>
        /// Unbound links kept for reuse, with their animators still loaded.
        /// </summary>
        [NonSerialized]
        private Queue<Link> linksPool = new Queue<Link>();

        /// <summary>
        /// One connector between two technology items: its path, color, visibility flag and an
        /// animated alpha multiplier that Render applies on top of the color's alpha.
        /// </summary>
        private class Link
        {
            /// <summary>
            /// Starts at 4, unlike the widget's default, so the SetCurviness call after Bind
            /// usually triggers a second rebuild with the widget's value.
            /// </summary>
            private float curviness = 4;

            public TechnologyItem Start { get; set; }

            public TechnologyItem End { get; set; }

            public Color CurveColor { get; set; }

            public float AlphaMultiplier { get; set; }

            public FuzzyFloatAnimator AlphaMultiplierAnimator { get; set; }

            /// <summary>
            /// RebuildCurve clears and refills this path, and Render passes it by reference to the
            /// drawer.
            /// </summary>
            public PathBuilder PathBuilder;

            /// <summary>
            /// Set only by RefreshViewport; Bind does not touch it, so a new link stays hidden and
            /// a pooled link keeps its previous value until the viewport is refreshed.
            /// </summary>
            public bool IsVisible;

            /// <summary>
            /// Creates the animator wired to AlphaMultiplier; GetOrCreateLink calls this once per
            /// new link, and the animator stays loaded through pooling until Unload.
            /// </summary>
            public void Load()
            {
                this.AlphaMultiplierAnimator = new FuzzyFloatAnimator();
                this.AlphaMultiplierAnimator.Load(
                    () => this.AlphaMultiplier,
                    a => this.AlphaMultiplier = a
                );
            }

            public void Unload()
            {
                this.AlphaMultiplierAnimator.Unload();
                this.AlphaMultiplierAnimator = null;
            }

            /// <summary>
            /// Expects an unbound link: it subscribes to both items' transform changes, builds the
            /// path and snaps alpha to 1 without animating.
            /// </summary>
            public void Bind(TechnologyItem start, TechnologyItem end)
            {
                this.Start = start;
                this.End = end;

                // We need to rebuild the link when the end or start node changes size.
                this.Start.UITransform.PositionOrSizeChange += this.UITransform_PositionOrSizeChange;
                this.End.UITransform.PositionOrSizeChange += this.UITransform_PositionOrSizeChange;

                this.RebuildCurve();
                this.RefreshVisibility(true);
            }

            /// <summary>
            /// The handlers are removed before Start and End are nulled because the removal reads
            /// them.
            /// </summary>
            public void Unbind()
            {
                this.PathBuilder.Clear();

                this.Start.UITransform.PositionOrSizeChange -= this.UITransform_PositionOrSizeChange;
                this.End.UITransform.PositionOrSizeChange -= this.UITransform_PositionOrSizeChange;

                this.Start = null;
                this.End = null;
            }

            /// <summary>
            /// Rebuilds only when the value really changes and both ends are bound, so a pooled
            /// link just stores the new value.
            /// </summary>
            public void SetCurviness(float curviness)
            {
                if (Mathf.Approximately(curviness, this.curviness))
                    return;

                this.curviness = curviness;

                if (this.Start != null && this.End != null)
                    this.RebuildCurve();
            }

            /// <summary>
            /// Picks one of three shapes from the two linkable rects. If the start's right edge
            /// passes the end's left edge, it draws a straight center-to-center line and logs a
            /// warning. If the rects do not overlap vertically, it draws an L-shape with a rounded
            /// elbow from the middle of the start's nearer horizontal edge to the middle of the
            /// end's left edge. Otherwise it draws a horizontal line from the start's right edge to
            /// the end's left edge.
            /// </summary>
            public void RebuildCurve()
            {
                this.PathBuilder.Clear();

                Rect startRect = this.Start.GetLinkableRect();
                Rect endRect = this.End.GetLinkableRect();

                // Example: a start xMax of 120 and an end xMin of 100 take this branch.
                if (startRect.xMax > endRect.xMin)
                {
                    Diagnostics.LogWarning($"Right-to-left links are not handled (yet?). {this.Start.gameObject.name} ({(int)startRect.xMax}) -> {this.End.gameObject.name} ({(int)endRect.xMin})");
                    this.PathBuilder.Start(startRect.center);
                    this.PathBuilder.AbsoluteLineTo(endRect.center);
                }
                else if (endRect.yMax < startRect.yMin || startRect.yMax < endRect.yMin)
                {
                    // The end lies entirely at lower y. Example: start x 0..100, y 200..240 and
                    // end x 150..250, y 100..140 give a start point of (50,200), an end point of
                    // (150,120) and an elbow at (50,120). Curviness 40 fits, since ydist is 80 and
                    // xdist is 100, so the path runs down to (50,160), curves through the elbow to
                    // (90,120) and ends at (150,120).
                    if (endRect.yMax < startRect.yMin)
                    {
                        // A local copy, so clamping for this link leaves the stored value
                        // unchanged.
                        float curviness = this.curviness;

                        Vector2 startMiddleRightPoint = new(
                            (startRect.xMin + startRect.xMax) * 0.5f,
                            startRect.yMin
                        );

                        Vector2 endMiddleLeftPoint = new(
                            endRect.xMin,
                            (endRect.yMin + endRect.yMax) * 0.5f
                        );

                        Vector2 elbowPoint = new(
                            startMiddleRightPoint.x,
                            endMiddleLeftPoint.y
                        );

                        // Must run before the Bezier end points are derived so the curve never
                        // overshoots either straight segment.
                        this.FixCurviness(startMiddleRightPoint, elbowPoint, endMiddleLeftPoint, ref curviness);

                        Vector2 elbowPointBezierStart = new(
                            elbowPoint.x,
                            elbowPoint.y + curviness
                        );

                        Vector2 elbowPointBezierEnd = new(
                            elbowPoint.x + curviness,
                            elbowPoint.y
                        );

                        this.PathBuilder.Start(startMiddleRightPoint);
                        this.PathBuilder.AbsoluteLineTo(elbowPointBezierStart);
                        // Both control points sit on the elbow, which rounds the corner toward it.
                        this.PathBuilder.AbsoluteBezierTo(elbowPoint, elbowPoint, elbowPointBezierEnd);
                        this.PathBuilder.AbsoluteLineTo(endMiddleLeftPoint);
                    }
                    else
                    {
                        // Mirror case where the end lies entirely at higher y: the start point is
                        // on the start's yMax edge, and the curve begins curviness below the
                        // elbow.
                        float curviness = this.curviness;

                        Vector2 startMiddleRightPoint = new(
                            (startRect.xMin + startRect.xMax) * 0.5f,
                            startRect.yMax
                        );

                        Vector2 endMiddleLeftPoint = new(
                            endRect.xMin,
                            (endRect.yMin + endRect.yMax) * 0.5f
                        );

                        Vector2 elbowPoint = new(
                            startMiddleRightPoint.x,
                            endMiddleLeftPoint.y
                        );

                        this.FixCurviness(startMiddleRightPoint, elbowPoint, endMiddleLeftPoint, ref curviness);

                        Vector2 elbowPointBezierStart = new(
                            elbowPoint.x,
                            elbowPoint.y - curviness
                        );

                        Vector2 elbowPointBezierEnd = new(
                            elbowPoint.x + curviness,
                            elbowPoint.y
                        );

                        this.PathBuilder.Start(startMiddleRightPoint);
                        this.PathBuilder.AbsoluteLineTo(elbowPointBezierStart);
                        this.PathBuilder.AbsoluteBezierTo(elbowPoint, elbowPoint, elbowPointBezierEnd);
                        this.PathBuilder.AbsoluteLineTo(endMiddleLeftPoint);
                    }
                }
                else
                {
                    // The rects overlap vertically, and y is the middle of the overlap band.
                    // Example: start y 0..40 and end y 20..80 overlap on 20..40, so the line runs
                    // at y 30.
                    float startY = (Mathf.Max(startRect.yMin, endRect.yMin) + Mathf.Min(startRect.yMax, endRect.yMax)) * 0.5f;
                    float startX = startRect.xMax;
                    float endX = endRect.xMin;

                    Vector2 startPoint = new(startX, startY);
                    Vector2 endPoint = new(endX, startY);

                    this.PathBuilder.Start(startPoint);
                    this.PathBuilder.AbsoluteLineTo(endPoint);
                }

                // Each branch above starts the path, which this call finishes.
                this.PathBuilder.End();
            }

            /// <summary>
            /// Always targets full opacity; instant skips the animation.
            /// </summary>
            private void RefreshVisibility(bool instant)
            {
                this.AlphaMultiplierAnimator.AnimateTo(1, instant);
            }

            /// <summary>
            /// Clamps curviness to between 0 and the smaller of the vertical and horizontal segment
            /// lengths, and logs a warning whenever it clamps. Example: curviness 40 with a ydist
            /// of 25 and an xdist of 100 becomes 25.
            /// </summary>
            private void FixCurviness(Vector2 startPoint, Vector2 elbowPoint, Vector2 endPoint, ref float curviness)
            {
                if (curviness < 0)
                {
                    curviness = 0;
                    Diagnostics.LogWarning("Curviness cannot be negative");
                }

                float ydist = Mathf.Abs(startPoint.y - elbowPoint.y);

                if (curviness > ydist)
                {
                    curviness = ydist;
                    Diagnostics.LogWarning("Curviness of the link between '{0}' and '{1}' is too high. Clamping at '{2}'.", Utils.DataUtils.GetLocalizedTitle(this.Start.TechnologyDefinitionName), Utils.DataUtils.GetLocalizedTitle(this.End.TechnologyDefinitionName), ydist);
                }

                float xdist = Mathf.Abs(elbowPoint.x - endPoint.x);

                if (curviness > xdist)
                {
                    curviness = xdist;
                    Diagnostics.LogWarning("Curviness of the link between '{0}' and '{1}' is too high. Clamping at '{2}'.", Utils.DataUtils.GetLocalizedTitle(this.Start.TechnologyDefinitionName), Utils.DataUtils.GetLocalizedTitle(this.End.TechnologyDefinitionName), xdist);
                }
            }

            /// <summary>
            /// Only a size change rebuilds the path; a change of position alone leaves it as it is.
            /// </summary>
            private void UITransform_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
            {
                if (sizeChanged)
                    this.RebuildCurve();
            }

            private void End_FilterStateChange(TechnologyItem source, TechnologyItem.FilterState newState, bool instant)
            {
                this.RefreshVisibility(instant);
            }
        }

        /// <summary>
        /// Coroutine that yields after each new link to spread creation over frames; forceCreate
        /// keeps it from dequeuing a link it has just pooled.
        /// </summary>
        public IEnumerator DoReserveLinks()
        {
            for (int i = 0; i < ReserveLinksCount; i++)
            {
                this.linksPool.Enqueue(this.GetOrCreateLink(forceCreate: true));
                yield return null;
            }
        }

        /// <summary>
        /// Bind builds the path with the link's stored curviness, then SetCurviness applies the
        /// widget's value and rebuilds if it differs. Color and visibility are not set here, so
        /// RefreshAllLinks and RefreshViewport must follow.
        /// </summary>
        public void BindLink(TechnologyItem start, TechnologyItem end)
        {
            Link link = this.GetOrCreateLink();

            link.Bind(start, end);
            link.SetCurviness(this.curviness);

            this.activeLinks.Add(link);
        }

        public void UnbindAllLinks()
        {
            // Walks backward so RemoveAt does not shift entries not yet visited.
            for (int i = this.activeLinks.Count - 1; i >= 0; i--)
            {
                Link link = this.activeLinks[i];

                link.Unbind();

                this.activeLinks.RemoveAt(i);

                this.ReleaseLink(link);
            }
        }

        /// <summary>
        /// A link is visible when the span from the start item's left bound to the end item's right
        /// bound overlaps minX..maxX; transform X is taken as the item's center.
        /// </summary>
        public void RefreshViewport(float minX, float maxX)
        {
            for (int i = this.activeLinks.Count, j = 0; j < i; j++)
            {
                Link link = this.activeLinks[j];

                float startMinBound = link.Start.UITransform.X - link.Start.UITransform.Width * 0.5f;
                float endMaxBound = link.End.UITransform.X + link.Start.UITransform.Width * 0.5f;

                link.IsVisible = (startMinBound <= maxX && endMaxBound >= minX);
            }
        }

        /// <summary>
        /// A Locked, Unknown or Available start gives the locked color. A Researched start gives
        /// the completed color when the end is also Researched and the available color otherwise,
        /// and other state values leave the color unchanged.
        /// </summary>
        public void RefreshAllLinks()
        {
            for (int i = this.activeLinks.Count, j = 0; j < i; j++)
            {
                var link = this.activeLinks[j];

                TechnologyStates startState = link.Start.TechnologyState;
                TechnologyStates endState = link.End.TechnologyState;

                switch (startState)
                {
                    case TechnologyStates.Locked:
                    case TechnologyStates.Unknown:
                    case TechnologyStates.Available:
                        link.CurveColor = this.lockedColor;
                        break;
                    case TechnologyStates.Researched:
                        link.CurveColor = endState == TechnologyStates.Researched ? this.completedColor : this.availableColor;
                        break;
                }
            }
        }

        public void RebuildAllCurves()
        {
            for (int i = this.activeLinks.Count, j = 0; j < i; j++)
                this.activeLinks[j].RebuildCurve();
        }

        /// <summary>
        /// The owner must call this each frame for the alpha animations to progress.
        /// </summary>
        public void SpecificUpdate()
        {
            for (int i = this.activeLinks.Count, j = 0; j < i; j++)
                this.activeLinks[j].AlphaMultiplierAnimator.SpecificUpdate();
        }

        /// <summary>
        /// Unloads the animators of both active and pooled links and empties both collections.
        /// </summary>
        protected override void Unload()
        {
            base.Unload();

            for (int i = 0; i < this.activeLinks.Count; i++)
                this.activeLinks[i].Unload();

            this.activeLinks.Clear();

            while (this.linksPool.Count > 0)
                this.linksPool.Dequeue().Unload();
        }

        /// <summary>
        /// Applies inspector edits to live links once loaded: it invalidates the gradient's buffer,
        /// pushes the new curviness and recomputes the colors.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();

            if (!this.Loaded)
                return;

            this.LinksGradient?.InvalidateBufferContent();

            for (int i = 0; i < this.activeLinks.Count; i++)
                this.activeLinks[i].SetCurviness(this.curviness);

            this.RefreshAllLinks();
        }

        /// <summary>
        /// All links share one local-to-global matrix, thickness and gradient, and each final alpha
        /// is the state color's alpha times the animated multiplier.
        /// </summary>
        protected override void Render(UIPrimitiveDrawer drawer)
        {
            Matrix4x4 matrix = this.UITransform.LocalToGlobalMatrix;

            UIGradient gradient = this.LinksGradient;

            for (int i = this.activeLinks.Count, j = 0; j < i; j++)
            {
                var link = this.activeLinks[j];

                if (!link.IsVisible)
                    continue;

                var color = link.CurveColor;
                color.a *= link.AlphaMultiplier;

                drawer.Path(matrix, ref link.PathBuilder, this.thickness, StaticString.Empty, UITexture.White, color, gradient, (UIBlendType)0);
            }
        }

        /// <summary>
        /// Unless forceCreate is set, a pooled link is reused when one is available; a new link
        /// gets the configured animator speed and curve.
        /// </summary>
        private Link GetOrCreateLink(bool forceCreate = false)
        {
            if (!forceCreate && this.linksPool.Count > 0)
                return this.linksPool.Dequeue();

            Link link = new Link();
            link.Load();

            link.AlphaMultiplierAnimator.Speed = this.linksAlphaModifierAnimatorSpeed;
            link.AlphaMultiplierAnimator.Curve = this.linksAlphaModifierAnimatorCurve;

            return link;
        }

        private void ReleaseLink(Link link)
        {
            this.linksPool.Enqueue(link);
        }

        /// <summary>
        /// The setter invalidates the incoming gradient's buffer before storing it; null is stored
        /// without that step.
        /// </summary>
        public UIGradient LinksGradient 
        {
            get
            {
                return this.linksGradient.GetValue();
            }
            set
            {
                if (value is not null)
                {
                    value.InvalidateBufferContent();
                }

                this.linksGradient.SetValue(value);
            }
        }
    }
}
