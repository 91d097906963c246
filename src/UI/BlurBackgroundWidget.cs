using System;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Draws two squircle atoms over the same rect: the blurred layer first, then the tinted colour
    /// layer on top. Both use the corner radii and a fade derived from FadeEndSize.
    /// </summary>
    [ExecuteInEditMode]
    public class BlurBackgroundWidget : UIWidget
    {
        #region atoms
        /// <summary>
        /// This Atom is used to recolorize the blurred layout
        /// This atom needs to correspond to the size of the widget.
        /// </summary>
        UIAtomId coloredAtomId = UIAtomId.Invalid;
        /// <summary>
        /// This Atom is used to draw the blurred layout
        /// </summary>
        UIAtomId bluredAtomId = UIAtomId.Invalid;
        #endregion

        #region fields
        //additional Color to the blur 
        [SerializeField] Color blurColor = Color.white;
        /// <summary>
        /// Color of the Widget.
        /// </summary>
        [Header("Color")]
        [SerializeField] Color color = new Color(69.0f / 255.0f, 63.0f / 255.0f, 101.0f / 255, 0.5f);

        /// <summary>
        /// Defines the radius, how round the corners of the Widget should get.
        /// </summary>
        [Header("Squircle")]
        [SerializeField] float topLeftCornerRadius = 0;
        [SerializeField] float topRightCornerRadius = 0;
        [SerializeField] float bottomLeftCornerRadius = 0;
        [SerializeField] float bottomRightCornerRadius = 0;
        /// <summary>
        /// How long the fading effect should last at the end of the gradient.
        /// Works the same as for radial backgrounds.
        /// </summary>
        [SerializeField]
        [Min(0)]
        float fadeEndSize = 0;

        /// <summary>
        /// Which Pixelshader to use.
        /// </summary>
        [Header("Blur")]
        [SerializeField, UIMaterialId(UIPrimitiveType.Squircle)]
        UIMaterialId material;

        [SerializeField] UIGradient.Reference blurGradient;
        /// <summary>
        /// Behaviour of the blurred layout on transparent areas of the contents
        /// </summary>
        [SerializeField] UIBlur.PreserveAlphaPolicyEnum preserveAlpha;
        /// <summary>
        /// The blur mechanic
        /// </summary>
        [NonSerialized] UIBlurDrawer blurDrawer;
        /// <summary>
        /// An optional <see cref="UIGradient"/> used on the color of the gradient.
        /// </summary>
        [SerializeField]
        UIGradient.Reference gradient;

        [NonSerialized]
        UIMaterialPropertyOverrides blurPropertyBlock;
        #endregion

        #region Properties
        public UIGradient Gradient
        {
            get { return gradient.GetValue(); }
            // The buffer is invalidated before the gradient is stored so changed keys are
            // re-uploaded. The faded copy is then rebuilt and the atom refreshed, because the atom
            // only references colorGradientWithFadeEnd.
            set
            {
                value?.InvalidateBufferContent();

                gradient.SetValue(value);

                var relativeFadeEnd = ComputeRelativeFadeEnd();
                ComputeColorGradient(relativeFadeEnd);

                SetupColorAtom();
            }
        }

        public UIGradient BlurGradient
        {
            get
            {
                return blurGradient.GetValue();
            }
            set
            {
                value?.InvalidateBufferContent();

                blurGradient.SetValue(value);

                var relativeFadeEnd = ComputeRelativeFadeEnd();
                ComputeBlurGradient(relativeFadeEnd);

                SetupBlurAtom();
            }
        }

        /// <summary>
        /// Gets or sets the radius of the corresponding corners of the widget.
        /// </summary>
        public float TopLeftCornerRadius
        {
            get
            {
                return topLeftCornerRadius;
            }
            set
            {
                topLeftCornerRadius = value;
                SetupAllAtoms(); 
            }
        }

        public float TopRightCornerRadius
        {
            get
            {
                return topRightCornerRadius;
            }
            set
            {
                topRightCornerRadius = value;
                SetupAllAtoms();
            }
        }

        public float BottomLeftCornerRadius
        {
            get
            {
                return bottomLeftCornerRadius;
            }
            set
            {
                bottomLeftCornerRadius = value;
                SetupAllAtoms();
            }
        }

        public float BottomRightCornerRadius
        {
            get
            {
                return bottomRightCornerRadius;
            }
            set
            {
                bottomRightCornerRadius = value;
                SetupAllAtoms();
            }
        }

        /// <summary>
        /// Gets or sets the length on non relative Data of the fade.
        /// This length is constant, regardless of the size of this widget.
        /// 
        /// </summary>
        public float FadeEndSize
        {
            get
            {
                return fadeEndSize;
            }
            set
            {
                // Negative sizes are clamped to zero, matching the Min(0) on the field. An
                // unchanged value skips the rebuild.
                value = Mathf.Max(0.0f , value);
                if (!Mathf.Approximately(fadeEndSize, value))
                {
                    fadeEndSize = value;
                    ComputeAllGradients();
                    SetupAllAtoms();
                }
            }
        }



        #endregion

        protected override void Load()
        {
            base.Load();

            ComputeAllGradients();
            SetupAllAtoms();
        }

        // disposes of the UIBlurDrawer instance
        protected override void Unload()
        {
            // Unload assumes blurDrawer is usable, since Dispose is called on it without a check.
            blurDrawer.Dispose();

            base.Unload();
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Only rebuilds once loaded, because atoms and UITransform data exist only after Load.
            if (Loaded)
            {
                Gradient?.InvalidateBufferContent();
                BlurGradient?.InvalidateBufferContent();

                ComputeAllGradients();
                SetupAllAtoms();
            }
        }

        #region squircle atoms 
        // allocates the atoms of the parent class as well as the two squircle atoms
        protected override void AllocateAtoms()
        {
            base.AllocateAtoms();

            coloredAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            bluredAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
        }

        // deallocates the atoms of the parent class as well as the two squircle atoms
        protected override void DeallocateAtoms()
        {
            base.DeallocateAtoms();

            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref coloredAtomId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref bluredAtomId);
        }
        #endregion

        protected override void OnTransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
        {
            // if size has been changed, re-compute relative fade and re-setup all atoms
            if (sizeChanged)
            {
                ComputeAllGradients();
                SetupAllAtoms();
            }
        }

        protected override void Render(UIPrimitiveDrawer drawer)
        {
            // Two or more offset screens on the stack are read here as needing a transform. With
            // CombinedWithSiblingRequirement, transparent areas are preserved only in that case.
            bool transformIsNeeded = drawer.CurrentOffsetScreenStackSize >= 2;
            bool preserveTransparentAreas = preserveAlpha == UIBlur.PreserveAlphaPolicyEnum.Always ||
                                             (preserveAlpha == UIBlur.PreserveAlphaPolicyEnum.CombinedWithSiblingRequirement && transformIsNeeded);
            var localRect = UITransform.LocalRect;
            var localToGlobalMatrix = UITransform.LocalToGlobalMatrix;

            // Material overrides must be gathered before Begin so they apply to the blurred
            // squircle drawn inside Begin/End.
            blurDrawer.AddToMaterialProperties(ref blurPropertyBlock);

            blurDrawer.Begin(localToGlobalMatrix, localRect, material, drawer);
            drawer.Squircle(ref bluredAtomId);
            blurDrawer.End(drawer, preserveTransparentAreas);


            // Drawn after End so the tint sits over the blur and is not itself blurred.
            drawer.Squircle(ref coloredAtomId);


        }

        #region styles stuff 
        [MutatorsProvider]
        static void LoadStyles(MutatorsReceiver receiver)
        {
            receiver.Add(Mutators.TopLeftCornerRadius);
            receiver.Add(Mutators.TopRightCornerRadius);
            receiver.Add(Mutators.BottomLeftCornerRadius);
            receiver.Add(Mutators.BottomRightCornerRadius);

            receiver.Add(Mutators.BlurColor);
            receiver.Add(Mutators.BlurGradient);

            receiver.Add(Mutators.Color);
            receiver.Add(Mutators.Gradient);

            receiver.Add(Mutators.FadeEndSize);
        }


        struct FadeEndExtraInfo
        {
            public float LineAngle;
            public UIGradient.OrientationMode OrientationMode;
            public Vector2 RadialPosition;

            public FadeEndExtraInfo(UIGradient gradient)
            {
                if (!(gradient is null))
                {
                    LineAngle = gradient.LineAngle;
                    OrientationMode = gradient.Orientation;
                    RadialPosition = gradient.RadialPosition;
                }
                else
                {
                    LineAngle = 0;
                    OrientationMode = UIGradient.OrientationMode.Line;
                    RadialPosition = Vector2.zero;
                }
            }
        }

        /// <summary>
        /// Builds the gradient actually drawn. It copies the colour keys, reshapes the alpha keys
        /// for the fade and takes the orientation from the extra info. It yields null when there is
        /// neither a base gradient nor a fade, so the atom draws without a gradient (id -1). An
        /// existing result instance is reused rather than reallocated.
        /// </summary>
        static void ComputeGradient(ref UIGradient.Reference baseGradientReference, float fadeEndRelative, 
                                         ref FadeEndExtraInfo fadeEndExtraInfo, ref UIGradient result)
        {
            var base_gradient = baseGradientReference.GetValue();
            // A missing base gradient still needs a synthetic gradient when a fade is requested,
            // so null is returned only when both are absent.
            if(base_gradient is null && fadeEndRelative < float.Epsilon)
            {
                result = null;
                return;
            }

            result = result ?? new UIGradient();
            {
                var result_color_keys = result.ColorKeys;
                ComputeColorKeys(base_gradient?.ColorKeys, ref result_color_keys);
                result.ColorKeys = result_color_keys;
            }
            {
                var result_alpha_keys = result.AlphaKeys;
                ComputeAlphaKeys(base_gradient?.AlphaKeys, ref result_alpha_keys, fadeEndRelative);
                result.AlphaKeys = result_alpha_keys;
            }

            result.LineAngle = fadeEndExtraInfo.LineAngle;
            result.Orientation = fadeEndExtraInfo.OrientationMode;
            result.RadialPosition = fadeEndExtraInfo.RadialPosition;
        }
        /// <summary>
        /// Copies the given color keys into the resulting array.
        /// </summary>
        static void ComputeColorKeys(GradientColorKey[] sourceKeys, ref GradientColorKey[] resultKeys)
        {
            int sourceLength = sourceKeys != null ? sourceKeys.Length : 0;

            Array.Resize(ref resultKeys, sourceLength);

            if (sourceKeys != null)
                Array.Copy(sourceKeys, resultKeys, sourceLength);
        }
        /// <summary>
        /// Computes the correct alpha keys.
        /// </summary>
        static void ComputeAlphaKeys(GradientAlphaKey[] sourceKeys, ref GradientAlphaKey[] resultKeys, float fadeEndRelative)
        {
            //if we have a fadeEnd high enough, just completely replace the alpha keys.
            if (fadeEndRelative >= 1)
            {
                // The fade covers the whole height here, so only the last source alpha survives.
                // It becomes the start of a single ramp to zero.
                int end_key_index = IndexOfLastKey(sourceKeys);

                float end_alpha = (end_key_index >= 0) ? sourceKeys[end_key_index].alpha : 1;
                // When the fade is longer than the widget, the start alpha is reduced too.
                // Example: fadeEnd 1.5 halves it, and 2 or more gives 0.
                end_alpha *= 1 - Mathf.Clamp01(fadeEndRelative - 1);

                Array.Resize(ref resultKeys, 2);
                resultKeys[0] = new GradientAlphaKey(end_alpha, 0);
                resultKeys[1] = new GradientAlphaKey(0, 1);
                return;
            }

            int extra_keys_count = ComputeNumberOfExtraKeys(sourceKeys, fadeEndRelative);

            int sourceLength = sourceKeys != null ? sourceKeys.Length : 0;
            int resultLength = sourceLength + extra_keys_count;

            //resize the resulting array and copy the source into it
            Array.Resize(ref resultKeys, resultLength);
            if (sourceKeys != null)
                Array.Copy(sourceKeys, resultKeys, sourceLength);


            // Compresses the copied key times so the fade occupies the last fadeEnd fraction.
            // Example: time 1 with fadeEnd 0.2 becomes 0.8.
            for (int i = 0; i < sourceLength; i++)
                resultKeys[i].time *= 1 - fadeEndRelative;

            if (extra_keys_count > 0)
            {
                resultKeys[resultLength - 1] = new GradientAlphaKey(0, 1);
                // With two extra keys, the last source alpha is held up to the fade start so the
                // ramp begins from it. With one extra key, the last source key lies past 1 and is
                // not matched here.
                if (extra_keys_count > 1)
                {
                    int end_key_index = IndexOfLastKey(sourceKeys);

                    float end_alpha = (end_key_index >= 0) ? sourceKeys[end_key_index].alpha : 1;
                    resultKeys[resultLength - 2] = new GradientAlphaKey(end_alpha, 1 - fadeEndRelative);
                }
            }
        }
        /// <summary>
        /// Returns the index of the alpha key with the highest time value. This will always return the first occurence
        /// if multiple keys contain the highest time value. Will return -1 if the source array is null or empty.
        /// </summary>
        static int IndexOfLastKey(GradientAlphaKey[] alphaKeys)
        {
            int result = -1;
            int count = alphaKeys != null ? alphaKeys.Length : 0;
            // Keys with equal time keep the first index, because the comparison is strict.
            float maxTimeAlone = float.MinValue;

            for (int i = 0; i < count; ++i)
            {
                ref var alphaKey = ref alphaKeys[i];

                if (maxTimeAlone < alphaKey.time)
                {
                    result = i;
                    maxTimeAlone = alphaKey.time;


                    //once a key lies past 1, stop searching
                    if (maxTimeAlone > 1)
                        break;
                }
            }

            return result;
        }
        /// <summary>
        /// Iterates over the alpha keys and returns the amount of extra keys needed to properly reflect the fading area.
        /// </summary>
        static int ComputeNumberOfExtraKeys(GradientAlphaKey[] alphaKeys, float fadeEnd)
        {
            if (fadeEnd < float.Epsilon)//no extra keys needed if the fade end is zero or negative
                return 0;


            int key_index = IndexOfLastKey(alphaKeys);

            if (key_index < 0)
                return 2;//no alpha keys == 2 extra keys.

            // A key already past 1 is treated as the ramp start, so only the final zero key is
            // added.
            if (alphaKeys[key_index].time > 1)//if the last alpha key's time is past 1, we only need 1 extra key
                return 1;

            return 2;//else we need 2 extra keys
        }

        /// <summary>
        /// Gets the fade end value relative to this widgets size.
        /// </summary>
        float ComputeRelativeFadeEnd()
        {
            // The fade is stored in absolute units but gradients work in 0..1 over the height.
            // Example: fadeEndSize 20 on a height of 80 gives 0.25. This is why a size change
            // recomputes the gradients.
            var widget_height = UITransform.Height;

            // Written as a negated greater-than so a NaN height also returns 0.
            if (!(widget_height > float.Epsilon))
                return 0;//height is 0 -> fade isnt drawable


            return fadeEndSize / widget_height;
        }

        void ComputeAllGradients()
        {
            float relative_fade_end = ComputeRelativeFadeEnd();

            ComputeColorGradient(relative_fade_end);
            ComputeBlurGradient(relative_fade_end);
        }

        void ComputeColorGradient(float relativeFadeEnd)
        {
            // A widget with only one gradient set still gives both layers the same angle,
            // orientation and radial position.
            var fadeEndExtraInfo = new FadeEndExtraInfo(gradient.GetValue() ?? blurGradient.GetValue());
            ComputeGradient(ref gradient, relativeFadeEnd, ref fadeEndExtraInfo, ref colorGradientWithFadeEnd);
        }
        void ComputeBlurGradient(float relativeFadeEnd)
        {
            var fadeEndExtraInfo = new FadeEndExtraInfo(blurGradient.GetValue() ?? gradient.GetValue());
            ComputeGradient(ref blurGradient, relativeFadeEnd, ref fadeEndExtraInfo, ref blurGradientWithFadeEnd);
        }

        void SetupAllAtoms()
        {
            SetupColorAtom();
            SetupBlurAtom();
        }

        void SetupColorAtom()
        {
            var data = CreateSquircleAtomData(color, colorGradientWithFadeEnd);

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref coloredAtomId, ref data);
        }
        void SetupBlurAtom()
        {
            var data = CreateSquircleAtomData(blurColor, blurGradientWithFadeEnd);

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref bluredAtomId, ref data);
        }

        /// <summary>
        /// Radii are packed as top-left, top-right, bottom-left, bottom-right. StrokeWidth -1 and
        /// override id -1 are passed for every squircle here.
        /// </summary>
        UIPrimitiveSquircleData CreateSquircleAtomData(Color color, UIGradient gradient)
        {
            var radiuses = new Vector4(topLeftCornerRadius, topRightCornerRadius, bottomLeftCornerRadius, bottomRightCornerRadius);
            return new UIPrimitiveSquircleData
            {
                Color = color,
                CornerRadiuses = radiuses,
                GradientId = gradient?.GetAtomId().Index ?? -1,
                MaterialPropertyOverridesId = -1,
                Position = UITransform.LocalRect,
                StrokeWidth = -1,
                TransformId = UITransform.MatrixAtomId.Index,
                TexTransform = AffineTransform2d.Identity,
                Texcoords = UITexture.White.Coordinates,
            };
        }
        #endregion

        #region gradient stuff
        private UIGradient colorGradientWithFadeEnd;
        private UIGradient blurGradientWithFadeEnd;
        #endregion

        #region Styling
        private static class Mutators
        {
            /// <summary>
            /// Style setters write the fields directly and do not rebuild atoms, unlike the public
            /// corner and colour setters. The gradient and fade mutators go through the properties
            /// and do rebuild.
            /// </summary>
            public static readonly MutatorSet<BlurBackgroundWidget, float> TopLeftCornerRadius = new MutatorSet<BlurBackgroundWidget, float>(
                ItemIdentifiers.TopLeftCornerRadius, t => t.topLeftCornerRadius, (t, x) => t.topLeftCornerRadius = x);

            public static readonly MutatorSet<BlurBackgroundWidget, float> TopRightCornerRadius = new MutatorSet<BlurBackgroundWidget, float>(
                ItemIdentifiers.TopRightCornerRadius, t => t.topRightCornerRadius, (t, x) => t.topRightCornerRadius = x);

            public static readonly MutatorSet<BlurBackgroundWidget, float> BottomLeftCornerRadius = new MutatorSet<BlurBackgroundWidget, float>(
                ItemIdentifiers.BottomLeftCornerRadius, t => t.bottomLeftCornerRadius, (t, x) => t.bottomLeftCornerRadius = x);

            public static readonly MutatorSet<BlurBackgroundWidget, float> BottomRightCornerRadius = new MutatorSet<BlurBackgroundWidget, float>(
                ItemIdentifiers.BottomRightCornerRadius, t => t.bottomRightCornerRadius, (t, x) => t.bottomRightCornerRadius = x);

            public static readonly MutatorSet<BlurBackgroundWidget, Color> BlurColor = new MutatorSet<BlurBackgroundWidget, Color>(
                StyleItemIdentifiers.BlurColor, t => t.blurColor, (t, x) => t.blurColor = x);

            public static readonly MutatorSet<BlurBackgroundWidget, UIGradient> BlurGradient = new MutatorSet<BlurBackgroundWidget, UIGradient>(
                StyleItemIdentifiers.BlurGradient, t => t.BlurGradient, (t, x) => t.BlurGradient = x);

            public static readonly MutatorSet<BlurBackgroundWidget, Color> Color = new MutatorSet<BlurBackgroundWidget, Color>(
                ItemIdentifiers.Color, t => t.color, (t, x) => t.color = x);

            public static readonly MutatorSet<BlurBackgroundWidget, UIGradient> Gradient = new MutatorSet<BlurBackgroundWidget, UIGradient>(
                ItemIdentifiers.Gradient, t => t.Gradient, (t, x) => t.Gradient = x);

            public static readonly MutatorSet<BlurBackgroundWidget, float> FadeEndSize = new MutatorSet<BlurBackgroundWidget, float>(
                new StaticString("FadeEndSize"), t => t.FadeEndSize, (t, x) => t.FadeEndSize = x);
        }
        #endregion


    }
}
