/*
 * Data-table element describing a ready-made avatar. It holds references to body, personality,
 * costume affinity and beard morph definitions, plus per-slot references for morphs, fragments and
 * colors. The slot arrays start with one entry per slot index: 4 morph, 6 fragment and 5 color.
 * The per-slot properties resolve those references on first access into arrays cached in
 * non-serialized fields. Initialize prepares the static strings of every reference and clears the
 * caches, so the next access resolves again.
 */
using System;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.UI;
using UnityEngine;
using UnityEngine.Serialization;


namespace Cyrotor.Mercury.Avatar
{
    public class AvatarPreset : DatatableElementWithByteKey
    {
        /// <summary>
        /// Each reference is restricted by attribute to one definition type. The typed properties
        /// below resolve it again on each read, with no caching.
        /// </summary>
        [UnityEngine.SerializeField]
        [DatatableElementReference(typeof(AvatarBodyDefinition))]
        private DatatableElementReference bodyDefinitionReference;
        [UnityEngine.SerializeField]
        [DatatableElementReference(typeof(AvatarPersonalityDefinition))]
        private DatatableElementReference personalityDefinitionReference;
        /// <summary>
        /// FormerlySerializedAs makes Unity also read a value stored under the other field name
        /// given.
        /// </summary>
        [UnityEngine.SerializeField]
        [FormerlySerializedAs("costumAffinityDefinitionReference")]
        [DatatableElementReference(typeof(AvatarCostumeAffinityDefinition))]
        private DatatableElementReference costumeAffinityDefinitionReference;
        [UnityEngine.SerializeField]
        [DatatableElementReferenceFilter("FilterBeardMorph")]
        [DatatableElementReference(typeof(AvatarBeardMorphDefinition))]
        private DatatableElementReference beardMorphDefinitionReference;

        public int Priority;

        public bool Editable;
        public AvatarBodyDefinition BodyDefinition => this.bodyDefinitionReference.GetDatatableElement<AvatarBodyDefinition>();
        public AvatarPersonalityDefinition AvatarPersonalityDefinition => this.personalityDefinitionReference.GetDatatableElement<AvatarPersonalityDefinition>();
        public AvatarBeardMorphDefinition BeardMorphDefinition => this.beardMorphDefinitionReference.GetDatatableElement<AvatarBeardMorphDefinition>();

        public DownloadableContentPrerequisite DlcPrerequisite;


        /// <summary>
        /// Caches for the per-slot properties. NonSerialized keeps them out of stored data, so they
        /// start out null and are filled on first access.
        /// </summary>
        [System.NonSerialized]
        private AvatarMorphDefinition[] morphDefinitions;
        [System.NonSerialized]
        private AvatarFragmentDefinition[] fragmentDefinitions;
        [System.NonSerialized]
        private AvatarColorDefinition[] colorDefinitions;


        public AvatarCostumeAffinityDefinition AvatarCostumeAffinityDefinition => this.costumeAffinityDefinitionReference.GetDatatableElement<AvatarCostumeAffinityDefinition>();

        [UnityEngine.SerializeField]
        public UITexture AvatarPortrait = UITexture.None;
        
        /// <summary>
        /// Field initializers fill each array with one entry per slot, with Slot set from the index
        /// and the reference left at its default.
        /// </summary>
        [UnityEngine.SerializeField]
        private MorphPerSlot[] morphReferencePerSlot = MorphPerSlot.GetMorphSlots();
        [UnityEngine.SerializeField]
        private FragmentPerSlot[] fragmentReferencePerSlot = FragmentPerSlot.GetFragmentSlots();
        [UnityEngine.SerializeField]
        private ColorPerSlot[] colorReferencePerSlot = ColorPerSlot.GetColorSlots();

