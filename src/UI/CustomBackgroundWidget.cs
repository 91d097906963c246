/*
 * Draws a framed panel as four stacked rectangle primitives (outer border, background, highlight
 * and inner border) that share one shape texture, one inset rectangle and one set of slicing
 * values. Load requests the shape asset and then calls ComputeRectsAndSetupAllAtoms, which insets
 * the transform's local rect by the outer margin, writes the stroke thicknesses into per-layer
 * material overrides and rebuilds the data of all four atoms. Property setters, which the style
 * mutators also go through, store the new value and, once the widget is loaded, rebuild either the
 * one affected atom or all of them. Render then submits the atoms back to front, skipping a border
 * layer whose thickness is not above float.Epsilon.
 */
using Cyrotor;
using Cyrotor.Mercury.UI.Helpers;
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Cyrotor.UI.Styles.Scene;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Each visual layer has a colour and an optional gradient, and the two border layers also have
    /// a thickness. Every layer is drawn with the same shape, localRect and slicing values, so
    /// changing one of those affects all four layers.
    /// </summary>
    public class CustomBackgroundWidget : UIWidget, IBackgroundWidget
    {
        [SerializeField]
        private UITexture shape = Cyrotor.UI.UITexture.None;

        [SerializeField]
        private Color outerBorderColor = new Color(0.03921569f, 0.07843138f, 0.11764706f, 0.29803923f);

        [SerializeField]
        private UIGradient.Reference outerBorderGradient;

        /// <summary>
        /// Written as StrokeThickness into outerBorderMaterialOverrides; when it is zero or
        /// negative, Render does not draw the outer border at all.
        /// </summary>
        [SerializeField]
        private float outerBorderThickness = 2f;

        /// <summary>
        /// Taken off every side of the transform's LocalRect to produce localRect. For a 100x40
        /// rect at the origin with margin 4, the result runs x 4..96 and y 4..36, which is 92x32. A
        /// negative margin grows the rect, and a margin over half the width leaves xMin greater
        /// than xMax.
        /// </summary>
        [SerializeField]
        private float outerBorderMargin;

        [SerializeField]
        private Color borderColor = new Color(1f, 223f / 255f, 149f / 255f, 1f);

        /// <summary>
        /// Not serialized; its StrokeThickness is rewritten by ComputeRectsAndSetupAllAtoms each
        /// time, and its atom index is fetched per resolved material in SetupOuterBorderAtom.
        /// </summary>
        [NonSerialized]
        private Cyrotor.UI.Renderers.UIMaterialPropertyOverrides outerBorderMaterialOverrides = new Cyrotor.UI.Renderers.UIMaterialPropertyOverrides();

        /// <summary>
        /// Cached by SetupOuterBorderAtom and read by Render; it stays null until the first setup
        /// runs.
        /// </summary>
        private Material outerBorderResolvedMaterial;

        [SerializeField]
        private UIGradient.Reference borderGradient;

        [SerializeField]
        private float borderThickness = 1f;

        /// <summary>
        /// Receives both StrokeThickness and a StrokeOffset of minus the border thickness; the
        /// outer border overrides get no offset.
        /// </summary>
        [NonSerialized]
        private Cyrotor.UI.Renderers.UIMaterialPropertyOverrides borderMaterialOverrides = new Cyrotor.UI.Renderers.UIMaterialPropertyOverrides();

        private Material borderResolvedMaterial;

        [SerializeField]
        private Color backgroundColor = new Color(47f / 255f, 47f / 255f, 64f / 255f, 0.8509804f);

        [SerializeField]
        private UIGradient.Reference backgroundGradient;

        private Material backgroundResolvedMaterial;

        /// <summary>
        /// Defaults to fully transparent, but the highlight atom is still submitted on every
        /// Render.
        /// </summary>
        [SerializeField]
        private Color highlightColor = Color.clear;

        [SerializeField]
        private UIGradient.Reference highlightGradient;

        /// <summary>
        /// Passed as TexSlicingUvs to all four atoms and also scaled into local units by
        /// ComputeLocalMargins.
        /// </summary>
        [SerializeField]
        private RectMargins textureSlicingUvs;

        [SerializeField]
        private RectMargins textureSlicingSize = new RectMargins(1f ,1f ,1f ,1f);

        private Material highlightResolvedMaterial;

        /// <summary>
        /// Inset rectangle used as Position by all four atoms. Setters that rebuild a single atom
        /// reuse the last value, so it stays current only because margin, thickness, visibility and
        /// layout changes run ComputeRectsAndSetupAllAtoms.
        /// </summary>
        private Rect localRect;

        /// <summary>
        /// Stays Invalid until AllocateAtoms runs; Render and the setup methods pass these ids by
        /// ref to the atom container.
        /// </summary>
        private Cyrotor.UI.UIAtomId outerBorderRectAtomId = Cyrotor.UI.UIAtomId.Invalid;

        private Cyrotor.UI.UIAtomId borderRectAtomId = Cyrotor.UI.UIAtomId.Invalid;

        private Cyrotor.UI.UIAtomId backgroundRectAtomId = Cyrotor.UI.UIAtomId.Invalid;

        private Cyrotor.UI.UIAtomId highlightRectAtomId = Cyrotor.UI.UIAtomId.Invalid;

        /// <summary>
        /// All four atoms take their Texcoords from the shape, so the setter rebuilds all of them;
        /// localRect is not recomputed here.
        /// </summary>
        public UITexture Shape
        {
            get
            {
                return this.shape;
            }
            set
            {
                this.shape = value;
                if (this.Loaded)
                {
                    this.SetupAllAtoms();
                }
            }
        }

        public Color OuterBorderColor
        {
            get
            {
                return this.outerBorderColor;
            }
            set
            {
                this.outerBorderColor = value;
                if (this.Loaded)
                {
                    this.SetupOuterBorderAtom();
                }
            }
        }

        /// <summary>
        /// The incoming gradient's buffer is invalidated before it is stored. A null value is
        /// allowed and makes the atom's GradientId -1.
        /// </summary>
        public UIGradient OuterBorderGradient
        {
            get
            {
                return this.outerBorderGradient.GetValue();
            }
            set
            {
                value?.InvalidateBufferContent();
                this.outerBorderGradient.SetValue(value);
                if (this.Loaded)
                {
                    this.SetupOuterBorderAtom();
                }
            }
        }

        /// <summary>
        /// Thickness is held in the material overrides, not in the atom data, so the setter takes
        /// the full recompute path rather than SetupOuterBorderAtom alone.
        /// </summary>
        public float OuterBorderThickness
        {
            get
            {
                return this.outerBorderThickness;
            }
            set
            {
                this.outerBorderThickness = value;
                if (this.Loaded)
                {
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }

        /// <summary>
        /// The margin changes localRect, which every atom uses, so all atoms are recomputed.
        /// </summary>
        public float OuterBorderMargin
        {
            get
            {
                return this.outerBorderMargin;
            }
            set
            {
                this.outerBorderMargin = value;
                if (this.Loaded)
                {
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }

        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }
            set
            {
                this.borderColor = value;
                if (this.Loaded)
                {
                    this.SetupBorderAtom();
                }
            }
        }

        public UIGradient BorderGradient
        {
            get
            {
                return this.borderGradient.GetValue();
            }
            set
            {
                // The gradient is stored before its buffer is invalidated; the other gradient
                // setters invalidate first.
                this.borderGradient.SetValue(value);
                value?.InvalidateBufferContent();
                if (this.Loaded)
                {
                    this.SetupBorderAtom();
                }
            }
        }

        /// <summary>
        /// Both StrokeThickness and the negative StrokeOffset derive from this value, so the
        /// overrides must be rewritten by the full recompute.
        /// </summary>
        public float BorderThickness
        {
            get
            {
                return this.borderThickness;
            }
            set
            {
                this.borderThickness = value;
                if (this.Loaded)
                {
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                this.backgroundColor = value;
                if (this.Loaded)
                {
                    this.SetupBackgroundAtom();
                }
            }
        }

        /// <summary>
        /// A null gradient leaves the background with GradientId -1 and only its flat colour.
        /// </summary>
        public UIGradient BackgroundGradient
        {
            get
            {
                return this.backgroundGradient.GetValue();
            }
            set
            {
                value?.InvalidateBufferContent();
                this.backgroundGradient.SetValue(value);
                if (this.Loaded)
                {
                    this.SetupBackgroundAtom();
                }
            }
        }

        public Color HighlightColor
        {
            get
            {
                return this.highlightColor;
            }
            set
            {
                this.highlightColor = value;
                if (this.Loaded)
                {
                    this.SetupHighlightAtom();
                }
            }
        }

        public UIGradient HighlightGradient
        {
            get
            {
                return this.highlightGradient.GetValue();
            }
            set
            {
                value?.InvalidateBufferContent();
                this.highlightGradient.SetValue(value);
                if (this.Loaded)
                {
                    this.SetupHighlightAtom();
                }
            }
        }

        /// <summary>
        /// Submission order is the paint order: the outer border goes first and the inner border
        /// last, so the inner border sits over the background and highlight. The thickness checks
        /// use float.Epsilon, so a thickness of 0 or below draws nothing for that border.
        /// </summary>
        protected override void Render(Cyrotor.UI.UIPrimitiveDrawer drawer)
        {
            if (this.outerBorderThickness > float.Epsilon)
            {
                drawer.Rect(ref this.outerBorderRectAtomId, this.shape, this.outerBorderResolvedMaterial);
            }
            drawer.Rect(ref this.backgroundRectAtomId, this.shape, this.backgroundResolvedMaterial);
            drawer.Rect(ref this.highlightRectAtomId, this.shape, this.highlightResolvedMaterial);
            if (this.borderThickness > float.Epsilon)
            {
                drawer.Rect(ref this.borderRectAtomId, this.shape, this.borderResolvedMaterial);
            }
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only when
        /// UNITY_EDITOR is defined.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        private void EditorRenderSlicingLines(Cyrotor.UI.UIPrimitiveDrawer drawer)
        {
        }

        /// <summary>
        /// Converts the slicing UVs into local-space guide positions. The horizontal scale is
        /// height*Aspect and the vertical scale is width/Aspect. For a 200x50 rect at the origin
        /// with Aspect 2, both scales are 100, so Left 0.1 gives 10, Right 0.1 gives 190, Top 0.2
        /// gives 20 and Bottom 0.2 gives 30.
        /// </summary>
        private RectMargins ComputeLocalMargins()
        {
            Rect localRect = this.UITransform.LocalRect;
            Vector2 shapeSize = this.shape.WidthHeight;
            Vector2 aspectScaledSize = new Vector2(localRect.height * this.shape.Aspect, localRect.width / this.shape.Aspect);
            return new RectMargins(localRect.xMin + this.textureSlicingUvs.Left * aspectScaledSize.x, localRect.xMax - this.textureSlicingUvs.Right * aspectScaledSize.x, localRect.yMin + this.textureSlicingUvs.Top * aspectScaledSize.y, localRect.yMax - this.textureSlicingUvs.Bottom * aspectScaledSize.y);
        }
        /// <summary>
        /// This is the only place that sets localRect and the stroke overrides, and the single-atom
        /// setups read both. It therefore has to run before them after any layout or thickness
        /// change.
        /// </summary>
        private void ComputeRectsAndSetupAllAtoms()
        {
            // Starts again from the transform's current rect each time, so repeated calls do not
            // shrink the rect repeatedly.
            this.localRect = UITransform.LocalRect;
            this.localRect.xMin += this.outerBorderMargin;
            this.localRect.xMax -= this.outerBorderMargin;
            this.localRect.yMin += this.outerBorderMargin;
            this.localRect.yMax -= this.outerBorderMargin;

            this.outerBorderMaterialOverrides.SetFloatValue(Helpers.UIMaterialUtils.StrokeThickness, this.outerBorderThickness);

            this.borderMaterialOverrides.SetFloatValue(Helpers.UIMaterialUtils.StrokeThickness, this.borderThickness);
            // The inner border gets an offset of minus its own thickness; with thickness 1 the
            // StrokeOffset is -1.
            this.borderMaterialOverrides.SetFloatValue(Helpers.UIMaterialUtils.StrokeOffset, -this.borderThickness);

            this.SetupAllAtoms();
        }

        /// <summary>
        /// Rebuilds atom data from the current localRect without recomputing it; the shape asset is
        /// requested only when the shape is defined.
        /// </summary>
        private void SetupAllAtoms()
        {
            if (shape.IsDefined)
            {
                shape.RequestAsset();
            }
            this.SetupOuterBorderAtom();
            this.SetupBorderAtom();
            this.SetupBackgroundAtom();
            this.SetupHighlightAtom();
        }

        /// <summary>
        /// Allocates one rect atom per layer; the ids are later filled by the setup methods and
        /// consumed by Render.
        /// </summary>
        protected override void AllocateAtoms()
        {
            this.outerBorderRectAtomId = Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.Allocate();
            this.borderRectAtomId = Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.Allocate();
            this.backgroundRectAtomId = Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.Allocate();
            this.highlightRectAtomId = Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.Allocate();
        }

        /// <summary>
        /// Each id is passed by ref so the container can update the field it releases.
        /// </summary>
        protected override void DeallocateAtoms()
        {
            Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.Deallocate(ref this.outerBorderRectAtomId);
            Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.Deallocate(ref this.borderRectAtomId);
            Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.Deallocate(ref this.backgroundRectAtomId);
            Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.Deallocate(ref this.highlightRectAtomId);
        }

        /// <summary>
        /// Runs the base load first and then requests the shape asset, so the first full atom build
        /// happens after both.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            this.shape.RequestAsset();
            this.ComputeRectsAndSetupAllAtoms();
        }

        protected override void Unload()
        {
            base.Unload();
        }

        /// <summary>
        /// Inspector edits write the serialized fields directly and bypass the setters. This
        /// re-invalidates every non-null gradient and rebuilds the geometry and atoms, but only
        /// while the widget is loaded.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            if (this.Loaded)
            {
                this.BorderGradient?.InvalidateBufferContent();
                this.HighlightGradient?.InvalidateBufferContent();
                this.BackgroundGradient?.InvalidateBufferContent();
                this.OuterBorderGradient?.InvalidateBufferContent();
                this.ComputeRectsAndSetupAllAtoms();
            }
        }

        /// <summary>
        /// Visibility changes trigger a full recompute while the widget is loaded, after the base
        /// handler has run.
        /// </summary>
        protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
        {
            base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
            if (this.Loaded)
            {
                this.ComputeRectsAndSetupAllAtoms();
            }
        }

        /// <summary>
        /// Sealed, so subclasses cannot drop the recompute. localRect is derived from the
        /// transform's LocalRect and would otherwise be left stale.
        /// </summary>
        protected sealed override void OnTransformLocalRectChanged()
        {
            if (this.Loaded)
            {
                this.ComputeRectsAndSetupAllAtoms();
            }
        }

        /// <summary>
        /// Resolves the distance-field stroke material, and passes its materialIds to the overrides
        /// to get the index of the overrides block that matches that material. GradientId falls
        /// back to -1 without a gradient, and StrokeWidth is set to -1.
        /// </summary>
        private void SetupOuterBorderAtom()
        {
            this.outerBorderResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Quad, UIBlendType.TransparentNoAlphaBlending, Helpers.UIMaterialUtils.DistanceFieldStroke.Id, out var materialIds);
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = this.localRect,
                Texcoords = this.shape.Coordinates,
                Color = this.outerBorderColor,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = this.textureSlicingSize,
                TexSlicingUvs = this.textureSlicingUvs,
                TransformId = this.UITransform.MatrixAtomId.Index,
                GradientId = this.OuterBorderGradient?.GetAtomId().Index ?? (-1),
                StrokeWidth = -1f,
                MaterialPropertyOverridesId = this.outerBorderMaterialOverrides.GetAtomId(materialIds).Index,
                Flags = 0u
            };
            // The slicing mode is applied after the initializer has filled the data struct, just
            // before the struct is stored.
            data.SetSlicingMode(UIImage.TextureSlicingModeEnum.ThreePartEX);
            // Copies the finished struct into the container slot for this atom id; Render later
            // draws that slot.
            Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.SetData(ref this.outerBorderRectAtomId, ref data);
        }

        /// <summary>
        /// Matches the outer border setup, but uses borderColor, the border gradient and
        /// borderMaterialOverrides, whose StrokeOffset is negative.
        /// </summary>
        private void SetupBorderAtom()
        {
            this.borderResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Quad, UIBlendType.TransparentNoAlphaBlending, Helpers.UIMaterialUtils.DistanceFieldStroke.Id, out var materialIds);
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = this.localRect,
                Texcoords = this.shape.Coordinates,
                Color = this.borderColor,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = this.textureSlicingSize,
                TexSlicingUvs = this.textureSlicingUvs,
                TransformId = this.UITransform.MatrixAtomId.Index,
                GradientId = this.BorderGradient?.GetAtomId().Index ?? (-1),
                StrokeWidth = -1f,
                MaterialPropertyOverridesId = this.borderMaterialOverrides.GetAtomId(materialIds).Index,
                Flags = 0u
            };
            data.SetSlicingMode(UIImage.TextureSlicingModeEnum.ThreePartEX);
            Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.SetData(ref this.borderRectAtomId, ref data);
        }

        /// <summary>
        /// Uses the plain distance-field material rather than the stroke variant, discards its
        /// material ids and passes -1 as MaterialPropertyOverridesId, so no thickness or offset
        /// applies to the fill.
        /// </summary>
        private void SetupBackgroundAtom()
        {
            this.backgroundResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Quad, UIBlendType.TransparentNoAlphaBlending, Helpers.UIMaterialUtils.DistanceField.Id, out var _);
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = this.localRect,
                Texcoords = this.shape.Coordinates,
                Color = this.backgroundColor,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = this.textureSlicingSize,
                TexSlicingUvs = this.textureSlicingUvs,
                TransformId = this.UITransform.MatrixAtomId.Index,
                GradientId = this.BackgroundGradient?.GetAtomId().Index ?? (-1),
                StrokeWidth = -1f,
                MaterialPropertyOverridesId = -1,
                Flags = 0u
            };
            data.SetSlicingMode(UIImage.TextureSlicingModeEnum.ThreePartEX);
            Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.SetData(ref this.backgroundRectAtomId, ref data);
        }

        /// <summary>
        /// Built the same way as the background but with the highlight colour and gradient, and
        /// drawn immediately after the background.
        /// </summary>
        private void SetupHighlightAtom()
        {
            this.highlightResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Quad, UIBlendType.TransparentNoAlphaBlending, Helpers.UIMaterialUtils.DistanceField.Id, out var _);
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Position = this.localRect,
                Texcoords = this.shape.Coordinates,
                Color = this.highlightColor,
                TexTransform = AffineTransform2d.Identity,
                TexSlicingSize = this.textureSlicingSize,
                TexSlicingUvs = this.textureSlicingUvs,
                TransformId = this.UITransform.MatrixAtomId.Index,
                GradientId = this.HighlightGradient?.GetAtomId().Index ?? (-1),
                StrokeWidth = -1f,
                MaterialPropertyOverridesId = -1,
                Flags = 0u
            };
            data.SetSlicingMode(UIImage.TextureSlicingModeEnum.ThreePartEX);
            Cyrotor.UI.UIAtomContainer<Cyrotor.UI.UIPrimitiveRectData>.SetData(ref this.highlightRectAtomId, ref data);
        }

        /// <summary>
        /// Registers twelve style mutators, one for each styleable property, so the style system
        /// can read and write these values on a widget.
        /// </summary>
        [MutatorsProvider]
        private static void LoadStyles(MutatorsReceiver receiver)
        {
            receiver.Add(Mutators.OuterBorderColor);
            receiver.Add(Mutators.OuterBorderGradient);
            receiver.Add(Mutators.OuterBorderThickness);
            receiver.Add(Mutators.OuterBorderMargin);
            receiver.Add(Mutators.BorderColor);
            receiver.Add(Mutators.BorderGradient);
            receiver.Add(Mutators.BorderThickness);
            receiver.Add(Mutators.BackgroundColor);
            receiver.Add(Mutators.BackgroundGradient);
            receiver.Add(Mutators.HighlightColor);
            receiver.Add(Mutators.HighlightGradient);
            receiver.Add(Mutators.Shape);
        }

        /// <summary>
        /// Each MutatorSet pairs a style identifier with a getter and a setter delegate. Every
        /// setter goes through the public property, so the Loaded check and the matching atom
        /// rebuild still apply. Colour and thickness getters read the fields directly, while
        /// gradient and shape getters go through the properties.
        /// </summary>
        private static class Mutators
        {
            public static readonly MutatorSet<CustomBackgroundWidget, Color> OuterBorderColor = new MutatorSet<CustomBackgroundWidget, Color>(StyleItemIdentifiers.OuterBorderColor, (CustomBackgroundWidget t) => t.outerBorderColor, delegate (CustomBackgroundWidget t, Color v)
            {
                t.OuterBorderColor = v;
            });

            /// <summary>
            /// The getter returns the referenced gradient through the property, which may be null
            /// when none is set.
            /// </summary>
            public static readonly MutatorSet<CustomBackgroundWidget, Cyrotor.UI.UIGradient> OuterBorderGradient = new MutatorSet<CustomBackgroundWidget, Cyrotor.UI.UIGradient>(StyleItemIdentifiers.OuterBorderGradient, (CustomBackgroundWidget t) => t.OuterBorderGradient, delegate (CustomBackgroundWidget t, Cyrotor.UI.UIGradient v)
            {
                t.OuterBorderGradient = v;
            });

            public static readonly MutatorSet<CustomBackgroundWidget, float> OuterBorderThickness = new MutatorSet<CustomBackgroundWidget, float>(StyleItemIdentifiers.OuterBorderThickness, (CustomBackgroundWidget t) => t.outerBorderThickness, delegate (CustomBackgroundWidget t, float v)
            {
                t.OuterBorderThickness = v;
            });

            public static readonly MutatorSet<CustomBackgroundWidget, float> OuterBorderMargin = new MutatorSet<CustomBackgroundWidget, float>(StyleItemIdentifiers.OuterBorderMargin, (CustomBackgroundWidget t) => t.outerBorderMargin, delegate (CustomBackgroundWidget t, float v)
            {
                t.OuterBorderMargin = v;
            });

            public static readonly MutatorSet<CustomBackgroundWidget, Color> BorderColor = new MutatorSet<CustomBackgroundWidget, Color>(StyleItemIdentifiers.BorderColor, (CustomBackgroundWidget t) => t.borderColor, delegate (CustomBackgroundWidget t, Color v)
            {
                t.BorderColor = v;
            });

            public static readonly MutatorSet<CustomBackgroundWidget, Cyrotor.UI.UIGradient> BorderGradient = new MutatorSet<CustomBackgroundWidget, Cyrotor.UI.UIGradient>(StyleItemIdentifiers.BorderGradient, (CustomBackgroundWidget t) => t.BorderGradient, delegate (CustomBackgroundWidget t, Cyrotor.UI.UIGradient v)
            {
                t.BorderGradient = v;
            });

            public static readonly MutatorSet<CustomBackgroundWidget, float> BorderThickness = new MutatorSet<CustomBackgroundWidget, float>(StyleItemIdentifiers.BorderThickness, (CustomBackgroundWidget t) => t.borderThickness, delegate (CustomBackgroundWidget t, float v)
            {
                t.BorderThickness = v;
            });

            public static readonly MutatorSet<CustomBackgroundWidget, Color> BackgroundColor =
                new MutatorSet<CustomBackgroundWidget, Color>(StyleItemIdentifiers.BackgroundColor, (CustomBackgroundWidget t) => t.backgroundColor, delegate (CustomBackgroundWidget t, Color v)
                {
                    t.BackgroundColor = v;
                });

            public static readonly MutatorSet<CustomBackgroundWidget, Cyrotor.UI.UIGradient> BackgroundGradient = new MutatorSet<CustomBackgroundWidget, Cyrotor.UI.UIGradient>(StyleItemIdentifiers.BackgroundGradient, (CustomBackgroundWidget t) => t.BackgroundGradient, delegate (CustomBackgroundWidget t, Cyrotor.UI.UIGradient v)
            {
                t.BackgroundGradient = v;
            });

            public static readonly MutatorSet<CustomBackgroundWidget, Color> HighlightColor = new MutatorSet<CustomBackgroundWidget, Color>(StyleItemIdentifiers.HighlightColor, (CustomBackgroundWidget t) => t.highlightColor, delegate (CustomBackgroundWidget t, Color v)
            {
                t.HighlightColor = v;
            });

            public static readonly MutatorSet<CustomBackgroundWidget, Cyrotor.UI.UIGradient> HighlightGradient = new MutatorSet<CustomBackgroundWidget, Cyrotor.UI.UIGradient>(StyleItemIdentifiers.HighlightGradient, (CustomBackgroundWidget t) => t.HighlightGradient, delegate (CustomBackgroundWidget t, Cyrotor.UI.UIGradient v)
            {
                t.HighlightGradient = v;
            });

            /// <summary>
            /// Setting the shape through a style rebuilds all four atoms, because Shape's setter
            /// calls SetupAllAtoms.
            /// </summary>
            public static readonly MutatorSet<CustomBackgroundWidget, UITexture> Shape = new MutatorSet<CustomBackgroundWidget, UITexture>(StyleItemIdentifiers.Shape, (CustomBackgroundWidget t) => t.Shape, delegate (CustomBackgroundWidget t, UITexture v)
            {
                t.Shape = v;
            });
        }
    }
}
