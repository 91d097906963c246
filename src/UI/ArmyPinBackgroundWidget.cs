/*
 * Draws an army pin background as three stacked parts (top, middle and bottom) cut from the
 * widget's local rect, plus four highlight layers that each repeat the same three-part shape inset
 * by their own margins. The widget computes its base rects first, and each HighlightParams reads
 * them through its client reference to derive its own rects, so every full recompute runs base
 * first and highlights second. Each part is a rect atom whose data is rewritten when a colour,
 * gradient, texture, height, margin or alpha modifier changes through its setter. Rendering draws
 * the two highlight pairs, in an order chosen by a flag, before the three base parts, and two
 * style items drive the inner and outer highlight alpha modifiers.
 */
using Cyrotor;
using UnityEngine;
using UnityEngine.Serialization;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI
{
    [ExecuteInEditMode]
    public partial class ArmyPinBackgroundWidget : UIWidget
    {
        [System.Serializable]
        public partial class HighlightParams
        {
            #region Properties

            /// <summary>
            /// Setting margins recomputes this layer's rects from the client's base rects and
            /// rewrites its three atoms; it reads the client without a null check, so it needs a
            /// client already bound through SetClient or AllocateAtoms.
            /// </summary>
            public RectMargins Margins
            {
                get => margins;
                set
                {
                    margins = value;
                    ComputeRectsAndSetupAtoms();
                }
            }

            [SerializeField, FormerlySerializedAs("Margins")]
            private RectMargins margins;

            /// <summary>
            /// One colour is shared by all three parts, and its alpha is scaled by AlphaModifier
            /// when atoms are written, so the setter rewrites all three atoms.
            /// </summary>
            public Color Color
            {
                get => color;
                set
                {
                    this.color = value;
                    this.SetupTopAtom();
                    this.SetupMiddleAtom();
                    this.SetupBottomAtom();
                }
            }

            [SerializeField, FormerlySerializedAs("Color")]
            private Color color;

            /// <summary>
            /// Invalidates the new gradient's buffer content, stores it in the serialized reference
            /// and rewrites only the top atom; a null value leaves the atom with GradientId -1.
            /// </summary>
            public UIGradient TopGradient
            {
                get => topGradient.GetValue();
                set
                {
                    value?.InvalidateBufferContent();
                    topGradient.SetValue(value);
                    SetupTopAtom();
                }
            }

            [SerializeField, FormerlySerializedAs("TopGradient")]
            private UIGradient.Reference topGradient;

            public UIGradient MiddleGradient
            {
                get => middleGradient.GetValue();
                set
                {
                    value?.InvalidateBufferContent();
                    middleGradient.SetValue(value);
                    SetupMiddleAtom();
                }
            }

            [SerializeField, FormerlySerializedAs("MiddleGradient")]
            private UIGradient.Reference middleGradient;

            public UIGradient BottomGradient
            {
                get => bottomGradient.GetValue();
                set
                {
                    value?.InvalidateBufferContent();
                    bottomGradient.SetValue(value);
                    SetupBottomAtom();
                }
            }

            [SerializeField, FormerlySerializedAs("BottomGradient")]
            private UIGradient.Reference bottomGradient;

            /// <summary>
            /// Scales the colour's alpha for every part, for example colour alpha 0.8 with modifier
            /// 0.5 gives 0.4; a value approximately equal to the current one returns early, so no
            /// atom is rewritten.
            /// </summary>
            public float AlphaModifier
            {
                get => alphaModifier;
                set
                {
                    if (Mathf.Approximately(alphaModifier, value))
                    {
                        return;
                    }

                    alphaModifier = value;
                    SetupTopAtom();
                    SetupMiddleAtom();
                    SetupBottomAtom();
                }
            }
            
            #endregion
            
            /// <summary>
            /// Sets or clears the owner whose base rects, stroke textures, transform and material
            /// this layer uses; with a client the rects are recomputed at once, and with null later
            /// atom writes return early.
            /// </summary>
            public void SetClient(ArmyPinBackgroundWidget client)
            {
                this.client = client;
                if (client != null)
                {
                    ComputeRectsAndSetupAtoms();
                }
            }

            /// <summary>
            /// Allocates the three rect atoms and binds the layer, then derives rects from whatever
            /// base rects the widget holds at that moment; ComputeRectsAndSetupAllAtoms on the
            /// widget refreshes them after base rects change.
            /// </summary>
            public void AllocateAtoms(ArmyPinBackgroundWidget client)
            {
                this.topRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
                this.middleRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
                this.bottomRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
                this.client = client;
                this.ComputeRectsAndSetupAtoms();
            }

            /// <summary>
            /// Clears the client before releasing the ids, so any setter called afterwards returns
            /// inside SetupAtom instead of writing to released atoms.
            /// </summary>
            public void DeallocateAtoms()
            {
                this.client = null;
                UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.topRectId);
                UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.middleRectId);
                UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.bottomRectId);
            }

            /// <summary>
            /// Unity writes inspector edits straight into the serialized fields without running the
            /// setters, so this invalidates all three gradients and, when bound, recomputes rects
            /// and rewrites the atoms.
            /// </summary>
            public void OnValidate()
            {
                this.TopGradient?.InvalidateBufferContent();
                this.MiddleGradient?.InvalidateBufferContent();
                this.BottomGradient?.InvalidateBufferContent();
                
                if (client != null)
                {
                    ComputeRectsAndSetupAtoms();
                }
            }

            /// <summary>
            /// Each part is narrowed by Left and Right; the top part moves toward larger y by Top
            /// and keeps its height. For example, a base top rect x 0..50, y 0..18 with Left 2,
            /// Right 3 and Top 4 becomes x 2..47, y 4..22.
            /// </summary>
            public void ComputeRectsAndSetupAtoms()
            {
                topRect = client.baseTopRect;
                topRect.xMin += margins.Left;
                topRect.xMax -= margins.Right;
                topRect.yMin += margins.Top;
                topRect.yMax += margins.Top;
                
                // The middle part is shrunk by Top and Bottom, for example base y 17..74 with Top
                // 4 and Bottom 5 becomes y 21..69.
                middleRect = client.baseMiddleRect;
                middleRect.xMin += margins.Left;
                middleRect.xMax -= margins.Right;
                middleRect.yMin += margins.Top;
                middleRect.yMax -= margins.Bottom;

                // The bottom part moves toward smaller y by Bottom and keeps its height, so with
                // Bottom 5 a base y 73..100 becomes 68..95.
                bottomRect = client.baseBottomRect;
                bottomRect.xMin += margins.Left;
                bottomRect.xMax -= margins.Right;
                bottomRect.yMin -= margins.Bottom;
                bottomRect.yMax -= margins.Bottom;

                SetupTopAtom();
                SetupMiddleAtom();
                SetupBottomAtom();
            }

            /// <summary>
            /// Writes the top part: its rect, the colour faded by the alpha modifier, its
            /// gradient and the widget's top stroke texture.
            /// </summary>
            public void SetupTopAtom()
            {
                // Without a client the stroke texture falls back to UITexture.None, though
                // SetupAtom then returns before using it.
                this.SetupAtom(ref this.topRectId, this.topRect, this.TopGradient, this.client != null ? this.client.TopStrokeTexture : UITexture.None);
            }

            /// <summary>
            /// Writes the middle part: its rect, the colour faded by the alpha modifier, its
            /// gradient and the widget's middle stroke texture.
            /// </summary>
            public void SetupMiddleAtom()
            {
                this.SetupAtom(ref this.middleRectId, this.middleRect, this.MiddleGradient, this.client != null ? this.client.MiddleStrokeTexture : UITexture.None);
            }

            /// <summary>
            /// Writes the bottom part: its rect, the colour faded by the alpha modifier, its
            /// gradient and the widget's bottom stroke texture.
            /// </summary>
            public void SetupBottomAtom()
            {
                this.SetupAtom(ref this.bottomRectId, this.bottomRect, this.BottomGradient, this.client != null ? this.client.BottomStrokeTexture : UITexture.None);
            }

            /// <summary>
            /// Shared writer for the three parts: it returns while unbound; otherwise it fills a
            /// rect primitive with the alpha-scaled colour, the gradient's atom index or -1 for
            /// none, the stroke texture's coordinates and the client's transform matrix atom, so
            /// the rect uses the same transform as the widget's base parts.
            /// </summary>
            private void SetupAtom(ref UIAtomId atomId, Rect rect, UIGradient gradient, UITexture strokeTexture)
            {
                if (this.client == null)
                {
                    return;
                }
                // The size is requested before the texture's Coordinates are copied into
                // Texcoords.
                strokeTexture.RequestSize();
                Color atomColor = this.color;
                atomColor.a *= this.alphaModifier;
                var data = new UIPrimitiveRectData()
                {
                    Color = atomColor,
                    GradientId = gradient != null ? gradient.GetAtomId().Index : -1,
                    MaterialPropertyOverridesId = -1,
                    Position = rect,
                    TexTransform = AffineTransform2d.Identity,
                    TransformId = this.client.UITransform.MatrixAtomId.Index,
                    Texcoords = strokeTexture.Coordinates,
                    TexSlicingSize = RectMargins.None,
                    TexSlicingUvs = RectMargins.None,
                    Flags = 0,
                    StrokeWidth = -1f
                };
                UIAtomContainer<UIPrimitiveRectData>.SetData(ref atomId, ref data);
            }

            /// <summary>
            /// Draws the three parts with the client's stroke textures and shape material; the
            /// client is dereferenced directly, so this is only valid while the layer is bound.
            /// </summary>
            public void Render(UIPrimitiveDrawer drawer)
            {
                var materialId = client.shapeMaterial.Id;
                drawer.Rect(ref topRectId, client.TopStrokeTexture, materialId);
                drawer.Rect(ref middleRectId, client.MiddleStrokeTexture, materialId);
                drawer.Rect(ref bottomRectId, client.BottomStrokeTexture, materialId);
            }

            #region Members

            /// <summary>
            /// Starts at 1, which leaves the colour's alpha unchanged until the widget pushes its
            /// inner or outer modifier in AllocateAtoms.
            /// </summary>
            private float alphaModifier = 1f;
            
            /// <summary>
            /// Owner widget; it is null before AllocateAtoms or SetClient and after
            /// DeallocateAtoms, and while null every SetupAtom call does nothing.
            /// </summary>
            private ArmyPinBackgroundWidget client;
            /// <summary>
            /// Rects derived from the client's base rects; they are private and not marked
            /// SerializeField, so Unity does not save them and they are rebuilt by
            /// ComputeRectsAndSetupAtoms.
            /// </summary>
            private Rect topRect;
            private Rect middleRect;
            private Rect bottomRect;
            /// <summary>
            /// Atom ids from UIAtomContainer, valid between AllocateAtoms and DeallocateAtoms.
            /// </summary>
            private UIAtomId topRectId;
            private UIAtomId middleRectId;
            private UIAtomId bottomRectId;
            
            #endregion
        }

        #region Properties
        
        /// <summary>
        /// Fill texture of the base top part; setting it rewrites only the base top atom, while the
        /// stroke textures below belong to the highlight layers.
        /// </summary>
        private UITexture TopTexture
        {
            get => topTexture;
            set
            {
                topTexture = value;
                SetupBaseTopAtom();
            }
        }
        [SerializeField, Header("Shape")]
        private UITexture topTexture = UITexture.None;

        private UITexture MiddleTexture
        {
            get => middleTexture;
            set
            {
                middleTexture = value;
                SetupBaseMiddleAtom();
            }
        }
        [SerializeField]
        private UITexture middleTexture = UITexture.None;

        private UITexture BottomTexture
        {
            get => bottomTexture;
            set
            {
                bottomTexture = value;
                SetupBaseBottomAtom();
            }
        }
        [SerializeField]
        private UITexture bottomTexture = UITexture.None;

        /// <summary>
        /// The stroke textures are stored on the widget but drawn by the highlight layers, so
        /// changing one rewrites the matching part in all four layers.
        /// </summary>
        private UITexture TopStrokeTexture
        {
            get => topStrokeTexture;
            set
            {
                topStrokeTexture = value;
                innerHighlight1.SetupTopAtom();
                innerHighlight2.SetupTopAtom();
                outerHighlight1.SetupTopAtom();
                outerHighlight2.SetupTopAtom();
            }
        }
        [SerializeField]
        private UITexture topStrokeTexture = UITexture.None;

        private UITexture MiddleStrokeTexture
        {
            get => middleStrokeTexture;
            set
            {
                middleStrokeTexture = value;
                innerHighlight1.SetupMiddleAtom();
                innerHighlight2.SetupMiddleAtom();
                outerHighlight1.SetupMiddleAtom();
                outerHighlight2.SetupMiddleAtom();
            }
        }
        [SerializeField]
        private UITexture middleStrokeTexture = UITexture.None;

        private UITexture BottomStrokeTexture
        {
            get => bottomStrokeTexture;
            set
            {
                bottomStrokeTexture = value;
                innerHighlight1.SetupBottomAtom();
                innerHighlight2.SetupBottomAtom();
                outerHighlight1.SetupBottomAtom();
                outerHighlight2.SetupBottomAtom();
            }
        }
        [SerializeField]
        private UITexture bottomStrokeTexture = UITexture.None;

        /// <summary>
        /// The base gradients follow the same steps as the highlight ones: invalidate the new
        /// value's buffer content, store it, then rewrite one base atom.
        /// </summary>
        private UIGradient TopGradient
        {
            get => topGradient.GetValue();
            set
            {
                value?.InvalidateBufferContent();
                topGradient.SetValue(value);
                SetupBaseTopAtom();
            }
        }
        [SerializeField]
        private UIGradient.Reference topGradient;

        private UIGradient MiddleGradient
        {
            get => middleGradient.GetValue();
            set
            {
                value?.InvalidateBufferContent();
                middleGradient.SetValue(value);
                SetupBaseMiddleAtom();
            }
        }
        [SerializeField]
        private UIGradient.Reference middleGradient;

        private UIGradient BottomGradient
        {
            get => bottomGradient.GetValue();
            set
            {
                value?.InvalidateBufferContent();
                bottomGradient.SetValue(value);
                SetupBaseBottomAtom();
            }
        }
        [SerializeField]
        private UIGradient.Reference bottomGradient;

        /// <summary>
        /// The colour setters skip the atom rewrite when the value is unchanged.
        /// </summary>
        private Color TopColor
        {
            get => topColor;
            set
            {
                if (this.topColor != value)
                {
                    this.topColor = value;
                    this.SetupBaseTopAtom();
                }
            }
        }
        [SerializeField]
        private Color topColor = new Color(0.77f, 0.77f, 0.77f);

        private Color MiddleColor
        {
            get => middleColor;
            set
            {
                if (this.middleColor != value)
                {
                    this.middleColor = value;
                    this.SetupBaseMiddleAtom();
                }
            }
        }
        [SerializeField]
        private Color middleColor = new Color(0.77f, 0.77f, 0.77f);

        private Color BottomColor
        {
            get => bottomColor;
            set
            {
                if (this.bottomColor != value)
                {
                    this.bottomColor = value;
                    this.SetupBaseBottomAtom();
                }
            }
        }
        [SerializeField]
        private Color bottomColor = new Color(0.77f, 0.77f, 0.77f);

        /// <summary>
        /// A height moves the boundary between parts, so a change recomputes every base and
        /// highlight rect instead of a single atom.
        /// </summary>
        private float TopHeight
        {
            get => topHeight;
            set
            {
                if (!Mathf.Approximately(topHeight, value))
                {
                    topHeight = value;
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }
        [SerializeField]
        private float topHeight = 18f;

        private float BottomHeight
        {
            get => bottomHeight;
            set
            {
                if (!Mathf.Approximately(bottomHeight, value))
                {
                    bottomHeight = value;
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }
        [SerializeField]
        private float bottomHeight = 27f;

        /// <summary>
        /// Two inner and two outer highlight layers; each pair shares one alpha modifier.
        /// </summary>
        [SerializeField, Header("Inner highlights")]
        private HighlightParams innerHighlight1 = new();

        [SerializeField]
        private HighlightParams innerHighlight2 = new();
        
        /// <summary>
        /// Pushes the modifier into both inner layers, whose own setters rewrite their atoms; an
        /// approximately equal value does nothing, and the style mutator writes through this
        /// property.
        /// </summary>
        private float InnerHighlightAlphaModifier
        {
            get => innerHighlightAlphaModifier;
            set
            {
                if (Mathf.Approximately(innerHighlightAlphaModifier, value))
                {
                    return;
                }

                innerHighlightAlphaModifier = value;
                this.innerHighlight1.AlphaModifier = value;
                this.innerHighlight2.AlphaModifier = value;
            }
        }
        /// <summary>
        /// Defaults to 0, which gives the inner highlight atoms alpha 0 until a style or the
        /// inspector sets a value.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float innerHighlightAlphaModifier;
        
        [SerializeField, Header("Outer highlights")]
        private HighlightParams outerHighlight1 = new();

        [SerializeField]
        private HighlightParams outerHighlight2 = new();
        
        /// <summary>
        /// Pushes the modifier into both outer layers, with the same early return as the inner one.
        /// </summary>
        private float OuterHighlightAlphaModifier
        {
            get => outerHighlightAlphaModifier;
            set
            {
                if (Mathf.Approximately(outerHighlightAlphaModifier, value))
                {
                    return;
                }

                outerHighlightAlphaModifier = value;
                this.outerHighlight1.AlphaModifier = value;
                this.outerHighlight2.AlphaModifier = value;
            }
        }
        [SerializeField, Range(0f, 1f)]
        private float outerHighlightAlphaModifier;
        
        /// <summary>
        /// Material used for every base and highlight part; the highlight layers read it through
        /// their client.
        /// </summary>
        [SerializeField, UIMaterialId] 
        private UIMaterialId shapeMaterial;

        /// <summary>
        /// When true the outer pair is drawn after the inner pair; when false the inner pair is
        /// drawn last.
        /// </summary>
        [SerializeField]
        private bool renderOuterOnTopOfInner = false;

        #endregion
        
        #region Style

        /// <summary>
        /// Names that the style system uses as keys for the two float mutators.
        /// </summary>
        public static class StyleItems
        {
            public static readonly StaticString InnerHighlightAlphaModifier = "Inner Highlight Alpha Modifier";
            public static readonly StaticString OuterHighlightAlphaModifier = "Outer Highlight Alpha Modifier";
        }

        /// <summary>
        /// Each mutator reads the raw field and writes through the property, so a styled value
        /// reaches the highlight layers and rewrites their atoms.
        /// </summary>
        private static class Mutators
        {
            public static readonly MutatorSet<ArmyPinBackgroundWidget, float> InnerHighlightAlphaModifier = new
                MutatorSet
                    <ArmyPinBackgroundWidget, float>(
                        StyleItems.InnerHighlightAlphaModifier,
                        t => t.innerHighlightAlphaModifier,
                        (t, x) => t.InnerHighlightAlphaModifier = x);
            
            public static readonly MutatorSet<ArmyPinBackgroundWidget, float> OuterHighlightAlphaModifier = new
                MutatorSet
                    <ArmyPinBackgroundWidget, float>(
                        StyleItems.OuterHighlightAlphaModifier,
                        t => t.outerHighlightAlphaModifier,
                        (t, x) => t.OuterHighlightAlphaModifier = x);
        }

        /// <summary>
        /// Registered through the MutatorsProvider attribute; adds both float mutators to the
        /// receiver.
        /// </summary>
        [Cyrotor.UI.Styles.Scene.MutatorsProvider]
        private static void LoadStyles(Cyrotor.UI.Styles.Scene.MutatorsReceiver receiver)
        {
            receiver.Add<ArmyPinBackgroundWidget, float>(Mutators.InnerHighlightAlphaModifier);
            receiver.Add<ArmyPinBackgroundWidget, float>(Mutators.OuterHighlightAlphaModifier);
        }

        #endregion

        #region Widget implementation

        /// <summary>
        /// Requests sizes for all six fill and stroke textures, then builds every rect and atom
        /// from the current local rect.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            this.topTexture.RequestSize();
            this.middleTexture.RequestSize();
            this.bottomTexture.RequestSize();
            this.topStrokeTexture.RequestSize();
            this.middleStrokeTexture.RequestSize();
            this.bottomStrokeTexture.RequestSize();
            
            this.ComputeRectsAndSetupAllAtoms();
        }

        /// <summary>
        /// Before Load nothing is refreshed and edited values are only stored. After Load the base
        /// gradients are invalidated, all rects and atoms are rebuilt, and then each highlight
        /// layer refreshes its own gradients and atoms.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            if (!Loaded)
            {
                return;
            }
            
            this.TopGradient?.InvalidateBufferContent();
            this.MiddleGradient?.InvalidateBufferContent();
            this.BottomGradient?.InvalidateBufferContent();
            
            this.ComputeRectsAndSetupAllAtoms();
            innerHighlight1.OnValidate();
            innerHighlight2.OnValidate();
            outerHighlight1.OnValidate();
            outerHighlight2.OnValidate();
        }

        /// <summary>
        /// Base atoms are allocated before the layers bind, then the serialized modifiers are
        /// pushed into the layers; a modifier approximately equal to a layer's current value leaves
        /// that layer unchanged.
        /// </summary>
        protected override void AllocateAtoms()
        {
            this.baseTopRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.baseMiddleRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.baseBottomRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            innerHighlight1.AllocateAtoms(this);
            innerHighlight2.AllocateAtoms(this);
            outerHighlight1.AllocateAtoms(this);
            outerHighlight2.AllocateAtoms(this);
            innerHighlight1.AlphaModifier = innerHighlightAlphaModifier;
            innerHighlight2.AlphaModifier = innerHighlightAlphaModifier;
            outerHighlight1.AlphaModifier = outerHighlightAlphaModifier;
            outerHighlight2.AlphaModifier = outerHighlightAlphaModifier;
        }

        /// <summary>
        /// The highlight layers are released first, which clears their client, and then the base
        /// atoms.
        /// </summary>
        protected override void DeallocateAtoms()
        {
            innerHighlight1.DeallocateAtoms();
            innerHighlight2.DeallocateAtoms();
            outerHighlight1.DeallocateAtoms();
            outerHighlight2.DeallocateAtoms();
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.baseTopRectId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.baseMiddleRectId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.baseBottomRectId);
        }

        /// <summary>
        /// Every part's position comes from the local rect, so once the widget is loaded any change
        /// to it rebuilds all rects and atoms.
        /// </summary>
        protected override void OnTransformLocalRectChanged()
        {
            if (!Loaded)
            {
                return;
            }
            this.ComputeRectsAndSetupAllAtoms();
        }

        /// <summary>
        /// The highlights are drawn first and the three base parts last.
        /// </summary>
        protected override void Render(UIPrimitiveDrawer drawer)
        {
            if (renderOuterOnTopOfInner)
            {
                outerHighlight1.Render(drawer);
                outerHighlight2.Render(drawer);
                innerHighlight1.Render(drawer);
                innerHighlight2.Render(drawer);
            }
            else
            {
                innerHighlight1.Render(drawer);
                innerHighlight2.Render(drawer);
                outerHighlight1.Render(drawer);
                outerHighlight2.Render(drawer);
            }

            var materialId = this.shapeMaterial.Id;
            drawer.Rect(ref baseTopRectId, topTexture, materialId);
            drawer.Rect(ref baseMiddleRectId, middleTexture, materialId);
            drawer.Rect(ref baseBottomRectId, bottomTexture, materialId);
        }

        #endregion

        /// <summary>
        /// Splits the local rect vertically: the top part takes topHeight from yMin, the bottom
        /// part takes bottomHeight up to yMax, and the middle part spans the space between them.
        /// For example, local y 0..100 with heights 18 and 27 gives top 0..18, bottom 73..100 and
        /// middle 17..74. The base atoms are written before the layers recompute because the layers
        /// read these base rects.
        /// </summary>
        private void ComputeRectsAndSetupAllAtoms()
        {
            var localRect = UITransform.LocalRect;
            this.baseTopRect = localRect;
            this.baseMiddleRect = localRect;
            this.baseBottomRect = localRect;
            
            this.baseTopRect.yMax = this.baseTopRect.yMin + this.topHeight;
            
            this.baseBottomRect.yMin = this.baseBottomRect.yMax - this.bottomHeight;

            // The middle part overlaps each neighbour by one unit, so no gap is left between
            // parts.
            this.baseMiddleRect.yMin = this.baseTopRect.yMax - 1f;
            this.baseMiddleRect.yMax = this.baseBottomRect.yMin + 1f;

            SetupBaseTopAtom();
            SetupBaseMiddleAtom();
            SetupBaseBottomAtom();
            
            innerHighlight1.ComputeRectsAndSetupAtoms();
            innerHighlight2.ComputeRectsAndSetupAtoms();
            outerHighlight1.ComputeRectsAndSetupAtoms();
            outerHighlight2.ComputeRectsAndSetupAtoms();
        }

        /// <summary>
        /// Writes the base top atom from the top fill texture, the colour, the optional gradient
        /// (-1 when none) and the widget's own transform atom; the middle and bottom writers differ
        /// only in the fields they read.
        /// </summary>
        private void SetupBaseTopAtom()
        {
            this.topTexture.RequestSize();
            var data = new UIPrimitiveRectData()
            {
                Color = this.topColor,
                GradientId = this.TopGradient != null ? this.TopGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = this.baseTopRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = UITransform.MatrixAtomId.Index,
                Texcoords = this.topTexture.Coordinates,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0,
                StrokeWidth = -1f
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.baseTopRectId, ref data);
        }
        
        

        private void SetupBaseMiddleAtom()
        {
            this.middleTexture.RequestSize();
            var data = new UIPrimitiveRectData()
            {
                Color = this.middleColor,
                GradientId = this.MiddleGradient != null ? this.MiddleGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = this.baseMiddleRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = UITransform.MatrixAtomId.Index,
                Texcoords = this.middleTexture.Coordinates,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0,
                StrokeWidth = -1f
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.baseMiddleRectId, ref data);
        }

        private void SetupBaseBottomAtom()
        {
            this.bottomTexture.RequestSize();
            var data = new UIPrimitiveRectData()
            {
                Color = this.bottomColor,
                GradientId = this.BottomGradient != null ? this.BottomGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = this.baseBottomRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = UITransform.MatrixAtomId.Index,
                Texcoords = this.bottomTexture.Coordinates,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0,
                StrokeWidth = -1f
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.baseBottomRectId, ref data);
        }

        #region Members

        /// <summary>
        /// These stay Invalid until AllocateAtoms replaces them.
        /// </summary>
        private UIAtomId baseTopRectId = UIAtomId.Invalid;
        private UIAtomId baseMiddleRectId = UIAtomId.Invalid;
        private UIAtomId baseBottomRectId = UIAtomId.Invalid;
        
        /// <summary>
        /// Base part rects in local space, which the highlight layers use as their starting point.
        /// </summary>
        private Rect baseTopRect;
        private Rect baseMiddleRect;
        private Rect baseBottomRect;

        #endregion
    }
}
