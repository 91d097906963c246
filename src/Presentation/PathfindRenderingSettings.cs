/*
 * Holds the tuning values for drawing movement paths on the GPU and sends them two ways.
 * AddDataToComputeShaderMaterial writes the path, height-curve, dash and terrain-cost values into
 * a compute shader material. AddDataToMaterialPropertyBlock writes those same values into a
 * MaterialPropertyBlock and adds seven colours, blended from the per-feature entries by weights
 * the caller's provider returns. Both methods name their uniforms through the ShaderString fields
 * of ShaderStrings, which ShaderStrings.Load prepares. OnValidate bumps a revision counter so
 * readers can notice inspector edits, and the shader replacement asset is loaded on first access
 * and then cached.
 */
namespace Cyrotor.Mercury.Presentation {
    using Cyrotor.Framework.Asset;
    using Cyrotor.Graphics;
    using Cyrotor.Graphics.Extensions;
    using Cyrotor.Graphics.Fx;
    using Cyrotor.Mercury.Fx;
    using System;
    using UnityEngine;

    /// <summary>
    /// Lets instances of these settings be created as project assets from the editor's Create menu
    /// under the given path.
    /// </summary>
    [CreateAssetMenu(fileName="PathfindRenderingSettings", menuName="Cyrotor/Graphics/PathfindRenderingSettings")]
    public class PathfindRenderingSettings : ScriptableObject
    {
        /// <summary>
        /// An int with a 2–64 Range, so the inspector shows it as an integer slider; it goes to
        /// both upload methods as an int and is also read on the CPU through PathSubdivision.
        /// </summary>
        [SerializeField, Range(2f, 64f), InspectorCategory("Path settings", InspectorCategoryStyle)]
        private int pathSubdivision = 13;
        [SerializeField]
        private float fuzzyFactor = 0.4f;
        [SerializeField]
        private float startFuzzyFactor = 0.8f;
        [SerializeField]
        private float shortenTipDistance = 0.5f;
        [SerializeField]
        private float pathWidth = 0.8f;
        [SerializeField]
        private float arrowHeadSize = 0.6f;
        [SerializeField, Range(0f, 5f)]
        private float iconHeightOffset = 3f;
        /// <summary>
        /// The three height-curve values are sent unchanged as floats; nothing in this class
        /// combines them, so how they shape the curve is decided by the shader that reads them.
        /// </summary>
        [SerializeField, Range(0f, 5f), InspectorCategory("Height curve parameters", InspectorCategoryStyle)]
        private float parabolaMaxHeight = 2f;
        [SerializeField, Range(0f, 5f)]
        private float parabolaHeightOffset = 0.6f;
        [SerializeField, Range(0f, 5f)]
        private float iconParabolaHeightOffset = 1.5f;
        [SerializeField, InspectorCategory("Movement range feedback", InspectorCategoryStyle)]
        private Vector2 movementCostRange = new Vector2(0.2f, 0.8f);
        /// <summary>
        /// All four components travel as a single vector uniform; this class gives no meaning to
        /// the individual components.
        /// </summary>
        [SerializeField]
        private Vector4 movementCostWaveSettings = new Vector4(4f, 3f, 0.4f, 0.5f);
        [SerializeField]
        private float difficultTerrainMovementCost = 2f;
        [SerializeField]
        private float hostileTerrainMovementCost = 4f;
        [SerializeField]
        private float difficultTerrainWidth = 0.5f;
        [SerializeField]
        private float hostileTerrainWidth = 0.5f;
        [SerializeField, Range(0f, 1f)]
        private float difficultTerrainIntensity = 0.1f;
        [SerializeField, Range(0f, 1f)]
        private float hostileTerrainIntensity = 0.3f;
        [SerializeField, Range(1f, 20f), InspectorCategory("Dotted line settings", InspectorCategoryStyle)]
        private int dashCount = 10;
        [SerializeField, Range(0f, 1f)]
        private float dashProportion = 0.6f;
        [SerializeField, Range(0f, 1f)]
        private float dashWidth = 0.5f;
        /// <summary>
        /// Not sent to any shader; it is read only through FadeInOutDuration.
        /// </summary>
        [SerializeField, InspectorCategory("Misc", InspectorCategoryStyle)]
        private float fadeInOutDuration = 0.3f;
        /// <summary>
        /// Kept as a Guid rather than a direct object reference and turned into an asset only when
        /// ShaderReplacement is first read.
        /// </summary>
        [SerializeField, FakeAssetReference(typeof(ShaderReplacementAsset))]
        private Cyrotor.Framework.Guid shaderReplacement = new Cyrotor.Framework.Guid("ce7259205354c4f4b87fe4b300f4add8");
        public const InspectorCategory.InspectorCategoryStylesEnum InspectorCategoryStyle = InspectorCategory.InspectorCategoryStylesEnum.CategoryStyle;
        /// <summary>
        /// May be null or empty; AddDataToMaterialPropertyBlock then treats it as zero entries and
        /// every blended colour comes out as Color.clear.
        /// </summary>
        [SerializeField]
        private RenderFeatureSettings[] renderFeatureSettings;
        /// <summary>
        /// Not serialized, so it restarts at zero whenever the object is reloaded; only its changes
        /// matter, not its absolute value.
        /// </summary>
        [NonSerialized]
        private int revisionIndex;
        /// <summary>
        /// Cache for ShaderReplacement, also not serialized, so it is rebuilt after every reload.
        /// </summary>
        [NonSerialized]
        private ShaderReplacementAsset shaderReplacementInstance;

