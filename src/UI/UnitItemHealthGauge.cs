/*
 * Draws a horizontal health bar as stacked rectangle atoms: a contour, a background, then health,
 * regeneration, a point at the health edge and two damage previews. Each of the last five is a
 * copy of the content texture clipped by its own mask rect. Data values enter through public
 * setters that clamp them and call ComputeAllRectsAndSetupAllAtoms. That method turns the local
 * rect, pivot, gauge bounds and data into cached mask rects and rewrites every atom. Style
 * mutators go through private setters, which rebuild only the affected atoms once Loaded. Render
 * then draws the atom ids from AllocateAtoms inside those cached masks.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Unity also runs this widget's lifecycle callbacks in the editor, so the gauge is built and
    /// drawn while a scene is being edited.
    /// </summary>
    [ExecuteInEditMode]
    public class UnitItemHealthGauge : UIWidget
    {
        #region Fields
        /// <summary>
        /// Drawn by the contour atom over the whole widget rect, not clipped by any mask.
        /// </summary>
        [Header("Shape")]
        [SerializeField]
        private UITexture gaugeContour = UITexture.None;
        /// <summary>
        /// Shared by the background, health, regeneration, point and both damage atoms, so changing
        /// it rebuilds all six of them.
        /// </summary>
        [SerializeField]
        private UITexture gaugeContent = UITexture.None;
        /// <summary>
        /// Right end of the fillable span as a fraction of the widget width; gaugeMin is the left
        /// end.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float gaugeMax = 1f;
        /// <summary>
        /// Fraction of the current health width, not of the gauge span, so the point shrinks as
        /// health drops until minPointWidth stops it.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f), Tooltip("Relative to HealthBar")]
        private float pointWidth = 0.05f;
        /// <summary>
        /// Lower clamp for the point width, multiplied by the span between gaugeMin and gaugeMax.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f), Tooltip("Relative to FullGauge")]
        private float minPointWidth = 0.05f;
        /// <summary>
        /// Upper clamp for the point width, multiplied by the same span as minPointWidth.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f), Tooltip("Relative to FullGauge")]
        private float maxPointWidth = 0.05f;

        [Header("Graphics")]
        [SerializeField]
        private Color gaugeContourColor = Color.clear;
        [SerializeField]
        private Color gaugeBackgroundColor = Color.blue;
        [SerializeField]
        private Color pointColor = Color.white;
        [SerializeField]
        private Color regenerationColor = Color.grey;
        [SerializeField]
        private Color damageMinColor = Color.white;
        [SerializeField]
        private Color damageMaxColor = Color.white;
        /// <summary>
        /// Fill color of the health layer, assigned only by the Health setter; until that setter
        /// runs, the health layer keeps Color.clear.
        /// </summary>
        [NonSerialized]
        private Color gaugeColor = Color.clear;

        /// <summary>
        /// Material id restricted to rect primitives; it is resolved into gaugeResolvedMaterial by
        /// Load and OnValidate.
        /// </summary>
        [SerializeField]
        [UIMaterialId(UIPrimitiveType.Rect)]
        private UIMaterialId gaugeMaterial;
        /// <summary>
        /// Shared by all seven rects in Render; it is null after Unload.
        /// </summary>
        private Material gaugeResolvedMaterial;

        /// <summary>
        /// Left end of the fillable span as a fraction of the widget width.
        /// </summary>
        [Header("Shape details")]
        [SerializeField]
        [Range(0f, 1f)]
        private float gaugeMin;
        /// <summary>
        /// Copy of UITransform.LocalRect from the last compute, used as the position of every atom.
        /// </summary>
        private Rect fullGaugeRect = Rect.zero;

        /// <summary>
        /// Serialized so the inspector can preview values; inspector edits skip the setters and are
        /// picked up by OnValidate instead.
        /// </summary>
        [Header("Data")]
        [SerializeField]
        [Range(0f, 1f)]
        private float health;
        [SerializeField]
        [Range(0f, 1f)]
        private float regeneration;
        /// <summary>
        /// Fraction of the gauge span that the preview extends leftward from the health edge; the
        /// same rule holds for maximumDamagePreview.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float minimumDamagePreview;
        [SerializeField]
        [Range(0f, 1f)]
        private float maximumDamagePreview;

        /// <summary>
        /// Local-space clip rects, cached by ComputeAllRectsAndSetupAllAtoms and read by Render
        /// each frame.
        /// </summary>
        private Rect healthMaskRect = Rect.zero;
        private Rect regenMaskRect = Rect.zero;
        private Rect pointMaskRect = Rect.zero;
        private Rect minimumDamageMaskRect = Rect.zero;
        private Rect maximumDamageMaskRect = Rect.zero;
        /// <summary>
        /// Stay Invalid until AllocateAtoms runs, and DeallocateAtoms releases them again.
        /// </summary>
        private UIAtomId contourAtomId = UIAtomId.Invalid;
        private UIAtomId backgroundAtomId = UIAtomId.Invalid;
        private UIAtomId contentAtomId = UIAtomId.Invalid;
        private UIAtomId regenAtomId = UIAtomId.Invalid;
        private UIAtomId pointAtomId = UIAtomId.Invalid;
        private UIAtomId minDamageAtomId = UIAtomId.Invalid;
        private UIAtomId maxDamageAtomId = UIAtomId.Invalid;
        #endregion

        #region Properties
        /// <summary>
        /// The color lookup runs only on the Health setter, so regeneration and damage changes
        /// never recolor the fill.
        /// </summary>
        public float Health
        {
            get => health;
            set
            {
                // The value is compared before it is clamped, so setting 1.5 when health is 1
                // still counts as a change: it clamps back to 1 and recomputes.
                if (!Mathf.Approximately(health, value))
                {
                    health = Mathf.Clamp01(value);
                    GaugeColor = Utils.DataUtils.UIMappers.Health.FindColor(health);
                    // Runs whether or not the widget is Loaded, unlike the private style setters
                    // below.
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }

        public float Regeneration
        {
            get => regeneration;
            set
            {
                if (!Mathf.Approximately(regeneration, value))
                {
                    regeneration = Mathf.Clamp01(value);
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }

        public float MinimumDamagePreview
        {
            get => minimumDamagePreview;
            set
            {
                if (!Mathf.Approximately(minimumDamagePreview, value))
                {
                    minimumDamagePreview = Mathf.Clamp01(value);
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }

        public float MaximumDamagePreview
        {
            get => maximumDamagePreview;
            set
            {
                if (!Mathf.Approximately(maximumDamagePreview, value))
                {
                    maximumDamagePreview = Mathf.Clamp01(value);
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }

        /// <summary>
        /// Only the contour atom uses this texture, so only that atom is rebuilt.
        /// </summary>
        private UITexture GaugeContour
        {
            get => gaugeContour;
            set
            {
                gaugeContour = value;
                if (Loaded)
                {
                    SetupContourAtom();
                }
            }
        }

        /// <summary>
        /// All six content-based atoms copy this texture's coordinates, so each is rebuilt.
        /// </summary>
        private UITexture GaugeContent
        {
            get => gaugeContent;
            set
            {
                gaugeContent = value;
                if (Loaded)
                {
                    SetupBackgroundAtom();
                    SetupContentAtom();
                    SetupRegenAtom();
                    SetupPointAtom();
                    SetupMinDamageAtom();
                    SetupMaxDamageAtom();
                }
            }
        }

        private Color GaugeContourColor
        {
            get => gaugeContourColor;
            set
            {
                gaugeContourColor = value;
                if (Loaded)
                {
                    SetupContourAtom();
                }
            }
        }

        private Color GaugeBackgroundColor
        {
            get => gaugeBackgroundColor;
            set
            {
                gaugeBackgroundColor = value;
                if (Loaded)
                {
                    SetupBackgroundAtom();
                }
            }
        }

        /// <summary>
        /// The Health setter also calls a full recompute afterwards, so the content atom is written
        /// twice on a health change while Loaded.
        /// </summary>
        private Color GaugeColor
        {
            get => gaugeColor;
            set
            {
                gaugeColor = value;
                if (Loaded)
                {
                    SetupContentAtom();
                }
            }
        }

        private Color RegenColor
        {
            get => regenerationColor;
            set
            {
                regenerationColor = value;
                if (Loaded)
                {
                    SetupRegenAtom();
                }
            }
        }

        private Color PointColor
        {
            get => pointColor;
            set
            {
                pointColor = value;
                if (Loaded)
                {
                    SetupPointAtom();
                }
            }
        }

        private Color MinDamageColor
        {
            get => damageMinColor;
            set
            {
                damageMinColor = value;
                if (Loaded)
                {
                    SetupMinDamageAtom();
                }
            }
        }

        private Color MaxDamageColor
        {
            get => damageMaxColor;
            set
            {
                damageMaxColor = value;
                if (Loaded)
                {
                    SetupMaxDamageAtom();
                }
            }
        }

        /// <summary>
        /// Changing a bound moves every mask rect, so the whole gauge is recomputed rather than one
        /// atom.
        /// </summary>
        private float GaugeMin
        {
            get => gaugeMin;
            set
            {
                gaugeMin = value;
                if (Loaded)
                {
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }
        private float GaugeMax
        {
            get => gaugeMax;
            set
            {
                gaugeMax = value;
                if (Loaded)
                {
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }

        private float PointWidth
        {
            get => pointWidth;
            set
            {
                pointWidth = value;
                if (Loaded)
                {
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }

        private float MinPointWidth
        {
            get => minPointWidth;
            set
            {
                minPointWidth = value;
                if (Loaded)
                {
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }

        private float MaxPointWidth
        {
            get => maxPointWidth;
            set
            {
                maxPointWidth = value;
                if (Loaded)
                {
                    ComputeAllRectsAndSetupAllAtoms();
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The material is resolved before the first compute so Render has it from the first frame.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            this.gaugeResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Default, this.gaugeMaterial.Id);
            ComputeAllRectsAndSetupAllAtoms();
        }

        /// <summary>
        /// Only the material reference is dropped here; the atom ids are released by
        /// DeallocateAtoms.
        /// </summary>
        protected override void Unload()
        {
            base.Unload();
            this.gaugeResolvedMaterial = null;
        }

        /// <summary>
        /// Inspector edits write fields directly and skip the setters, so the material and all
        /// rects are rebuilt here. This happens only when Loaded, because the atoms may not exist
        /// otherwise.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            if(Loaded)
            {
                this.gaugeResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Default, this.gaugeMaterial.Id);
                ComputeAllRectsAndSetupAllAtoms();
            }
        }

        /// <summary>
        /// Seven rect atoms, one per layer; every Setup method and Render writes or draws them by
        /// these ids.
        /// </summary>
        protected override void AllocateAtoms()
        {
            base.AllocateAtoms();
            this.contourAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.backgroundAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.contentAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.regenAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.pointAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.minDamageAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.maxDamageAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
        }

        /// <summary>
        /// Releases the same seven ids, then lets the base class clean up, mirroring AllocateAtoms
        /// where the base runs first.
        /// </summary>
        protected override void DeallocateAtoms()
        {
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.contourAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.backgroundAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.contentAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.regenAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.pointAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.minDamageAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.maxDamageAtomId);
            base.DeallocateAtoms();
        }

        /// <summary>
        /// Layers are issued back to front: contour, background, health, regeneration, point, max
        /// damage, then min damage. The min damage preview is issued after the max preview and so
        /// sits over its inner part.
        /// </summary>
        protected override void Render(UIPrimitiveDrawer drawer)
        {
            // Contour
            drawer.Rect(ref this.contourAtomId, this.gaugeContour, this.gaugeResolvedMaterial);

            // Background
            drawer.Rect(ref this.backgroundAtomId, this.gaugeContent, this.gaugeResolvedMaterial);

            // Content
            drawer.BeginMask(UITransform.LocalToGlobalMatrix, this.healthMaskRect);
            // The content atom covers the full widget rect, and the health mask limits what shows
            // to the span from the gauge start to the health edge.
            drawer.Rect(ref this.contentAtomId, this.gaugeContent, this.gaugeResolvedMaterial);
            drawer.EndMask();

            // Regen
            if (Health < 1f)
            {
                // Skipped at full health; its mask starts at the health edge, which would be the
                // gauge end.
                drawer.BeginMask(UITransform.LocalToGlobalMatrix, this.regenMaskRect);
                drawer.Rect(ref this.regenAtomId, this.gaugeContent, this.gaugeResolvedMaterial);
                drawer.EndMask();
            }

            // Point
            if (this.pointWidth > 0f && Health > 0f && Health < 1f)
            {
                // Drawn only for health strictly between 0 and 1, matching the zero width
                // ComputeAllRectsAndSetupAllAtoms gives the point at full health.
                drawer.BeginMask(UITransform.LocalToGlobalMatrix, this.pointMaskRect);
                drawer.Rect(ref this.pointAtomId, this.gaugeContent, this.gaugeResolvedMaterial);
                drawer.EndMask();
            }

            // Max Damage Preview
            if (MaximumDamagePreview > 0f)
            {
                // Skipped at zero because the 1-pixel minimum would otherwise never apply and the
                // mask would be empty.
                drawer.BeginMask(UITransform.LocalToGlobalMatrix, this.maximumDamageMaskRect);
                drawer.Rect(ref this.maxDamageAtomId, this.gaugeContent, this.gaugeResolvedMaterial);
                drawer.EndMask();
            }

            // Min Damage Preview
            if (MinimumDamagePreview > 0f)
            {
                drawer.BeginMask(UITransform.LocalToGlobalMatrix, this.minimumDamageMaskRect);
                drawer.Rect(ref this.minDamageAtomId, this.gaugeContent, this.gaugeResolvedMaterial);
                drawer.EndMask();
            }
        }
        #endregion

        #region Style
        /// <summary>
        /// Names the style system uses to look up this widget's own entries; the color entries
        /// below reuse names shared with other widgets.
        /// </summary>
        private static class StyleItemIdentifiers
        {
            public static readonly StaticString GaugeContour = new StaticString("Gauge Contour");
            public static readonly StaticString GaugeContent = new StaticString("Gauge Content");
            public static readonly StaticString GaugeMin = new StaticString("Gauge Min");
            public static readonly StaticString GaugeMax = new StaticString("Gauge Max");
            public static readonly StaticString PointWidth = new StaticString("Point Width");
            public static readonly StaticString PointMinWidth = new StaticString("Point Min Width");
            public static readonly StaticString PointMaxWidth = new StaticString("Point Max Width");
            public static readonly StaticString GaugeContourColor = new StaticString("Gauge Contour Color");
        }

        /// <summary>
        /// Each set pairs a style name with a getter that reads the field and a setter that goes
        /// through the property, so style changes rebuild atoms when Loaded. The damage colors have
        /// no entry here.
        /// </summary>
        private static class Mutators
        {
            public static readonly MutatorSet<UnitItemHealthGauge, UITexture> GaugeContour = new MutatorSet<UnitItemHealthGauge, UITexture>(
                StyleItemIdentifiers.GaugeContour,
                t => t.GaugeContour,
                (t, x) => t.GaugeContour = x);

            public static readonly MutatorSet<UnitItemHealthGauge, UITexture> GaugeContent = new MutatorSet<UnitItemHealthGauge, UITexture>(
                StyleItemIdentifiers.GaugeContent,
                t => t.GaugeContent,
                (t, x) => t.GaugeContent = x);

            public static readonly MutatorSet<UnitItemHealthGauge, float> GaugeMin = new MutatorSet<UnitItemHealthGauge, float>(
                StyleItemIdentifiers.GaugeMin,
                t => t.gaugeMin,
                (t, x) => t.GaugeMin = x);

            public static readonly MutatorSet<UnitItemHealthGauge, float> GaugeMax = new MutatorSet<UnitItemHealthGauge, float>(
                StyleItemIdentifiers.GaugeMax,
                t => t.gaugeMax,
                (t, x) => t.GaugeMax = x);

            public static readonly MutatorSet<UnitItemHealthGauge, float> PointWidth = new MutatorSet<UnitItemHealthGauge, float>(
                StyleItemIdentifiers.PointWidth,
                t => t.pointWidth,
                (t, x) => t.PointWidth = x);

            public static readonly MutatorSet<UnitItemHealthGauge, float> PointMinWidth = new MutatorSet<UnitItemHealthGauge, float>(
                StyleItemIdentifiers.PointMinWidth,
                t => t.minPointWidth,
                (t, x) => t.MinPointWidth = x);

            public static readonly MutatorSet<UnitItemHealthGauge, float> PointMaxWidth = new MutatorSet<UnitItemHealthGauge, float>(
                StyleItemIdentifiers.PointMaxWidth,
                t => t.maxPointWidth,
                (t, x) => t.MaxPointWidth = x);

            public static readonly MutatorSet<UnitItemHealthGauge, Color> GaugeContourColor = new MutatorSet<UnitItemHealthGauge, Color>(
                StyleItemIdentifiers.GaugeContourColor,
                t => t.gaugeContourColor,
                (t, x) => t.GaugeContourColor = x);

            public static readonly MutatorSet<UnitItemHealthGauge, Color> BackgroundColor = new MutatorSet<UnitItemHealthGauge, Color>(
                Helpers.StyleItemIdentifiers.BackgroundColor,
                t => t.gaugeBackgroundColor,
                (t, x) => t.GaugeBackgroundColor = x);

            /// <summary>
            /// The shared handle color entry drives the point at the health edge.
            /// </summary>
            public static readonly MutatorSet<UnitItemHealthGauge, Color> HandleColor = new MutatorSet<UnitItemHealthGauge, Color>(
                Helpers.StyleItemIdentifiers.HandleColor,
                t => t.pointColor,
                (t, x) => t.PointColor = x);

            /// <summary>
            /// The shared next-bar color entry drives the regeneration layer.
            /// </summary>
            public static readonly MutatorSet<UnitItemHealthGauge, Color> NextBarColor = new MutatorSet<UnitItemHealthGauge, Color>(
                Helpers.StyleItemIdentifiers.NextBarColor,
                t => t.regenerationColor,
                (t, x) => t.RegenColor = x);
        }

        /// <summary>
        /// Registers all eleven mutator sets with the style receiver.
        /// </summary>
        [MutatorsProvider]
        private static void LoadStyles(MutatorsReceiver receiver)
        {
            receiver.Add(Mutators.GaugeContour);
            receiver.Add(Mutators.GaugeContent);
            receiver.Add(Mutators.GaugeMin);
            receiver.Add(Mutators.GaugeMax);
            receiver.Add(Mutators.PointWidth);
            receiver.Add(Mutators.PointMinWidth);
            receiver.Add(Mutators.PointMaxWidth);
            receiver.Add(Mutators.GaugeContourColor);
            receiver.Add(Mutators.BackgroundColor);
            receiver.Add(Mutators.HandleColor);
            receiver.Add(Mutators.NextBarColor);
        }
        #endregion

        /// <summary>
        /// Example with a local width of 200 and pivot x of 0.5, so mid is 100. With gaugeMin 0.1
        /// and gaugeMax 0.9 the gauge spans -80 to 80, a width of 160. Health 0.5 then puts the
        /// health edge at 0. Every layer is placed relative to that edge.
        /// </summary>
        private void ComputeAllRectsAndSetupAllAtoms()
        {
            Rect worldRect = UITransform.LocalRect;
            this.fullGaugeRect = worldRect;
            // X values are measured from the pivot, so the fractions are shifted left by the
            // pivot's share of the width.
            float mid = worldRect.width * UITransform.Pivot.x;
            Rect gaugeRect = this.fullGaugeRect;
            gaugeRect.xMin = this.fullGaugeRect.width * this.gaugeMin - mid;
            gaugeRect.xMax = this.fullGaugeRect.width * this.gaugeMax - mid;

            float healthWidth = gaugeRect.width * this.health;
            float minPointWidth = gaugeRect.width * this.minPointWidth;
            float maxPointWidth = gaugeRect.width * this.maxPointWidth;
            // With the widths from the example, healthWidth 80 times 0.05 is 4. That is clamped to
            // the range 8 to 8, giving 8, so the point mask runs from -4 to 4.
            float pointWidth = this.pointWidth > 0f && Health != 1f ? Mathf.Clamp(healthWidth * this.pointWidth, minPointWidth, maxPointWidth) : 0f;
            float regenWidth = gaugeRect.width * this.regeneration;
            float minimumDamagePreviewWidth = gaugeRect.width * this.MinimumDamagePreview;
            float maximumDamagePreviewWidth = gaugeRect.width * this.MaximumDamagePreview;

            this.healthMaskRect = gaugeRect;
            // For a tiny health such as 0.004, the width is 0.64 and the check below widens it to
            // 1 so some health stays visible.
            this.healthMaskRect.xMax = this.healthMaskRect.xMin + healthWidth;
            // Gauge is smaller than 1 pixel : we want it to be at least one pixel
            if(Health > 0f && this.healthMaskRect.width < 1f)
            {
                this.healthMaskRect.xMax = this.healthMaskRect.xMin + 1f;
            }

            this.pointMaskRect = gaugeRect;
            // The point is centred on the health edge, and both sides are cut to the gauge so it
            // never spills past either end.
            this.pointMaskRect.xMin = Mathf.Max(this.healthMaskRect.xMax - (pointWidth / 2f), gaugeRect.xMin);
            this.pointMaskRect.xMax = Mathf.Min(this.healthMaskRect.xMax + (pointWidth / 2f), gaugeRect.xMax);
            
            this.regenMaskRect = gaugeRect;
            // Regeneration starts where health ends. With regeneration 0.75 its width is 120, and
            // the end is capped at the gauge end of 80.
            this.regenMaskRect.xMin = this.healthMaskRect.xMax;
            this.regenMaskRect.xMax = Mathf.Min(this.regenMaskRect.xMin + regenWidth, gaugeRect.xMax);
            // Gauge is smaller than 1 pixel : we want it to be at least one pixel
            if(Regeneration > 0f && this.regenMaskRect.width < 1f)
            {
                this.regenMaskRect.xMax = this.regenMaskRect.xMin + 1f;
            }

            this.minimumDamageMaskRect = gaugeRect;
            this.minimumDamageMaskRect.xMax = this.healthMaskRect.xMax;
            // Damage previews grow leftward from the health edge into the health fill. A preview
            // of 0.1 gives 16, so the mask runs from -16 to 0; this start is not cut at the gauge
            // start.
            this.minimumDamageMaskRect.xMin = this.minimumDamageMaskRect.xMax - minimumDamagePreviewWidth;
            // Gauge is smaller than 1 pixel : we want it to be at least one pixel
            if(MinimumDamagePreview > 0f && this.minimumDamageMaskRect.width < 1f)
            {
                this.minimumDamageMaskRect.xMin = this.minimumDamageMaskRect.xMax - 1;
            }

            this.maximumDamageMaskRect = gaugeRect;
            this.maximumDamageMaskRect.xMax = this.healthMaskRect.xMax;
            this.maximumDamageMaskRect.xMin = this.maximumDamageMaskRect.xMax - maximumDamagePreviewWidth;
            // Gauge is smaller than 1 pixel : we want it to be at least one pixel
            if(MaximumDamagePreview > 0f && this.maximumDamageMaskRect.width < 1f)
            {
                this.maximumDamageMaskRect.xMin = this.maximumDamageMaskRect.xMax - 1;
            }

            // The rects above are only read by Render, but the atoms take fullGaugeRect and the
            // current colors, so they are rewritten here too.
            SetupAllAtoms();
        }

        private void SetupAllAtoms()
        {
            SetupContourAtom();
            SetupBackgroundAtom();
            SetupContentAtom();
            SetupRegenAtom();
            SetupPointAtom();
            SetupMinDamageAtom();
            SetupMaxDamageAtom();
        }

        /// <summary>
        /// RequestAsset is called before the coordinates are read, so the texture is asked for on
        /// each rebuild. The -1 values leave gradient, stroke and material overrides unset.
        /// </summary>
        private void SetupContourAtom()
        {
            this.gaugeContour.RequestAsset();
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = this.fullGaugeRect,
                Texcoords = this.gaugeContour.Coordinates,
                Color = this.gaugeContourColor,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                TransformId = UITransform.MatrixAtomId.Index,
                GradientId = -1,
                StrokeWidth = -1,
                MaterialPropertyOverridesId = -1,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.contourAtomId, ref data);
        }

        private void SetupBackgroundAtom()
        {
            SetupGaugeContentAtom(ref this.backgroundAtomId, this.gaugeBackgroundColor);
        }

        private void SetupContentAtom()
        {
            SetupGaugeContentAtom(ref this.contentAtomId, this.gaugeColor);
        }

        private void SetupRegenAtom()
        {
            SetupGaugeContentAtom(ref this.regenAtomId, this.regenerationColor);
        }

        private void SetupPointAtom()
        {
            SetupGaugeContentAtom(ref this.pointAtomId, this.pointColor);
        }

        private void SetupMinDamageAtom()
        {
            SetupGaugeContentAtom(ref this.minDamageAtomId, this.damageMinColor);
        }

        private void SetupMaxDamageAtom()
        {
            SetupGaugeContentAtom(ref this.maxDamageAtomId, this.damageMaxColor);
        }

        /// <summary>
        /// The atom always covers the full widget rect, even when gaugeMin or gaugeMax trim the
        /// span. The masks in Render pick which slice of the texture each layer shows, so the
        /// texture is not stretched per layer. The six callers differ only in color.
        /// </summary>
        private void SetupGaugeContentAtom(ref UIAtomId atomId, Color color)
        {
            this.gaugeContent.RequestAsset();
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = this.fullGaugeRect,
                Texcoords = this.gaugeContent.Coordinates,
                Color = color,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                TransformId = UITransform.MatrixAtomId.Index,
                GradientId = -1,
                StrokeWidth = -1,
                MaterialPropertyOverridesId = -1,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref atomId, ref data);
        }
    }
}
