/*
 * Runs startup setup for avatar personalities and a set of data checks over the avatar definition
 * databases. Initialize passes the personality values to AvatarPersonalityHelper and then sizes
 * the dialog switch table. CheckData checks two things: that byte keys are non-zero and unique
 * within each table, or within each morph type or slot, and that each element has a UI mapper
 * entry; problems are logged, not thrown. The public Check...DataConsistency methods try to load
 * each referenced asset by Guid and return one message for each reference that fails to load, and
 * their ref overloads also add that count to a caller's running total. The key checks share three
 * static collections, which each pass clears before it moves on.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.UI;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
using AssetDatabase = Cyrotor.Framework.Asset.AssetDatabase;
using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.Avatar
{
    /// <summary>
    /// Holds no per-call state except the static scratch collections further down, which the key
    /// checks fill and clear.
    /// </summary>
    public static class AvatarDataController
    {
        /// <summary>
        /// Only personality setup happens here; the data checks run separately through CheckData.
        /// </summary>
        public static void Initialize()
        {
            InitializeAvatarPersonalities();
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method from builds without the
        /// DEBUG symbol, so the checks cost nothing there. Key checks run first, then one UI mapper
        /// check per element type.
        /// </summary>
        [Conditional("DEBUG")]
        public static void CheckData()
        {
            CheckAvatarElementsAgainstUniqueKeys();
            CheckUIMapper<AvatarBodyDefinition>();
            CheckUIMapper<AvatarCostumDefinition>();
            CheckUIMapper<AvatarBeardMorphDefinition>();
            CheckUIMapper<AvatarMorphDefinition>();
            CheckUIMapper<AvatarFragmentDefinition>();
            CheckUIMapper<AvatarPreset>();
            CheckUIMapper<AvatarCostumeAffinityDefinition>();
        }

        /// <summary>
        /// Adds the number of returned messages to the caller's counter. For example, a counter at
        /// 2 with three failing materials ends at 5, and the three messages are still returned.
        /// </summary>
        public static string[] CheckBeardMorphDataConsistency(AvatarBeardMorphDefinition[] definitions, ref int invalidGuidRefCount)
        {
            var errors = CheckBeardMorphDataConsistency(definitions);
            invalidGuidRefCount += errors.Length;
            return errors;
        }

        /// <summary>
        /// Checks only the Material Guid of each definition and skips definitions whose Material is
        /// null. A null array gives an empty result rather than an exception.
        /// </summary>
        public static string[] CheckBeardMorphDataConsistency(AvatarBeardMorphDefinition[] definitions)
        {
            List<string> errorMessages = new List<string>();

            if (definitions != null)
            {
                for (var i = 0; i < definitions.Length; i++)
                {
                    var definition = definitions[i];
                    if (!definition.Material.IsNull)
                    {
                        // A null return means the material loaded, so only non-empty strings are
                        // collected.
                        string materialError = GetLoadMaterialError(definition.Material, definition);
                        if (!string.IsNullOrEmpty(materialError))
                        {
                            errorMessages.Add(materialError);
                        }
                    }
                }
            }

            return errorMessages.ToArray();
        }

        /// <summary>
        /// Same counting wrapper as the beard version: the counter grows by one for each failing
        /// prefab or material reference.
        /// </summary>
        public static string[] CheckFragmentDataConsistency(AvatarFragmentDefinition[] definitions, ref int invalidGuidRefCount)
        {
            var errors = CheckFragmentDataConsistency(definitions);
            invalidGuidRefCount += errors.Length;
            return errors;
        }

        /// <summary>
        /// Each definition can add up to two messages, one for the prefab and one for the material,
        /// so the result can be longer than the definitions array.
        /// </summary>
        public static string[] CheckFragmentDataConsistency(AvatarFragmentDefinition[] definitions)
        {
            List<string> errorMessages = new List<string>();

            if (definitions != null)
            {
                for (var i = 0; i < definitions.Length; i++)
                {
                    var definition = definitions[i];
                    if (!definition.Prefab.IsNull)
                    {
                        string prefabError = GetLoadAssetError(definition.Prefab, definition);
                        if (!string.IsNullOrEmpty(prefabError))
                        {
                            errorMessages.Add(prefabError);
                        }
                    }

                    if (!definition.Material.IsNull)
                    {
                        string materialError = GetLoadMaterialError(definition.Material, definition);
                        if (!string.IsNullOrEmpty(materialError))
                        {
                            errorMessages.Add(materialError);
                        }
                    }
                }
            }

            return errorMessages.ToArray();
        }

        /// <summary>
        /// Counting wrapper that adds one for each body whose prefab fails to load.
        /// </summary>
        public static string[] CheckBodyDataConsistency(AvatarBodyDefinition[] definitions, ref int invalidGuidRefCount)
        {
            var errors = CheckBodyDataConsistency(definitions);
            invalidGuidRefCount += errors.Length;
            return errors;
        }

        /// <summary>
        /// Only the Prefab reference is checked; a null Guid counts as empty on purpose, not as an
        /// error.
        /// </summary>
        public static string[] CheckBodyDataConsistency(AvatarBodyDefinition[] definitions)
        {
            List<string> errorMessages = new List<string>();

            if (definitions != null)
            {
                for (var i = 0; i < definitions.Length; i++)
                {
                    var definition = definitions[i];
                    if (!definition.Prefab.IsNull)
                    {
                        string prefabError = GetLoadAssetError(definition.Prefab, definition);
                        if (!string.IsNullOrEmpty(prefabError))
                        {
                            errorMessages.Add(prefabError);
                        }
                    }
                }
            }

            return errorMessages.ToArray();
        }

        /// <summary>
        /// Counting wrapper for costume prefabs, with the same rule as the body version.
        /// </summary>
        public static string[] CheckCostumeDataConsistency(AvatarCostumDefinition[] definitions, ref int invalidGuidRefCount)
        {
            var errors = CheckCostumeDataConsistency(definitions);
            invalidGuidRefCount += errors.Length;
            return errors;
        }

        /// <summary>
        /// Same prefab check as the body version, applied to costume definitions.
        /// </summary>
        public static string[] CheckCostumeDataConsistency(AvatarCostumDefinition[] definitions)
        {
            List<string> errorMessages = new List<string>();

            if (definitions != null)
            {
                for (var i = 0; i < definitions.Length; i++)
                {
                    var definition = definitions[i];
                    if (!definition.Prefab.IsNull)
                    {
                        string prefabError = GetLoadAssetError(definition.Prefab, definition);
                        if (!string.IsNullOrEmpty(prefabError))
                        {
                            errorMessages.Add(prefabError);
                        }
                    }
                }
            }

            return errorMessages.ToArray();
        }

        /// <summary>
        /// Counting wrapper that adds one for each per-gender controller reference that fails to
        /// load.
        /// </summary>
        public static string[] CheckPersonalityDataConsistency(AvatarPersonalityDefinition[] definitions, ref int invalidGuidRefCount)
        {
            var errors = CheckPersonalityDataConsistency(definitions);
            invalidGuidRefCount += errors.Length;
            return errors;
        }

        /// <summary>
        /// Skips definitions whose IsAllowed is false, so disabled personalities never report
        /// broken references.
        /// </summary>
        public static string[] CheckPersonalityDataConsistency(AvatarPersonalityDefinition[] definitions)
        {
            List<string> errorMessages = new List<string>();

            if (definitions != null)
            {
                for (var i = 0; i < definitions.Length; i++)
                {
                    var definition = definitions[i];
                    if (definition.IsAllowed)
                    {
                        // Walks every per-gender entry, so an allowed personality with the default
                        // two entries can produce up to two messages.
                        for (int j = 0, n = definition.AssetsReferencePerGender.Length; j < n; j++)
                        {
                            var animatorControllerReference = definition.AssetsReferencePerGender[j].AnimatorOverrideControllerReference;

                            // Only the in-game AnimatorOverrideControllerReference is loaded here;
                            // a null Guid counts as unset and is not reported.
                            if (!animatorControllerReference.IsNull && AssetDatabase.TryLoadAsset<AnimatorOverrideController>(animatorControllerReference, null) == null)
                            {
                                errorMessages.Add(string.Format("AnimatorOverrideController reference for {0} {1} has an invalid Guid ({2}). Referenced asset has probably been removed or updated.", typeof(AvatarPersonalityDefinition).Name, definition.Name, animatorControllerReference));
                            }
                        }
                    }
                }
            }

            return errorMessages.ToArray();
        }

        /// <summary>
        /// Loads the Guid as a GameObject and returns a formatted message on failure or null on
        /// success. The definition's runtime type name goes into the message, so messages from
        /// different tables can be told apart.
        /// </summary>
        private static string GetLoadAssetError(Guid prefabGuid, AvatarAbstractDefinition definition)
        {
            if (AssetDatabase.TryLoadAsset<GameObject>(prefabGuid, null) == null)
            {
                return string.Format("Prefab reference for {0} {1} has an invalid Guid ({2}). Referenced asset has probably been updated or removed.", definition.GetType().Name, definition.Name, prefabGuid);
            }

            return null;
        }

        /// <summary>
        /// Same contract as GetLoadAssetError, but it loads a Material.
        /// </summary>
        private static string GetLoadMaterialError(Guid materialGuid, AvatarAbstractDefinition definition)
        {
            if (AssetDatabase.TryLoadAsset<Material>(materialGuid, null) == null)
            {
                return string.Format("Material reference for {0} {1} has an invalid Guid ({2}). Referenced asset has probably been updated or removed.", definition.GetType().Name, definition.Name, materialGuid);
            }

            return null;
        }

        /// <summary>
        /// Logs a warning for each element of type T whose Name has no entry in the UIMapper
        /// database; nothing is returned or thrown.
        /// </summary>
        private static void CheckUIMapper<T>() where T : class, IDatatableElement
        {
            // Skips color definitions entirely, including subclasses, because IsAssignableFrom
            // also matches derived types.
            if (typeof(AvatarColorDefinition).IsAssignableFrom(typeof(T)))
            {
                return;
            }

            var values = Databases.GetDatabase<T>().GetValues();
            var hud = Databases.GetDatabase<UIMapper>();

            for (int i = 0; i < values.Length; i++)
            {
                var element = values[i];

                UIMapper uiMapper;
                // The lookup is by element Name, so renaming an element without renaming its
                // UIMapper entry brings up the warning.
                if (!hud.TryGetValue(element.Name, out uiMapper))
                {
                    Diagnostics.LogWarning(string.Format("Missing ui mapper for avatar element {0}", element.Name));
                }
            }
        }

        /// <summary>
        /// Keys already seen in the current pass. Because keys are bytes and 0 is rejected, one
        /// pass can accept at most 255 keys.
        /// </summary>
        static HashSet<byte> uniqueIndexes = new HashSet<byte>();
        /// <summary>
        /// Accepted and rejected elements of the current pass; like uniqueIndexes, both are cleared
        /// at the end of each pass.
        /// </summary>
        static List<DatatableElementWithByteKey> validElements = new List<DatatableElementWithByteKey>();
        static Queue<DatatableElementWithByteKey> uninitializedElements = new Queue<DatatableElementWithByteKey>();

        /// <summary>
        /// Runs one uniqueness pass per table. The six generic passes check a whole table, while
        /// morphs, colors and fragments are checked per group, so the same key may repeat across
        /// groups.
        /// </summary>
        private static void CheckAvatarElementsAgainstUniqueKeys()
        {
            CheckAvatarElementsAgainstUniqueKeys<AvatarPreset>();
            CheckAvatarElementsAgainstUniqueKeys<AvatarBodyDefinition>();
            CheckAvatarElementsAgainstUniqueKeys<AvatarPersonalityDefinition>();
            CheckAvatarElementsAgainstUniqueKeys<AvatarCostumDefinition>();
            CheckAvatarElementsAgainstUniqueKeys<AvatarCostumeAffinityDefinition>();
            CheckAvatarElementsAgainstUniqueKeys<AvatarBeardMorphDefinition>();

            CheckAvatarMorphsAgainstUniqueKeys();

            CheckAvatarColorsAgainstUniqueKeys();

            CheckAvatarFragmentsAgainstUniqueKeys();
        }

        /// <summary>
        /// Each key must be non-zero and appear only once in T's table. For keys 3, 5, 3, 0, the
        /// first two are accepted, the second 3 is logged as a duplicate and 0 is logged as
        /// uninitialized.
        /// </summary>
        private static void CheckAvatarElementsAgainstUniqueKeys<T>() where T : DatatableElementWithByteKey
        {
            var database = Databases.GetDatabase<T>();

            var values = database.GetValues();

            foreach (var value in values)
            {
                // Zero is rejected even on its first occurrence, because it marks a key that was
                // never assigned.
                if (uniqueIndexes.Contains(value.Key) || value.Key == 0)
                {
                    //edge case where there are multiple elements who don't have initialised keys
                    Diagnostics.LogError(string.Format("Invalid unique key for element '{0}'.", value.Name));
                    uninitializedElements.Enqueue(value);
                }
                else
                {
                    validElements.Add(value);
                    uniqueIndexes.Add(value.Key);
                }
            }

            // Clearing here keeps each table's keys separate, so the next type's pass starts
            // empty.
            uninitializedElements.Clear();
            uniqueIndexes.Clear();
            validElements.Clear();
        }

        /// <summary>
        /// Checks morph keys separately for each DepictionMorph value cast from 0 to 3, so two
        /// morphs may share a key when their morph types differ.
        /// </summary>
        private static void CheckAvatarMorphsAgainstUniqueKeys()
        {
            var values = Databases.GetDatabase<AvatarMorphDefinition>().GetValues();


            int morphCount = 4;

            // Each outer iteration scans the whole table and keeps only the matching morph type,
            // so the values are read four times in all.
            for (int i = 0; i < morphCount; i++)
            {
                var morphType = (DepictionMorph)i;

                foreach (var value in values)
                {
                    if (value.DepictionMorph == morphType)
                    {
                        if (uniqueIndexes.Contains(value.Key) || value.Key == 0)
                        {
                            //edge case where there are multiple elements who don't have initialised keys
                            Diagnostics.LogError(string.Format("Invalid unique key for element '{0}'.", value.Name));
                            uninitializedElements.Enqueue(value);
                        }
                        else
                        {
                            validElements.Add(value);
                            uniqueIndexes.Add(value.Key);
                        }
                    }
                }

                // Cleared inside the loop so each morph type starts with a fresh key set.
                uninitializedElements.Clear();
                uniqueIndexes.Clear();
                validElements.Clear();
            }
        }

        /// <summary>
        /// Same per-group rule for colors, grouped by AvatarColorSlot over slot values 0 to 4; keys
        /// need to be unique only within a slot.
        /// </summary>
        private static void CheckAvatarColorsAgainstUniqueKeys()
        {
            var values = Databases.GetDatabase<AvatarColorDefinition>().GetValues();

            var slotCount = 5;

            for (var i = 0; i < slotCount; i++)
            {
                var slot = (AvatarColorSlots)i;

                foreach (var value in values)
                {
                    if (value.AvatarColorSlot == slot)
                    {
                        if (uniqueIndexes.Contains(value.Key) || value.Key == 0)
                        {
                            //edge case where there are multiple elements who don't have initialised keys
                            Diagnostics.LogError(string.Format("Invalid unique key for element '{0}'.", value.Name));
                            uninitializedElements.Enqueue(value);
                        }
                        else
                        {
                            validElements.Add(value);
                            uniqueIndexes.Add(value.Key);
                        }
                    }
                }

                // Resetting per slot lets colors in two different slots both use key 7 without an
                // error.
                uninitializedElements.Clear();
                uniqueIndexes.Clear();
                validElements.Clear();
            }
        }

        /// <summary>
        /// Same rule for fragments, grouped by AvatarFragmentSlot over values 0 to 5.
        /// </summary>
        private static void CheckAvatarFragmentsAgainstUniqueKeys()
        {
            var values = Databases.GetDatabase<AvatarFragmentDefinition>().GetValues();

            var slotCount = 6;

            for (var i = 0; i < slotCount; i++)
            {
                var slot = (AvatarFragmentSlots) i;

                foreach (var value in values)
                {
                    if (value.AvatarFragmentSlot == slot)
                    {
                        if (uniqueIndexes.Contains(value.Key) || value.Key == 0)
                        {
                            //edge case where there are multiple elements who don't have initialised keys
                            Diagnostics.LogError(string.Format("Invalid unique key for element '{0}'.", value.Name));
                            uninitializedElements.Enqueue(value);
                        }
                        else
                        {
                            validElements.Add(value);
                            uniqueIndexes.Add(value.Key);
                        }
                    }
                }

                // Per-slot reset, as for colors.
                uninitializedElements.Clear();
                uniqueIndexes.Clear();
                validElements.Clear();
            }
        }

        [Conditional("UNITY_EDITOR")]
        private static void FixUninitializedElements()
        {
        }
        
        /// <summary>
        /// The personalities are given to AvatarPersonalityHelper first. InitializeSwitchOffset
        /// then reads AvatarPersonalityHelper.PersonalityNames.Length to size the dialog switch
        /// table.
        /// </summary>
        private static void InitializeAvatarPersonalities()
        {
            AvatarPersonalityHelper.InitializePersonalities(Databases.GetDatabase<AvatarPersonalityDefinition>().GetValues());

            AvatarDialogAsset.InitializeSwitchOffset();
        }


        static string avatarDialogAssetPath = "Assets/Resources/Dialogs/AvatarDialogAsset.asset";

        [Conditional("UNITY_EDITOR")]
        private static void CheckAvatarDialogAssetIntegrity()
        {

        }

    }
}
