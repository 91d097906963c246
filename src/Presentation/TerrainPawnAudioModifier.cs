/*
 * Picks Wwise terrain-type and biome audio switches for an emitter from the hex tile under a world
 * position. The asset fetches the world map provider from its render context and builds two
 * index-to-switch tables. It builds them by matching "TerrainType_" and "Biome_" names against its
 * serialized lists, filling gaps with default switches. ApplyToAudioEmitter reloads this state
 * whenever the provider object reads as null, then sets switches only when the tile index differs
 * from the caller's previous one. Unload, also run from OnDisable, clears every cached reference
 * so the next use loads again.
 */
using System;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Components;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Serializable bundle of a transform, a direction flag and a two-component zone, filled in one
    /// step by the constructor.
    /// </summary>
    [Serializable]
    public struct RotationTransformInfo
    {
        public RotationTransformInfo(Transform rotationTransform, bool inverseDirection, Vector2 forbiddenZone)
        {
            this.RotationTransform = rotationTransform;
            this.InverseDirection = inverseDirection;
            this.ForbiddenZone = forbiddenZone;
        }
        
        public Transform RotationTransform;
        
        public bool InverseDirection;
        
        public Vector2 ForbiddenZone;
    }


    [CreateAssetMenu(fileName = "TerrainPawnAudioModifier", menuName = "Cyrotor/Alteration/TerrainPawnAudioModifier")]
    public class TerrainPawnAudioModifier : ScriptableObject
    {
        [SerializeField]
        private AudioSwitchHandle defaultBiomeSwitch;
        
        /// <summary>
        /// Entries are matched by the full "Biome_" + biome name; Load appends an entry for any
        /// name not listed.
        /// </summary>
        [SerializeField]
        private MaterialAudioSwitch[] biomeToSwitch;
        
        [SerializeField]
        private AudioSwitchHandle defaultTerrainTypeSwitch;
        
        [SerializeField]
        private MaterialAudioSwitch[] terrainTypeToSwitch;

        /// <summary>
        /// Holds the provider typed as a Unity object so that the null check in ApplyToAudioEmitter
        /// uses Unity's equality, which also reports destroyed objects as null.
        /// </summary>
        [NonSerialized]
        private UnityEngine.Object worldMapProviderObject;

        [NonSerialized]
        private IWorldMapProvider worldMapProvider;

        [NonSerialized]
        private IWorldMapTerrainTypeProvider terrainTypeProvider;

        [NonSerialized]
        private IWorldMapBiomeProvider biomeProvider;

        /// <summary>
        /// Indexed by the biome index the provider returns, in the order of its biome names; null
        /// until Load succeeds and after Unload.
        /// </summary>
        [NonSerialized]
        private AudioSwitchHandle[] biomeIndexToAudioSwitchHandle;
        
        [NonSerialized]
        private AudioSwitchHandle[] terrainTypeIndexToAudioSwitchHandle;

        [NonSerialized]
        private bool loaded = false;
        
        /// <summary>
        /// Always 0; this is the context Load asks for the world map provider.
        /// </summary>
        public int RenderContext { get { return 0; } }
        
        public bool Loaded { get { return loaded; } }

        /// <summary>
        /// Loads only when not already loaded and returns whether the tables are now ready, false
        /// when either provider is missing.
        /// </summary>
        public bool LoadIFN()
        {
            if (!this.loaded)
            {
                this.Load();
            }
            return this.loaded;
        }
        public void OnDisable()
        {
            if (this.loaded)
            {
                this.Unload();
            }
        }

        public void Unload()
        {
            this.worldMapProviderObject = null;
            this.worldMapProvider = null;
            this.terrainTypeProvider = null;
            this.biomeProvider = null;
            this.biomeIndexToAudioSwitchHandle = null;
            this.terrainTypeIndexToAudioSwitchHandle = null;
            this.loaded = false;
        }

        /// <summary>
        /// previousTileIndex is read and written: the caller keeps it per emitter so repeated calls
        /// on the same tile do no work.
        /// </summary>
        public void ApplyToAudioEmitter(ref Vector3 pos, AudioEmitter audioEmitter, ref int previousTileIndex)
        {
            if (this.worldMapProviderObject == null)
            {
                if (this.loaded)
                {
                    this.Unload();
                }
                this.Load();
                if (!this.loaded)
                {
                    return;
                }
            }

            // A suspicious height is only logged; the lookup still runs with this position.
            if (pos.y < -0.1f)
            {
                Diagnostics.LogError($"Unit {audioEmitter.gameObject.name} has a strange pos ({pos.x:0.00}, {pos.y:0.00}, {pos.z:0.00})");
            }
            OffsetCoords mapOffset = TerrainHexagonMath.PlanePositionToOffsetHex(new Vector2(pos.x, pos.z));
            // Wraps the column by the map width so positions past the horizontal edge land on a
            // real tile.
            mapOffset = mapOffset.GetCycled(worldMapProvider.MapWidth);
            WorldPosition worldPosition = new WorldPosition(mapOffset);
            if (!worldPosition.IsWorldPositionValid()) return;
            int tileIndex = worldPosition.ToTileIndex();
            // Same tile as last time means the switches are already set, so nothing is sent again.
            if (tileIndex == previousTileIndex)
            {
                return;
            }
            int terrainTypeIndex = this.terrainTypeProvider.GetTerrainTypeIndex(mapOffset);
            int biomeIndex = this.biomeProvider.GetBiomeIndex(mapOffset);
            // Indices beyond the tables still record the tile, so the same unmapped tile is not
            // looked up again on the next call.
            if (terrainTypeIndex >= this.terrainTypeIndexToAudioSwitchHandle.Length || biomeIndex >= this.biomeIndexToAudioSwitchHandle.Length)
            {
                previousTileIndex = tileIndex;
                return;
            }
            AudioSwitchHandle terrainTypeSwitch = this.terrainTypeIndexToAudioSwitchHandle[terrainTypeIndex];
            AudioSwitchHandle biomeSwitch = this.biomeIndexToAudioSwitchHandle[biomeIndex];
            // A table entry is null only when its default switch was null, in which case that
            // switch is left unchanged.
            if (terrainTypeSwitch != null)
            {
                audioEmitter.SetSwitch(terrainTypeSwitch);
            }
            if (biomeSwitch != null)
            {
                audioEmitter.SetSwitch(biomeSwitch);
            }
            previousTileIndex = tileIndex;
        }

        private void Load()
        {
            // The provider may be absent; the null-conditional reads below then leave both
            // sub-providers null and loading fails.
            this.worldMapProvider = RenderContextAccess.GetInstance<IWorldMapProvider>(this.RenderContext);
            this.worldMapProviderObject = this.worldMapProvider as UnityEngine.Object;

            // Missing defaults are only reported; loading continues and unmatched names get null
            // handles.
            if (this.defaultBiomeSwitch == null)
            {
                Diagnostics.LogError($"In {this.name} ({this.GetType()}) DefaultBiomeSwitch is not defined");
            }
            if (this.defaultTerrainTypeSwitch == null)
            {
                Diagnostics.LogError($"In {this.name} ({this.GetType()}) DefaultTerrainTypeSwitch is not defined");
            }

            this.terrainTypeProvider = worldMapProvider?.WorldMapTerrainTypeProvider;
            this.biomeProvider = worldMapProvider?.WorldMapBiomeProvider;

            // Loaded becomes true only here, so without both providers ApplyToAudioEmitter returns
            // early and retries loading on its next call.
            if (terrainTypeProvider != null && biomeProvider != null)
            {
                string[] terrainTypeNames = worldMapProvider.WorldMapTerrainTypeProvider.GetTerrainTypeNames();
                int terrainTypeCount = terrainTypeNames.Length;
                // One slot per name, so a terrain type index from the provider maps straight to
                // its switch.
                terrainTypeIndexToAudioSwitchHandle = new AudioSwitchHandle[terrainTypeCount];
                for (int terrainTypeIndex = 0; terrainTypeIndex < terrainTypeCount; ++terrainTypeIndex)
                {
                    this.terrainTypeIndexToAudioSwitchHandle[terrainTypeIndex] = GetAudioSwitch("TerrainType_" + terrainTypeNames[terrainTypeIndex], this.defaultTerrainTypeSwitch, ref terrainTypeToSwitch);
                }
                string[] biomeNames = worldMapProvider.WorldMapBiomeProvider.GetBiomeNames();
                int biomeCount = biomeNames.Length;
                biomeIndexToAudioSwitchHandle = new AudioSwitchHandle[biomeCount];
                for (int biomeIndex = 0; biomeIndex < biomeCount; ++biomeIndex)
                {
                    this.biomeIndexToAudioSwitchHandle[biomeIndex] = GetAudioSwitch("Biome_" + biomeNames[biomeIndex], this.defaultBiomeSwitch, ref this.biomeToSwitch);
                }

                this.loaded = true;
            }
        }
        /// <summary>
        /// Looks up name in materialSwitches by exact string match; a null array counts as empty and is
        /// replaced by a one-element array.
        /// </summary>
        private AudioSwitchHandle GetAudioSwitch(string name, AudioSwitchHandle defaultSwitch, ref MaterialAudioSwitch[] materialSwitches)
        {
            int length = (materialSwitches != null) ? materialSwitches.Length : 0;
            for (int iAudio = 0; iAudio < length; ++iAudio)
            {
                if (materialSwitches[iAudio].Material == name)
                {
                    // A listed name with no handle gets the default written back into the
                    // serialized entry, so later lookups return it directly.
                    if(materialSwitches[iAudio].AudioSwitchHandle == null)
                    {
                        materialSwitches[iAudio].AudioSwitchHandle = defaultSwitch;
                    }
                    return materialSwitches[iAudio].AudioSwitchHandle;
                }
            }
            // The array is passed by ref to the serialized field, so the asset's list itself
            // grows: with 3 entries and no match it becomes 4, and entry 3 holds this name and the
            // default.
            Array.Resize(ref materialSwitches, length + 1);
            materialSwitches[length].Material = name;
            materialSwitches[length].AudioSwitchHandle = defaultSwitch;
            return materialSwitches[length].AudioSwitchHandle;
        }

        /// <summary>
        /// Pairs a full lookup name, such as one with the "Biome_" prefix, with the switch sent for
        /// it.
        /// </summary>
        [Serializable]
        public struct MaterialAudioSwitch
        {
            public string Material;
            public AudioSwitchHandle AudioSwitchHandle;
        }
    }
}