        /// <summary>
        /// Sets 21 uniforms, each with the NoBuffering option. The list must stay in step with the
        /// scalar and vector part of AddDataToMaterialPropertyBlock, because both paths feed the
        /// same shader property names. It sets no colours.
        /// </summary>
        public void AddDataToComputeShaderMaterial(ref ComputeShaderMaterial computeShaderMaterial)
        {
            computeShaderMaterial.SetInt(ShaderStrings.PathSubdivision, this.pathSubdivision, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.ShortenTipDistance, this.shortenTipDistance, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.StartFuzzyFactor, this.startFuzzyFactor, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.FuzzyFactor, this.fuzzyFactor, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.PathWidth, this.pathWidth, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.ArrowHeadSize, this.arrowHeadSize, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.IconHeightOffset, this.iconHeightOffset, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.ParabolaMaxHeight, this.parabolaMaxHeight, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.ParabolaHeightOffset, this.parabolaHeightOffset, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.IconParabolaHeightOffset, this.iconParabolaHeightOffset, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetInt(ShaderStrings.DashCount, this.dashCount, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.DashProportion, this.dashProportion, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.DashWidth, this.dashWidth, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetVector(ShaderStrings.MovementCostRange, this.movementCostRange, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetVector(ShaderStrings.MovementCostWaveSettings, this.movementCostWaveSettings, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.DifficultTerrainMovementCost, this.difficultTerrainMovementCost, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.DifficultTerrainWidth, this.difficultTerrainWidth, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.DifficultTerrainIntensity, this.difficultTerrainIntensity, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.HostileTerrainMovementCost, this.hostileTerrainMovementCost, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.HostileTerrainWidth, this.hostileTerrainWidth, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
            computeShaderMaterial.SetFloat(ShaderStrings.HostileTerrainIntensity, this.hostileTerrainIntensity, ComputeShaderMaterial.SetUniformOptions.NoBuffering);
        }

        /// <summary>
        /// First writes the same 21 values as AddDataToComputeShaderMaterial, then a weighted
        /// average of each of the seven colour slots across renderFeatureSettings. Each entry's
        /// weight comes from renderFeatureProvider for that entry's selector.
        /// </summary>
        public void AddDataToMaterialPropertyBlock(RenderFeatureProvider renderFeatureProvider, MaterialPropertyBlock materialPropertyBlock)
        {
            materialPropertyBlock.SetInt(ShaderStrings.PathSubdivision, this.pathSubdivision);
            materialPropertyBlock.SetFloat(ShaderStrings.ShortenTipDistance, this.shortenTipDistance);
            materialPropertyBlock.SetFloat(ShaderStrings.StartFuzzyFactor, this.startFuzzyFactor);
            materialPropertyBlock.SetFloat(ShaderStrings.FuzzyFactor, this.fuzzyFactor);
            materialPropertyBlock.SetFloat(ShaderStrings.PathWidth, this.pathWidth);
            materialPropertyBlock.SetFloat(ShaderStrings.ArrowHeadSize, this.arrowHeadSize);
            materialPropertyBlock.SetFloat(ShaderStrings.IconHeightOffset, this.iconHeightOffset);
            materialPropertyBlock.SetFloat(ShaderStrings.ParabolaMaxHeight, this.parabolaMaxHeight);
            materialPropertyBlock.SetFloat(ShaderStrings.ParabolaHeightOffset, this.parabolaHeightOffset);
            materialPropertyBlock.SetFloat(ShaderStrings.IconParabolaHeightOffset, this.iconParabolaHeightOffset);
            materialPropertyBlock.SetInt(ShaderStrings.DashCount, this.dashCount);
            materialPropertyBlock.SetFloat(ShaderStrings.DashProportion, this.dashProportion);
            materialPropertyBlock.SetFloat(ShaderStrings.DashWidth, this.dashWidth);
            materialPropertyBlock.SetVector(ShaderStrings.MovementCostRange.MaterialId, this.movementCostRange);
            materialPropertyBlock.SetVector(ShaderStrings.MovementCostWaveSettings.MaterialId, this.movementCostWaveSettings);
            materialPropertyBlock.SetFloat(ShaderStrings.DifficultTerrainMovementCost, this.difficultTerrainMovementCost);
            materialPropertyBlock.SetFloat(ShaderStrings.DifficultTerrainWidth, this.difficultTerrainWidth);
            materialPropertyBlock.SetFloat(ShaderStrings.DifficultTerrainIntensity, this.difficultTerrainIntensity);
            materialPropertyBlock.SetFloat(ShaderStrings.HostileTerrainMovementCost, this.hostileTerrainMovementCost);
            materialPropertyBlock.SetFloat(ShaderStrings.HostileTerrainWidth, this.hostileTerrainWidth);
            materialPropertyBlock.SetFloat(ShaderStrings.HostileTerrainIntensity, this.hostileTerrainIntensity);
            // A null array is treated as length zero, so the loop is skipped rather than throwing.
            int length = (this.renderFeatureSettings != null) ? this.renderFeatureSettings.Length : 0;
            Color backgroundColor = Color.clear;
            Color letterColor = Color.clear;
            Color backgroundColorObstructed = Color.clear;
            Color letterColorObstructed = Color.clear;
            Color backgroundColorFar = Color.clear;
            Color backgroundColorObstructedFar = Color.clear;
            Color letterColorFar = Color.clear;
            // Sum of all weights, used to normalise the accumulated colours. Entries whose weight
            // is zero add nothing to either the colours or the total.
            float totalWeight = 0f;
            for (int i = 0; i < length; i++)
            {
                // Every colour of this entry is scaled by the same weight, so all seven slots
                // blend in the same proportions.
                float weight = renderFeatureProvider.ComputeRenderState(this.renderFeatureSettings[i].RenderFeatureSelector);
                backgroundColor += weight * this.renderFeatureSettings[i].BackgroundColor;
                letterColor += weight * this.renderFeatureSettings[i].LetterColor;
                backgroundColorObstructed += weight * this.renderFeatureSettings[i].BackgroundColorObstructed;
                letterColorObstructed += weight * this.renderFeatureSettings[i].LetterColorObstructed;
                backgroundColorFar += weight * this.renderFeatureSettings[i].BackgroundColorFar;
                backgroundColorObstructedFar += weight * this.renderFeatureSettings[i].BackgroundColorObstructedFar;
                letterColorFar += weight * this.renderFeatureSettings[i].LetterColorFar;
                totalWeight += weight;
            }
            // Divides each sum by the total weight. Example: weights 1 and 3 on red (1,0,0,1) and
            // blue (0,0,1,1) sum to (1,0,3,4), and dividing by 4 gives (0.25,0,0.75,1). If the
            // total is zero or below, including when there are no entries, the slot is set to
            // Color.clear instead of dividing.
            backgroundColor = (totalWeight > 0f) ? (backgroundColor / totalWeight) : Color.clear;
            letterColor = (totalWeight > 0f) ? (letterColor / totalWeight) : Color.clear;
            backgroundColorObstructed = (totalWeight > 0f) ? (backgroundColorObstructed / totalWeight) : Color.clear;
            letterColorObstructed = (totalWeight > 0f) ? (letterColorObstructed / totalWeight) : Color.clear;
            backgroundColorFar = (totalWeight > 0f) ? (backgroundColorFar / totalWeight) : Color.clear;
            backgroundColorObstructedFar = (totalWeight > 0f) ? (backgroundColorObstructedFar / totalWeight) : Color.clear;
            letterColorFar = (totalWeight > 0f) ? (letterColorFar / totalWeight) : Color.clear;
            // These SetColor calls take both the name and the colour by ref, which is why the
            // ShaderStrings fields are plain static fields rather than readonly ones.
            materialPropertyBlock.SetColor(ref ShaderStrings.BackgroundColor, ref backgroundColor);
            materialPropertyBlock.SetColor(ref ShaderStrings.LetterColor, ref letterColor);
            materialPropertyBlock.SetColor(ref ShaderStrings.BackgroundColorObstructed, ref backgroundColorObstructed);
            materialPropertyBlock.SetColor(ref ShaderStrings.LetterColorObstructed, ref letterColorObstructed);
            materialPropertyBlock.SetColor(ref ShaderStrings.BackgroundColorFar, ref backgroundColorFar);
            materialPropertyBlock.SetColor(ref ShaderStrings.BackgroundColorObstructedFar, ref backgroundColorObstructedFar);
            materialPropertyBlock.SetColor(ref ShaderStrings.LetterColorFar, ref letterColorFar);
        }

        /// <summary>
        /// Unity calls this in the editor when the asset is loaded or a value is changed in the
        /// inspector. Bumping the counter lets a holder compare RevisionIndex against a value it
        /// stored earlier and re-upload the settings only after a change.
        /// </summary>
        protected void OnValidate()
        {
            this.revisionIndex++;
        }

        public int PathSubdivision =>
            this.pathSubdivision;

        public float FadeInOutDuration =>
            this.fadeInOutDuration;

        /// <summary>
        /// Meaningful only for comparing against an earlier read; after a reload it starts again
        /// from zero.
        /// </summary>
        public int RevisionIndex =>
            this.revisionIndex;

        /// <summary>
        /// Resolves the shaderReplacement Guid through AssetDatabase.LoadAsset on first read and
        /// keeps the result. While the cache is still null, each read calls LoadAsset again, so a
        /// failed load is retried on the next access rather than stored.
        /// </summary>
        public ShaderReplacementAsset ShaderReplacement
        {
            get
            {
                if (this.shaderReplacementInstance == null)
                {
                    this.shaderReplacementInstance = AssetDatabase.LoadAsset<ShaderReplacementAsset>(this.shaderReplacement);
                }
                return this.shaderReplacementInstance;
            }
        }

#region Nested type: RenderFeatureSettings

        /// <summary>
        /// One blend entry: the selector that the provider turns into a weight, plus the seven
        /// colours that weight scales. Serializable, so the array can be edited in the inspector.
        /// </summary>
        [Serializable]
        public struct RenderFeatureSettings
        {
            public RenderFeatureSelector RenderFeatureSelector;
            public Color BackgroundColor;
            public Color LetterColor;
            public Color BackgroundColorObstructed;
            public Color LetterColorObstructed;
            public Color BackgroundColorFar;
            public Color BackgroundColorObstructedFar;
            public Color LetterColorFar;
        }
#endregion

#region Nested type: ShaderStrings

        /// <summary>
        /// Shader property names shared by both upload methods. Each field is built implicitly from
        /// a string, and its value must match the property name declared in the shader.
        /// </summary>
        public static class ShaderStrings
        {
            /// <summary>
            /// Calls Load on each of the 28 ShaderString fields below; a field added to the list
            /// must also be added here.
            /// </summary>
            public static void Load()
            {
                DashCount.Load();
                DashProportion.Load();
                DashWidth.Load();
                ShortenTipDistance.Load();
                StartFuzzyFactor.Load();
                FuzzyFactor.Load();
                PathWidth.Load();
                PathSubdivision.Load();
                MovementCostRange.Load();
                MovementCostWaveSettings.Load();
                DifficultTerrainMovementCost.Load();
                HostileTerrainMovementCost.Load();
                DifficultTerrainWidth.Load();
                HostileTerrainWidth.Load();
                DifficultTerrainIntensity.Load();
                HostileTerrainIntensity.Load();
                ArrowHeadSize.Load();
                IconHeightOffset.Load();
                ParabolaMaxHeight.Load();
                ParabolaHeightOffset.Load();
                IconParabolaHeightOffset.Load();
                BackgroundColor.Load();
                LetterColor.Load();
                BackgroundColorObstructed.Load();
                LetterColorObstructed.Load();
                BackgroundColorFar.Load();
                BackgroundColorObstructedFar.Load();
                LetterColorFar.Load();
            }

            /// <summary>
            /// These strings are the uniform names the shaders read, so renaming one here without
            /// renaming it in the shader leaves that property unset.
            /// </summary>
            public static ShaderString DashCount = "_DashCount";
            public static ShaderString DashProportion = "_DashProportion";
            public static ShaderString DashWidth = "_DashWidth";
            public static ShaderString ShortenTipDistance = "_ShortenTipDistance";
            public static ShaderString StartFuzzyFactor = "_StartFuzzyFactor";
            public static ShaderString FuzzyFactor = "_FuzzyFactor";
            public static ShaderString PathWidth = "_PathWidth";
            public static ShaderString PathSubdivision = "_PathSubdivision";
            public static ShaderString MovementCostRange = "_MovementCostRange";
            public static ShaderString MovementCostWaveSettings = "_MovementCostWaveSettings";
            public static ShaderString DifficultTerrainMovementCost = "_DifficultTerrainMovementCost";
            public static ShaderString HostileTerrainMovementCost = "_HostileTerrainMovementCost";
            public static ShaderString DifficultTerrainWidth = "_DifficultTerrainWidth";
            public static ShaderString HostileTerrainWidth = "_HostileTerrainWidth";
            public static ShaderString DifficultTerrainIntensity = "_DifficultTerrainIntensity";
            public static ShaderString HostileTerrainIntensity = "_HostileTerrainIntensity";
            public static ShaderString ArrowHeadSize = "_ArrowHeadSize";
            public static ShaderString IconHeightOffset = "_IconHeightOffset";
            public static ShaderString ParabolaMaxHeight = "_ParabolaMaxHeight";
            public static ShaderString ParabolaHeightOffset = "_ParabolaHeightOffset";
            public static ShaderString IconParabolaHeightOffset = "_IconParabolaHeightOffset";
            public static ShaderString BackgroundColor = "_BackgrounColor";
            public static ShaderString LetterColor = "_LetterColor";
            public static ShaderString BackgroundColorObstructed = "_BackgroundColorObstructed";
            public static ShaderString LetterColorObstructed = "_LetterColorObstructed";
            public static ShaderString BackgroundColorFar = "_BackgroundColorFar";
            public static ShaderString BackgroundColorObstructedFar = "_BackgroundColorObstructedFar";
            public static ShaderString LetterColorFar = "_LetterColorFar";
        }
#endregion
    }
}
