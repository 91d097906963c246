/*
 * Declares the avatar data table types: one collection class per definition type, and the
 * definitions that write a chosen look into an AvatarSummary passed by ref. Fragments pick a full,
 * mid or quarter resolution material from the summary's reduction level and store it in the field
 * for their slot; haircuts also store a prefab. Morphs and multi-colour entries pass their values
 * to change methods on the summary, and personalities hold per-gender animator controller
 * references. Each Initialize override calls the base first and then prepares the static strings
 * of its element references.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Extensions;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Cyrotor.Mercury.Terrain.Avatar;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.Avatar
{
    /// <summary>
    /// Each collection type only binds the generic element type and adds no members of its own.
    /// </summary>
    public class AvatarBeardMorphDefinitionCollection : DatatableElementWithByteKeyCollection<AvatarBeardMorphDefinition>
    {
    }

    public class AvatarBodyDefinitionCollection : DatatableElementWithByteKeyCollection<AvatarBodyDefinition>
    {
    }

    public class AvatarColorDefinitionCollection : DatatableElementWithByteKeyCollection<AvatarColorDefinition>
    {
    }

    public class AvatarCostumDefinitionCollection : DatatableElementWithByteKeyCollection<AvatarCostumDefinition>
    {
    }

    public class AvatarFragmentDefinitionCollection : DatatableElementWithByteKeyCollection<AvatarFragmentDefinition>
    {
    }

    public class AvatarMorphDefinitionCollection : DatatableElementWithByteKeyCollection<AvatarMorphDefinition>
    {
        [SerializeField]
        private DepictionMorph customisationType = DepictionMorph.FullBodyMorph;
    }

    public class AvatarPersonalityDefinitionCollection : DatatableElementWithByteKeyCollection<AvatarPersonalityDefinition>
    {
    }

    /// <summary>
    /// A swappable face or hair piece; AvatarFragmentSlot decides which AvatarSummary field Apply
    /// writes.
    /// </summary>
    public class AvatarFragmentDefinition : AvatarAbstractDefinition
    {
        public static string None = "None";

        /// <summary>
        /// Reduced-resolution variants; when one is null, Apply falls back to Material.
        /// </summary>
        [SerializeField]
        [FakeAssetReference(typeof(Material))]
        public Guid MidResMaterial = Guid.Null;

        [SerializeField]
        [FakeAssetReference(typeof(Material))]
        public Guid QuarterResMaterial = Guid.Null;

        [SerializeField]
        [FakeAssetReference(typeof(Material))]
        public Guid Material = Guid.Null;

        /// <summary>
        /// Apply uses the prefab only for haircuts, where it becomes the summary's Hair.
        /// </summary>
        [SerializeField]
        [FakeAssetReference(typeof(GameObject))]
        public Guid Prefab = Guid.Null;

        /// <summary>
        /// Prerequisites on body, costume affinity and, if enabled, gender; Initialize prepares the
        /// static strings of the two references.
        /// </summary>
        [SerializeField]
        [DatatableElementReference(typeof(AvatarBodyDefinition))]
        public DatatableElementReference BodyPrerequisite;
        [SerializeField]
        [DatatableElementReference(typeof(AvatarCostumeAffinityDefinition))]
        public DatatableElementReference[] AffinityPrerequisiteReferences;
        [SerializeField]
        public bool UseGenderPrerequisite;
        [SerializeField]
        public Gender GenderPrerequisite;

        [SerializeField]
        public AvatarFragmentSlots AvatarFragmentSlot;

        [SerializeField]
        private bool defaultFragment;

        [SerializeField]
        private bool deactivated;

        public bool DefaultFragment
        {
            get { return defaultFragment; }
        }

        public bool Deactivated
        {
            get { return deactivated; }
        }

        /// <summary>
        /// True only for Makeup; together with UseGenderPrerequisite it decides
        /// ShowGenderPrerequisite.
        /// </summary>
        public bool IsGenderDependant
        {
            get { return AvatarFragmentSlot == AvatarFragmentSlots.Makeup; }
        }

        public bool IsCostumeDependant
        {
            get { return AvatarFragmentSlot == AvatarFragmentSlots.Makeup; }
        }

        private bool ShowGenderPrerequisite
        {
            get { return IsGenderDependant && UseGenderPrerequisite; }
        }

        private bool IsHaircutAsset
        {
            get { return AvatarFragmentSlot == AvatarFragmentSlots.Haircut; }
        }

        /// <summary>
        /// Works in two steps: pick the material Guid for the summary's reduction level, then store
        /// it in the field for this slot. For example, at QuarterRes with QuarterResMaterial null
        /// and Material set, materialGuid stays Material, and an error is logged only if
        /// ReductionSettings.LogMissingReducedAssets is true.
        /// </summary>
        public override void Apply(ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary depiction)
        {
            var materialGuid = Material;

            switch (depiction.ReductionLevel)
            {
                case TextureReduction.ReductionLevel.MidRes:
                    // When both the reduced material and Material are null, the fallback logs
                    // nothing, since there is no full material to reduce.
                    if (!MidResMaterial.IsNull)
                    {
                        materialGuid = MidResMaterial;
                    }
                    else if (!Material.IsNull && ReductionSettings.LogMissingReducedAssets)
                    {
                        Diagnostics.LogError("Missing mid res material for " + this.name + ", please generate it by displaying it in Avatar Editor and using the \"Generate reduced materials\" button");
                    }
                    break;
                case TextureReduction.ReductionLevel.QuarterRes:
                    if (!QuarterResMaterial.IsNull)
                    {
                        materialGuid = QuarterResMaterial;
                    }
                    else if (!Material.IsNull && ReductionSettings.LogMissingReducedAssets)
                    {
                        Diagnostics.LogError("Missing quarter res material for " + this.name + ", please generate it by displaying it in Avatar Editor and using the \"Generate reduced materials\" button");
                    }
                    break;
                case TextureReduction.ReductionLevel.FullRes:
                    // Nothing to do
                    break;
                // An unknown level keeps the full-resolution material and logs instead of
                // throwing.
                default:
                    Diagnostics.LogError(string.Format("Reduction level {0} is not supported by {1}. Full res material will be used.", depiction.ReductionLevel, typeof(AvatarBeardMorphDefinition).Name));
                    break;
            }

            // Each slot writes only its own field, so applying fragments for different slots one
            // after another builds up a single summary.
            switch (AvatarFragmentSlot)
            {
                case AvatarFragmentSlots.Brow:
                    depiction.BrowsDecal = materialGuid;
                    break;
                // Haircut is the only slot that sets two fields: the hair prefab and the scalp
                // decal material.
                case AvatarFragmentSlots.Haircut:
                    depiction.Hair = Prefab;
                    depiction.ScalpDecal = materialGuid;
                    break;
                case AvatarFragmentSlots.Makeup:
                    depiction.MakeupDecal = materialGuid;
                    break;
                case AvatarFragmentSlots.FaceSkin:
                    depiction.FaceSkin = materialGuid;
                    break;
                case AvatarFragmentSlots.FaceScars:
                    depiction.FaceScars = materialGuid;
                    break;
                case AvatarFragmentSlots.FaceAge:
                    depiction.FaceAge = materialGuid;
                    break;
                // An unknown slot throws, unlike the reduction switch above, which only logs.
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Base initialization runs first, then the prerequisite references prepare their static
        /// strings.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            AffinityPrerequisiteReferences.InitializeStaticStrings();

            BodyPrerequisite.InitializeStaticStrings();
        }
    }

    /// <summary>
    /// A named morph applied at a fixed intensity to one DepictionMorph group.
    /// </summary>
    public class AvatarMorphDefinition : AvatarAbstractDefinition
    {
        public static string None = "None";

        /// <summary>
        /// Limited to 0..1 in the inspector; Apply passes it through unchanged.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float Intensity = 1f;

        /// <summary>
        /// Hidden from the inspector and set through SetCustomisationType; the key uniqueness check
        /// groups morphs by this value.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private DepictionMorph depictionMorph = DepictionMorph.FullBodyMorph;

        public string MorphName;

        [SerializeField]
        [DatatableElementReference(typeof(AvatarBodyDefinition))]
        public DatatableElementReference BodyPrerequisite;

        public DepictionMorph DepictionMorph
        {
            get { return depictionMorph; }
        }

        public void SetCustomisationType(DepictionMorph customisationType)
        {
            depictionMorph = customisationType;
        }

        public override void Apply(ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary depiction)
        {
            depiction.ChangeFaceMorph(MorphName, depictionMorph, Intensity);
        }

        public override void Initialize()
        {
            base.Initialize();

            BodyPrerequisite.InitializeStaticStrings();
        }
    }

    /// <summary>
    /// A colour entry with secondary and specular colours on top of the base Color.
    /// </summary>
    public class AvatarMultipleColorDefinition : AvatarColorDefinition
    {
        [SerializeField]
        public Color SecondaryColor = Color.white;

        [SerializeField]
        public Color SpecularColor = Color.white;

        [SerializeField]
        public Color SecondarySpecularColor = Color.white;

        /// <summary>
        /// Each slot uses a different set of colours: Haircut and Hairiness use all four, Costume
        /// and Skin use Color and SpecularColor, and Eye uses only Color. Any other slot logs an
        /// error and changes nothing.
        /// </summary>
        public override void Apply(ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary depiction)
        {
            switch (AvatarColorSlot)
            {
                case AvatarColorSlots.Haircut:
                    depiction.ChangeHairColor(Color, SecondaryColor, SpecularColor, SecondarySpecularColor);
                    break;
                case AvatarColorSlots.Hairiness:
                    depiction.ChangeHairinessColor(Color, SecondaryColor, SpecularColor, SecondarySpecularColor);
                    break;
                case AvatarColorSlots.Costume:
                    depiction.ChangeCostumeColor(Color, SpecularColor);
                    break;
                case AvatarColorSlots.Eye:
                    depiction.ChangeEyeColor(Color);
                    break;
                case AvatarColorSlots.Skin:
                    depiction.ChangeSkinColor(Color, SpecularColor);
                    break;
                default:
                    {
                        LogErrorWrongType(AvatarColorSlot);
                    }
                    break;
            }
        }

        /// <summary>
        /// True exactly for the two slots whose Apply branch reads SecondaryColor.
        /// </summary>
        public bool ShowSecondaryColor()
        {
            return AvatarColorSlot == AvatarColorSlots.Haircut || AvatarColorSlot == AvatarColorSlots.Hairiness;
        }

        private void LogErrorWrongType(AvatarColorSlots slot)
        {
            Diagnostics.LogError("This depiction of type {0} should not be used for {1}", typeof(AvatarMultipleColorDefinition), slot.ToString());
        }
    }

    /// <summary>
    /// IsAllowed decides whether CheckPersonalityDataConsistency examines this entry's controller
    /// references.
    /// </summary>
    public class AvatarPersonalityDefinition : DatatableElementWithByteKey
    {
        public bool IsAllowed;
        public DownloadableContentPrerequisite DlcPrerequisite;
        [SerializeField]
        [DatatableElementReference(typeof(AvatarBodyDefinition))]
        public DatatableElementReference BodyPrerequisite;

        /// <summary>
        /// Defaults to one Male and one Female entry; the data check walks however many entries are
        /// serialized.
        /// </summary>
        [SerializeField]
#pragma warning disable 0414
        public PerGender[] AssetsReferencePerGender = new PerGender[] { new PerGender { Gender = Gender.Male }, new PerGender { Gender = Gender.Female } };
#pragma warning restore 0414

        public override void Initialize()
        {
            base.Initialize();

            BodyPrerequisite.InitializeStaticStrings();
        }

        /// <summary>
        /// Holds the in-game and out-game animator override controller Guids for one gender;
        /// CheckPersonalityDataConsistency validates only the in-game one.
        /// </summary>
        [Serializable]
        public struct PerGender
        {
            public Gender Gender;
            [SerializeField]
            [FakeAssetReference(typeof(AnimatorOverrideController))]
            public Guid AnimatorOverrideControllerReference;

            [SerializeField]
            [FakeAssetReference(typeof(AnimatorOverrideController))]
            public Guid OutGameAnimatorOverrideControllerReference;
        }
    }
}
