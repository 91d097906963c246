/*
 * Editor-tuned asset holding territory display parameters. These cover animation timings, tint and
 * hatching opacities for occupied cities and outposts, border curve shape, which empire color
 * feeds tiles and influence lines, and the influence line styles. Values are exposed through
 * read-only properties over serialized fields. Each validation raises a runtime revision counter,
 * so code holding derived data can compare revisions to detect an edit. DependenciesResolved
 * checks that the style list covers every influence criterion exactly once.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Profiling;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Tiles;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using static Cyrotor.Mercury.UI.Utils;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationTerritoryVisualSettings : ScriptableObject
    {
        /// <summary>
        /// Not saved with the asset. It starts at 0 on each load and rises with every OnValidate,
        /// so it only signals change within one session.
        /// </summary>
        public int RevisionIndex
        {
            get
            {
                return revisionIndex;
            }
        }

        public float ShowAnimationDuration
        {
            get
            {
                return showAnimationDuration;
            }
        }

        public float HideAnimationDuration
        {
            get
            {
                return hideAnimationDuration;
            }
        }

        public float TintFadeDuration
        {
            get
            {
                return tintFadeDuration;
            }
        }

        public float MinWidthFactor
        {
            get
            {
                return minWidthFactor;
            }
        }

        public float TintOpacity
        {
            get
            {
                return tintOpacity;
            }
        }

        public float OutpostTintOpacity
        {
            get
            {
                return outpostTintOpacity;
            }
        }

        public float Curve
        {
            get
            {
                return curve;
            }
        }

        public int CurveSubdivision
        {
            get
            {
                return curveSubdivision;
            }
        }


        /// <summary>
        /// Angle and width sit on 0 to 1 inspector sliders, while scale has no range limit.
        /// </summary>
        public float HatchingAngleIn01
        {
            get
            {
                return hatchingAngleIn01;
            }
        }

        public float HatchingWidthIn01
        {
            get
            {
                return hatchingWidthIn01;
            }
        }

        public float HatchingScale
        {
            get
            {
                return hatchingScale;
            }
        }

        public float HatchingOpacity
        {
            get
            {
                return hatchingOpacity;
            }
        }

        /// <summary>
        /// The outpost hatching values match the occupied-city set, with their own defaults.
        /// </summary>
        public float OutpostHatchingAngleIn01
        {
            get
            {
                return outpostHatchingAngleIn01;
            }
        }

        public float OutpostHatchingWidthIn01
        {
            get
            {
                return outpostHatchingWidthIn01;
            }
        }

        public float OutpostHatchingScale
        {
            get
            {
                return outpostHatchingScale;
            }
        }

        public float OutpostHatchingOpacity
        {
            get
            {
                return outpostHatchingOpacity;
            }
        }


        /// <summary>
        /// Chooses which of an empire's colors tints tiles. The field has no initializer, so a new
        /// asset starts with the enum's default value.
        /// </summary>
        public PresentationTerritoryController.EmpireColor TileEmpireColor
        {
            get
            {
                return tileEmpireColor;
            }
        }

        public PresentationTerritoryController.EmpireColor InfluenceLineEmpireColor
        {
            get
            {
                return influenceLinesEmpireColor;
            }
        }

        public PresentationTerritoryController.EmpireColor InfluenceLineGlowEmpireColor
        {
            get
            {
                return influenceLinesGlowEmpireColor;
            }
        }

        public bool DependenciesResolved()
        {
            var isResolved = true;

            // Every value of the criteria enum is checked, so each criterion in the enum needs its
            // own style entry.
            var allInfluenceCriteria = (InfluenceFlowStyle.CriteriaEnum[])Enum.GetValues(typeof(InfluenceFlowStyle.CriteriaEnum));
            var influenceCriteriaCount = (allInfluenceCriteria == null ? 0 : allInfluenceCriteria.Length);
            // A null style array counts as zero styles, so each criterion is then reported as
            // missing.
            var influenceStyleCount = (territoryInfluenceStyles == null) ? 0 : territoryInfluenceStyles.Length;
            for (int influenceCriteriaIndex = 0; influenceCriteriaIndex < influenceCriteriaCount; influenceCriteriaIndex++)
            {
                var influenceCriteria = allInfluenceCriteria[influenceCriteriaIndex];
                var influenceStyleDefinitionCount = 0;
                for (int influenceStyleIndex = 0; influenceStyleIndex < influenceStyleCount; influenceStyleIndex++)
                {
                    if(territoryInfluenceStyles[influenceStyleIndex].Criteria == influenceCriteria)
                    {
                        influenceStyleDefinitionCount++;
                    }
                }
                // Exactly one style per criterion is required. With two Default styles the count
                // is 2, the message says "more", and the result is false. The loop keeps going, so
                // every bad criterion is logged.
                if(influenceStyleDefinitionCount != 1)
                {
                    Diagnostics.LogError($"Asset {name} defines {(influenceStyleDefinitionCount < 1 ? "less" : "more")} than one style with criteria {influenceCriteria.ToString()}");
                    isResolved = false;
                }
            }

            return isResolved;
        }

        public InfluenceFlowStyle[] GetTerritoryInfluenceStyles()
        {
            // Returns the serialized array itself, not a copy, so changes made through it alter
            // the asset's data.
            return territoryInfluenceStyles;
        }

        protected void OnValidate()
        {
            // In the editor, Unity calls this after the asset loads or an inspector value changes.
            // The counter increase is what RevisionIndex reports.
            this.revisionIndex++;
        }


        [SerializeField]
        private PresentationTerritoryController.EmpireColor tileEmpireColor;

        [SerializeField]
        private PresentationTerritoryController.EmpireColor influenceLinesEmpireColor = PresentationTerritoryController.EmpireColor.Secondary;

        [SerializeField]
        private PresentationTerritoryController.EmpireColor influenceLinesGlowEmpireColor = PresentationTerritoryController.EmpireColor.Secondary;

        /// <summary>
        /// Range attributes limit only the inspector sliders. Values set from code can still fall
        /// outside them.
        /// </summary>
        [SerializeField]
        [Range(0, 1)]
        private float showAnimationDuration = 1.0f;

        [SerializeField]
        [Range(0, 1)]
        private float hideAnimationDuration = 0.3f;

        [SerializeField]
        [Range(0, 1)]
        private float tintFadeDuration = 0.2f;

        [SerializeField]
        [Range(0, 1)]
        private float tintOpacity = 0.65f;

        [SerializeField]
        [Range(0, 1)]
        private float outpostTintOpacity = 0.30f;

        [SerializeField]
        [Range(0, 1)]
        private float minWidthFactor = 1.0f;

        [SerializeField]
        [Range(0, 1)]
        private float curve;

        [SerializeField]
        [Range(1, 64)]
        private int curveSubdivision = 16;

        /// <summary>
        /// DependenciesResolved checks this array for one entry per criterion.
        /// </summary>
        [SerializeField]
        private InfluenceFlowStyle[] territoryInfluenceStyles;

        [SerializeField]
        [Header("Hatching occupied city")]
        [Range(0, 1)]
        private float hatchingAngleIn01;

        [SerializeField]
        [Range(0, 1)]
        private float hatchingWidthIn01;

        /// <summary>
        /// No range and no initializer, so a new asset has a hatching scale of 0 until it is set.
        /// </summary>
        [SerializeField]
        private float hatchingScale;

        [SerializeField]
        [Range(0, 1)]
        private float hatchingOpacity = 0.65f;

        [SerializeField]
        [Header("Hatching outpost")]
        [Range(0, 1)]
        private float outpostHatchingAngleIn01;

        [SerializeField]
        [Range(0, 1)]
        private float outpostHatchingWidthIn01;

        [SerializeField]
        private float outpostHatchingScale;

        [SerializeField]
        [Range(0, 1)]
        private float outpostHatchingOpacity = 0.30f;

        /// <summary>
        /// NonSerialized keeps the counter out of the asset file, so no revision value is ever
        /// saved.
        /// </summary>
        [NonSerialized]
        private int revisionIndex = 0;

        /// <summary>
        /// Serializable so Unity shows and saves the array of styles on the asset.
        /// </summary>
        [Serializable]
        public struct InfluenceFlowStyle
        {
            /// <summary>
            /// There is a single criterion, so a valid asset has exactly one style.
            /// </summary>
            public enum CriteriaEnum
            {
                Default,
            }

            public CriteriaEnum Criteria;

            public WorldSpaceLineRenderer.Style LineStyle;

            /// <summary>
            /// Builds a new value on each read, pairing the Default criterion with the line
            /// renderer's own default style.
            /// </summary>
            static public InfluenceFlowStyle DefaultValue
            {
                get
                {
                    return new InfluenceFlowStyle
                    {
                        Criteria = CriteriaEnum.Default,
                        LineStyle = WorldSpaceLineRenderer.Style.DefaultValue,
                    };
                }
            }
        }
    }
}