        public AvatarMorphDefinition[] MorphDefinitionsPerSlot
        {
            get
            {
                if (this.morphDefinitions == null)
                {
                    // The length is fixed at 4 and morphReferencePerSlot is indexed directly, so
                    // that array needs at least 4 entries or this getter throws.
                    this.morphDefinitions = new AvatarMorphDefinition[4];
                    for(int i = 0; i < this.morphDefinitions.Length; ++i)
                    {
                        this.morphDefinitions[i] = this.morphReferencePerSlot[i].MorphReference.GetDatatableElement<AvatarMorphDefinition>();
                    }
                }
                return this.morphDefinitions;
            }
        }
        public AvatarFragmentDefinition[] FragmentDefinitionsPerSlot
        {
            get
            {
                if (this.fragmentDefinitions == null)
                {
                    // Unlike morphs and colors, fragments accept a shorter stored array. The cache
                    // is capped at 6 and otherwise follows the stored length, so 4 stored slots
                    // give a 4-entry array and 8 give 6.
                    int amount = System.Math.Min(this.fragmentReferencePerSlot.Length, 6);
                    this.fragmentDefinitions = new AvatarFragmentDefinition[amount];
                    for(int i = 0; i < amount; ++i)
                    {
                        this.fragmentDefinitions[i] = this.fragmentReferencePerSlot[i].FragmentReference.GetDatatableElement<AvatarFragmentDefinition>();
                    }
                }
                return this.fragmentDefinitions;
            }
        }
        public AvatarColorDefinition[] ColorDefinitionsPerSlot
        {
            get
            {
                if (this.colorDefinitions == null)
                {
                    // The length is fixed at 5, so colorReferencePerSlot needs at least 5 entries.
                    this.colorDefinitions = new AvatarColorDefinition[5];
                    for(int i = 0; i < this.colorDefinitions.Length; ++i)
                    {
                        this.colorDefinitions[i] = this.colorReferencePerSlot[i].ColorReference.GetDatatableElement<AvatarColorDefinition>();
                    }
                }
                return this.colorDefinitions;
            }
        }

        /// <summary>
        /// Prepares the static strings of the four single references and of every stored slot
        /// entry. It loops over each array's full length, even past the counts the properties read.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            this.bodyDefinitionReference.InitializeStaticStrings();
            this.personalityDefinitionReference.InitializeStaticStrings();
            this.costumeAffinityDefinitionReference.InitializeStaticStrings();
            this.beardMorphDefinitionReference.InitializeStaticStrings();
            
            for(int i = 0; i < this.morphReferencePerSlot.Length; ++i)
            {
                this.morphReferencePerSlot[i].MorphReference.InitializeStaticStrings();
            }
            for(int i = 0; i < this.fragmentReferencePerSlot.Length; ++i)
            {
                this.fragmentReferencePerSlot[i].FragmentReference.InitializeStaticStrings();
            }
            for(int i = 0; i < this.colorReferencePerSlot.Length; ++i)
            {
                this.colorReferencePerSlot[i].ColorReference.InitializeStaticStrings();
            }

            // The caches are cleared only after the references are prepared, so the next property
            // read resolves against them afresh instead of returning earlier results.
            this.fragmentDefinitions = null;
            this.colorDefinitions = null;
            this.morphDefinitions = null;
        }

        /// <summary>
        /// Serializable pairing of a slot with its definition reference. Slot is hidden in the
        /// Inspector because GetMorphSlots sets it from the array position.
        /// </summary>
        [Serializable]
        public struct MorphPerSlot
        {
            [UnityEngine.HideInInspector]
            public DepictionMorph Slot;
            [DatatableElementReferenceFilter("Filter")]
            [DatatableElementReference(typeof(AvatarMorphDefinition))]
            public DatatableElementReference MorphReference;

            public static MorphPerSlot[] GetMorphSlots()
            {
                MorphPerSlot[] result = new MorphPerSlot[4];
                for(int i = 0; i < result.Length; ++i)
                {
                    // Casting the index gives the DepictionMorph whose underlying value is i; for
                    // example, index 2 gets value 2.
                    result[i].Slot = (DepictionMorph)i;
                }
                return result;
            }
        }
        [Serializable]
        public struct FragmentPerSlot
        {
            [UnityEngine.HideInInspector]
            public AvatarFragmentSlots Slot;
            [DatatableElementReferenceFilter("Filter")]
            [DatatableElementReference(typeof(AvatarFragmentDefinition))]
            public DatatableElementReference FragmentReference;

            public static FragmentPerSlot[] GetFragmentSlots()
            {
                // Six entries, the same number FragmentDefinitionsPerSlot caps at.
                FragmentPerSlot[] result = new FragmentPerSlot[6];
                for(int i = 0; i < result.Length; ++i)
                {
                    result[i].Slot = (AvatarFragmentSlots)i;
                }
                return result;
            }
        }
        [Serializable]
        public struct ColorPerSlot
        {
            [UnityEngine.HideInInspector]
            public AvatarColorSlots Slot;
            [DatatableElementReferenceFilter("Filter")]
            [DatatableElementReference(typeof(AvatarColorDefinition))]
            public DatatableElementReference ColorReference;

            public static ColorPerSlot[] GetColorSlots()
            {
                // Five entries, the same as the fixed length of ColorDefinitionsPerSlot.
                ColorPerSlot[] result = new ColorPerSlot[5];
                for(int i = 0; i < result.Length; ++i)
                {
                    result[i].Slot = (AvatarColorSlots)i;
                }
                return result;
            }
        }
    }
}
