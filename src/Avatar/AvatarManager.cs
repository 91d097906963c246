/*
 * Owns a growable table of avatars, each holding references to definitions for body, personality,
 * costume affinity, beard, four morphs, six fragments and five colours, and draws those choices
 * onto a depiction created on demand. During binding it loads every definition database into
 * static arrays, registers each element under a packed key and builds the customization lists.
 * Avatars are exchanged as 19-byte summaries whose keys are resolved through that packed-key
 * index. A customization session edits the local avatar against a backup copy. It trades
 * index-based AvatarContent with the caller and recomputes lock, DLC and body-prerequisite flags
 * when the body changes.
 */
namespace Cyrotor.Mercury.Avatar
{
    public class AvatarManager : Cyrotor.Framework.Manager, IAvatarCustomizationService, Cyrotor.Framework.IService, IAvatarService
    {
        /// <summary>
        /// Unseeded generator used only by PlaySelectionGesture to draw a random selection gesture.
        /// </summary>
        private System.Random customizationRandom = new System.Random();

        /// <summary>
        /// Per-slot lists of selectable parts, built once by InitializeAvailableCustomization.
        /// UpdateAvailableCustomization rewrites only their FailureFlags in place, and the ref
        /// property below hands callers the live struct rather than a copy.
        /// </summary>
        private AvatarManager.AvailableAvatarElements avatarAvailableElements;

        /// <summary>
        /// Scratch avatar holding a snapshot of the local avatar during a customization session.
        /// RevertChanges copies it back and SaveChanges refreshes it. It is allocated by
        /// StartAvatarCustomization and destroyed by StopAvatarCustomization.
        /// </summary>
        private AvatarId originalCopyAvatarId;

        /// <summary>
        /// Id of the avatar being customized, read from the player profile in
        /// StartAvatarCustomization. Every Change*, Apply*, Fill*, Save and Revert method indexes
        /// avatars with it, so they only work between StartAvatarCustomization and
        /// StopAvatarCustomization.
        /// </summary>
        private AvatarId originalAvatarId;

        /// <summary>
        /// These three services are bound in DoBindServices before GatherDatabases runs, since
        /// preset filtering and the availability flags query them.
        /// </summary>
        private Cyrotor.Mercury.PlayerProfile.IDroppableService droppableService;

        private Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService downloadableContentService;

        private Cyrotor.Mercury.PlayerProfile.IPlayerProfileService playerProfileService;

        public AvatarManager() { }


        public Cyrotor.Mercury.Terrain.Avatar.AvatarDepictionDirector DepictionDirector
        {
            get { return depictionDirector; }
        }

        public System.String DiplomacyTheaterName
        {
            get { return diplomacyTheaterName; }
        }

        public System.String OutgameTheaterName
        {
            get { return outgameTheaterName; }
        }

        /// <summary>
        /// Serialized theater names exposed through the properties above.
        /// GetOrCreateAvatarDepiction takes its theater name as an argument and does not read these
        /// fields itself.
        /// </summary>
        [UnityEngine.SerializeField]
        private System.String diplomacyTheaterName = "Default";

        [UnityEngine.SerializeField]
        private System.String outgameTheaterName = "Outgame";

        /// <summary>
        /// Lookup from packed key to definition, filled by FillAvatarElementUniqueKeys and the
        /// three Check*AgainstUniqueKeys methods. A key is the prefix shifted left 16, optionally
        /// ORed with the sub-slot shifted left 8, then ORed with the element's byte key. All TryGet
        /// overloads rebuild keys the same way.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<System.Int32, Cyrotor.Mercury.Data.DatatableElementWithByteKey> allAvatarElementsByKey = new System.Collections.Generic.Dictionary<System.Int32, Cyrotor.Mercury.Data.DatatableElementWithByteKey>();

        /// <summary>
        /// Avatar storage indexed by AvatarId.Index, where a null entry is a free slot. It starts
        /// with 8 entries and CreateAvatar doubles it when full.
        /// </summary>
        [System.NonSerialized]
        private Avatar[] avatars = new Avatar[8];

        /// <summary>
        /// Returns the field by reference, so a caller holding it sees flags recomputed by a later
        /// UpdateAvailableCustomization without fetching it again.
        /// </summary>
        public ref AvatarManager.AvailableAvatarElements AvatarAvailableElements
        {
            get { return ref avatarAvailableElements; }
        }

        /// <summary>
        /// Opens a session on the local avatar. It ensures the backup copy exists, snapshots the
        /// local avatar into it, recomputes availability against the current body and switches the
        /// depiction to its customization animation. The returned id is the one the other
        /// customization methods use implicitly. The depiction is dereferenced without a null
        /// check, so the local avatar must already have one.
        /// </summary>
        public AvatarId StartAvatarCustomization()
        {
            // The copy is created without a depiction, so the Depiction != null checks in
            // SaveChanges skip redrawing it.
            if (!originalCopyAvatarId.Allocated)
            {
                originalCopyAvatarId = CreateAvatar("CopyLocalAvatar", true);
            }

            originalAvatarId = playerProfileService.PlayerProfileSummary.LocalData.LocalAvatarId;
            Avatar avatar = avatars[originalAvatarId.Index];
            Avatar copy = avatars[originalCopyAvatarId.Index];
            // The snapshot is taken before any edit so RevertChanges can restore exactly this
            // state.
            avatar.CopyTo(copy);
            UpdateAvailableCustomization(avatar.BodyDefinition);
            avatar.Depiction.SetAnimationInCustomization(true);
            return originalAvatarId;
        }

        /// <summary>
        /// Ends the session. The animation flag is cleared while originalAvatarId still points at
        /// the local avatar. Only then is the id reset and the backup avatar released together with
        /// any depiction it has.
        /// </summary>
        public void StopAvatarCustomization()
        {
            avatars[originalAvatarId.Index].Depiction.SetAnimationInCustomization(false);
            originalAvatarId = AvatarId.Unallocated;
            DestroyAvatar(ref originalCopyAvatarId);
        }

        /// <summary>
        /// Translates the edited avatar into indices the UI can hold. Body, personality, affinity
        /// and beard become positions in the static definition arrays. An empty slot becomes -1,
        /// and System.Array.IndexOf also yields -1 for a definition absent from its array. Arrays
        /// in content are reused when they already have the right length and reallocated otherwise.
        /// ApplyContent performs the inverse mapping.
        /// </summary>
        public void FillAvatarContent(ref AvatarManager.AvatarContent content)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            content.Body = System.Array.IndexOf(AvatarBodyDefinitions, avatar.BodyDefinition);
            content.Personality = System.Array.IndexOf(AvatarPersonalityDefinitions, avatar.PersonalityDefinition);
            content.CostumeAffinity = System.Array.IndexOf(AvatarCostumeAffinityDefinitions, avatar.CostumeAffinity);
            content.BeardMorphIndex = System.Array.IndexOf(AvatarBeardMorphDefinitions, avatar.BeardMorph);

            int morphCount = avatar.MorphPerSlot.Length;
            int morphSlotCount = 4;
            if (content.MorphPerSlot == null || content.MorphPerSlot.Length != morphSlotCount)
            {
                content.MorphPerSlot = new int[morphSlotCount];
            }

            // Morph indices are positions inside the per-slot array
            // AvatarPerMorphDefinitions[index], not inside AvatarMorphDefinitions. Example: if the
            // Eyes slot (1) holds the third Eyes definition, MorphPerSlot[1] becomes 2.
            for (int index = 0; index < morphCount; index++)
            {
                if (avatar.MorphPerSlot[index] == null)
                {
                    content.MorphPerSlot[index] = -1;
                }
                else
                {
                    content.MorphPerSlot[index] = System.Array.IndexOf(AvatarPerMorphDefinitions[index], avatar.MorphPerSlot[index]);
                }
            }

            int fragmentCount = avatar.FragmentPerSlot.Length;
            int fragmentSlotCount = 6;
            if (content.FragmentPerSlot == null || content.FragmentPerSlot.Length != fragmentSlotCount)
            {
                content.FragmentPerSlot = new int[fragmentSlotCount];
            }

            // Fragment indices refer to the flat AvatarFragmentDefinitions array, which is the
            // same index space ChangeFragment and ApplyContent take.
            for (int index = 0; index < fragmentCount; index++)
            {
                if (avatar.FragmentPerSlot[index] == null)
                {
                    content.FragmentPerSlot[index] = -1;
                }
                else
                {
                    content.FragmentPerSlot[index] = System.Array.IndexOf(AvatarFragmentDefinitions, avatar.FragmentPerSlot[index]);
                }
            }

            int colorCount = avatar.ColorPerSlot.Length;
            // The colour array length follows the avatar's own slot count (5) rather than a local
            // constant like the morph and fragment arrays.
            if (content.ColorPerSlot == null || content.ColorPerSlot.Length != colorCount)
            {
                content.ColorPerSlot = new int[colorCount];
            }

            for (int index = 0; index < colorCount; index++)
            {
                if (avatar.ColorPerSlot[index] == null)
                {
                    content.ColorPerSlot[index] = -1;
                }
                else
                {
                    content.ColorPerSlot[index] = System.Array.IndexOf(AvatarColorDefinitions, avatar.ColorPerSlot[index]);
                }
            }
        }

        /// <summary>
        /// Commits the session. The edited avatar is copied over the backup so a later revert
        /// returns to this saved state, and the backup's depiction is refreshed only when it has
        /// one. The local avatar is then persisted through the player profile service and a random
        /// selection gesture plays.
        /// </summary>
        public void SaveChanges()
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            Avatar copy = avatars[originalCopyAvatarId.Index];
            avatar.CopyTo(copy);
            if (copy.Depiction != null)
            {
                ApplyAvatar(originalCopyAvatarId.Index);
            }

            playerProfileService.SaveLocalAvatar();
            PlaySelectionGesture();
        }

        /// <summary>
        /// Discards edits by copying the backup onto the edited avatar and redrawing it.
        /// Availability is then recomputed for the restored body, which may differ from the body
        /// chosen while editing. Finally content is refilled so the UI shows the restored indices.
        /// </summary>
        public void RevertChanges(ref AvatarManager.AvatarContent content)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            avatars[originalCopyAvatarId.Index].CopyTo(avatar);
            if (avatar.Depiction != null)
            {
                ApplyAvatar(originalAvatarId.Index);
            }

            UpdateAvailableCustomization(avatar.BodyDefinition);
            FillAvatarContent(ref content);
            PlaySelectionGesture();
        }

        /// <summary>
        /// Overwrites the edited avatar with the preset; ForceAvatarPresetTo replaces missing
        /// preset entries with defaults. It then refreshes availability for the preset's body and
        /// the caller's index view.
        /// </summary>
        public void ApplyAvatarPreset(Cyrotor.Mercury.Avatar.AvatarPreset avatarPreset, ref AvatarManager.AvatarContent content)
        {
            ForceAvatarPresetTo(originalAvatarId, avatarPreset);
            UpdateAvailableCustomization(avatarPreset.BodyDefinition);
            FillAvatarContent(ref content);
        }

        /// <summary>
        /// Inverse of FillAvatarContent: each index is looked up in the matching static array, and
        /// a negative slot index clears that slot to null. Body, personality, affinity and beard
        /// indices have no -1 handling, so they must be valid positions. When a depiction exists,
        /// the reduction level is reloaded before the full redraw.
        /// </summary>
        public void ApplyContent(ref AvatarManager.AvatarContent content)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            avatar.BodyDefinition = AvatarBodyDefinitions[content.Body];
            avatar.PersonalityDefinition = AvatarPersonalityDefinitions[content.Personality];
            avatar.CostumeAffinity = AvatarCostumeAffinityDefinitions[content.CostumeAffinity];
            avatar.BeardMorph = AvatarBeardMorphDefinitions[content.BeardMorphIndex];

            // Morph indices are resolved per slot through AvatarPerMorphDefinitions[index],
            // matching how FillAvatarContent produced them.
            int morphCount = avatar.MorphPerSlot.Length;
            for (int index = 0; index < morphCount; index++)
            {
                int morphIndex = content.MorphPerSlot[index];
                avatar.MorphPerSlot[index] = morphIndex >= 0 ? AvatarPerMorphDefinitions[index][morphIndex] : null;
            }

            int fragmentCount = avatar.FragmentPerSlot.Length;
            for (int index = 0; index < fragmentCount; index++)
            {
                int fragmentIndex = content.FragmentPerSlot[index];
                avatar.FragmentPerSlot[index] = fragmentIndex >= 0 ? AvatarFragmentDefinitions[fragmentIndex] : null;
            }

            int colorCount = avatar.ColorPerSlot.Length;
            for (int index = 0; index < colorCount; index++)
            {
                int colorIndex = content.ColorPerSlot[index];
                avatar.ColorPerSlot[index] = colorIndex >= 0 ? AvatarColorDefinitions[colorIndex] : null;
            }

            if (avatar.Depiction != null)
            {
                // The reduction settings asset is loaded by its instance guid, and its
                // default-context material reduction level is set before any part is redrawn.
                Cyrotor.Mercury.Terrain.Avatar.ReductionSettings reductionSettings = Cyrotor.Framework.Asset.AssetDatabase.TryLoadAsset<Cyrotor.Mercury.Terrain.Avatar.ReductionSettings>(Cyrotor.Mercury.Terrain.Avatar.ReductionSettings.InstanceGuid, null);
                avatar.Depiction.Asked.ReductionLevel = reductionSettings.GetMaterialReductionLevel(Cyrotor.Mercury.Terrain.Avatar.ReductionSettings.Context.Default);
                ApplyBody(avatar);
                ApplyCostume(avatar);
                ApplyBeardMorph(avatar);
                ApplyMorph(avatar);
                // Only filled fragment and colour slots are pushed to the depiction in this
                // redraw.
                for (int index = 0; index < fragmentCount; index++)
                {
                    if (avatar.FragmentPerSlot[index] != null)
                    {
                        Apply(avatar, avatar.FragmentPerSlot[index]);
                    }
                }

                for (int index = 0; index < colorCount; index++)
                {
                    AvatarColorDefinition colorDefinition = avatar.ColorPerSlot[index];
                    if (colorDefinition != null)
                    {
                        Apply(avatar, colorDefinition);
                    }
                }
            }
        }

        /// <summary>
        /// Switches body and repairs every choice that depends on it before redrawing. The beard
        /// and each morph are replaced by the body's default when they are empty or tied to a
        /// different body; an empty BodyPrerequisite means any body. Fragment slots the body does
        /// not list in AllowedFragmentSlots receive GetDefaultFragmentFor's pick for that slot.
        /// Availability is recomputed last so the UI flags match the new body.
        /// </summary>
        public void ChangeBody(System.Int32 bodyIndex)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            AvatarBodyDefinition bodyDefinition = AvatarBodyDefinitions[bodyIndex];
            avatar.BodyDefinition = bodyDefinition;
            // Example: a beard whose BodyPrerequisite names another body is swapped for
            // GetDefaultBeardMorph(bodyDefinition), while a beard with no prerequisite is kept.
            if (avatar.BeardMorph == null || (!Cyrotor.StaticString.IsNullOrEmpty(avatar.BeardMorph.BodyPrerequisite.ElementName) && avatar.BeardMorph.BodyPrerequisite.ElementName != bodyDefinition.Name))
            {
                avatar.BeardMorph = GetDefaultBeardMorph(bodyDefinition);
            }

            int morphCount = avatar.MorphPerSlot.Length;
            for (int index = 0; index < morphCount; index++)
            {
                AvatarMorphDefinition morphDefinition = avatar.MorphPerSlot[index];
                if (morphDefinition == null || (!Cyrotor.StaticString.IsNullOrEmpty(morphDefinition.BodyPrerequisite.ElementName) && morphDefinition.BodyPrerequisite.ElementName != bodyDefinition.Name))
                {
                    // The slot index is cast to DepictionMorph, so the slot order must match that
                    // enum's values.
                    avatar.MorphPerSlot[index] = GetDefaultMorph(bodyDefinition, (Cyrotor.Mercury.Terrain.Avatar.DepictionMorph)index);
                }
            }

            int fragmentCount = avatar.FragmentPerSlot.Length;
            for (int index = 0; index < fragmentCount; index++)
            {
                if (System.Array.IndexOf(bodyDefinition.AllowedFragmentSlots, (AvatarFragmentSlots)index) < 0)
                {
                    avatar.FragmentPerSlot[index] = GetDefaultFragmentFor((AvatarFragmentSlots)index);
                }
            }

            if (avatar.Depiction != null)
            {
                ApplyBody(avatar);
                ApplyCostume(avatar);
                ApplyBeardMorph(avatar);
                ApplyMorph(avatar);
                ApplyMorph(avatar);
                ApplyBeardMorph(avatar);
                // Null fragment slots are cleared on the depiction through ApplyEmpty rather than
                // skipped.
                for (int index = 0; index < fragmentCount; index++)
                {
                    AvatarFragmentDefinition fragmentDefinition = avatar.FragmentPerSlot[index];
                    if (fragmentDefinition == null)
                    {
                        ApplyEmpty(avatar, (AvatarFragmentSlots)index);
                    }
                    else
                    {
                        Apply(avatar, fragmentDefinition);
                    }
                }

                int colorCount = avatar.ColorPerSlot.Length;
                for (int index = 0; index < colorCount; index++)
                {
                    if (avatar.ColorPerSlot[index] != null)
                    {
                        Apply(avatar, avatar.ColorPerSlot[index]);
                    }
                }
            }

            UpdateAvailableCustomization(bodyDefinition);
        }

        /// <summary>
        /// Stores the chosen fragment in the slot named by its own AvatarFragmentSlot, so the
        /// caller passes only a flat index into AvatarFragmentDefinitions. After the fragment is
        /// drawn, all filled colour slots are applied again on top of it.
        /// </summary>
        public void ChangeFragment(System.Int32 fragmentIndex)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            AvatarFragmentDefinition fragmentDefinition = AvatarFragmentDefinitions[fragmentIndex];
            avatar.FragmentPerSlot[(int)fragmentDefinition.AvatarFragmentSlot] = fragmentDefinition;
            if (avatar.Depiction != null)
            {
                Apply(avatar, fragmentDefinition);
                int colorCount = avatar.ColorPerSlot.Length;
                for (int index = 0; index < colorCount; index++)
                {
                    if (avatar.ColorPerSlot[index] != null)
                    {
                        Apply(avatar, avatar.ColorPerSlot[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern for colours: the definition decides its slot, so choosing an Eye colour
        /// never touches the Skin slot.
        /// </summary>
        public void ChangeColor(System.Int32 colorIndex)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            AvatarColorDefinition colorDefinition = AvatarColorDefinitions[colorIndex];
            avatar.ColorPerSlot[(int)colorDefinition.AvatarColorSlot] = colorDefinition;
            if (avatar.Depiction != null)
            {
                Apply(avatar, colorDefinition);
            }
        }

        /// <summary>
        /// Only the animator controller changes here. The out-game or in-game reference is chosen
        /// by IsOutGameAvatar and indexed by the body's gender. A Null guid leaves the current
        /// controller on the depiction.
        /// </summary>
        public void ChangePersonality(System.Int32 personalityIndex)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            avatar.PersonalityDefinition = AvatarPersonalityDefinitions[personalityIndex];
            if (avatar.Depiction != null)
            {
                Cyrotor.Framework.Guid controllerGuid;
                if (avatar.IsOutGameAvatar)
                {
                    controllerGuid = avatar.PersonalityDefinition.AssetsReferencePerGender[(int)avatar.BodyDefinition.Gender].OutGameAnimatorOverrideControllerReference;
                }
                else
                {
                    controllerGuid = avatar.PersonalityDefinition.AssetsReferencePerGender[(int)avatar.BodyDefinition.Gender].AnimatorOverrideControllerReference;
                }

                if (controllerGuid != Cyrotor.Framework.Guid.Null)
                {
                    avatar.Depiction.Asked.AnimatorOverrideController = controllerGuid;
                }
            }
        }

        /// <summary>
        /// beardMorphIndex is a position in AvatarBeardMorphDefinitions. Body compatibility is not
        /// checked here; the BodyPrerequisite availability flag reports it instead.
        /// </summary>
        public void ChangeBeardMorph(System.Int32 beardMorphIndex)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            avatar.BeardMorph = AvatarBeardMorphDefinitions[beardMorphIndex];
            if (avatar.Depiction != null)
            {
                ApplyBeardMorph(avatar);
            }
        }

        /// <summary>
        /// morphIndex indexes the per-slot array for customisationType, so index 0 for Nose and
        /// index 0 for Mouth are different definitions. Only that one morph slot is redrawn.
        /// </summary>
        public void ChangeMorph(System.Int32 morphIndex, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph customisationType)
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            avatar.SetAvatarMorphDefinition(AvatarPerMorphDefinitions[(int)customisationType][morphIndex], customisationType);
            if (avatar.Depiction != null)
            {
                ApplyMorph(avatar, customisationType);
            }
        }

        /// <summary>
        /// Builds the customization choices once during binding. Each part records Index, its
        /// position in the flat definition array, and the element itself. Fragments are grouped by
        /// AvatarFragmentSlot with deactivated ones omitted. Colours and morphs are grouped by slot
        /// with no filter, while beards, bodies and personalities are single flat lists. The fixed
        /// counts 6, 5 and 4 must cover every slot value the definitions use, since those values
        /// index the bucket arrays.
        /// </summary>
        private void InitializeAvailableCustomization()
        {
            int fragmentSlotCount = 6;
            // ListOfStruct buckets collect the parts of each slot before CopyTo writes them into
            // the jagged arrays of avatarAvailableElements.
            Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>[] fragmentsPerSlot = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>[fragmentSlotCount];
            for (int slot = 0; slot < fragmentSlotCount; slot++)
            {
                fragmentsPerSlot[slot] = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>();
            }

            avatarAvailableElements.AllowedFragmentsPerSlot = new AvatarPartInfo[fragmentSlotCount][];
            for (int index = 0; index < AvatarFragmentDefinitions.Length; index++)
            {
                AvatarFragmentDefinition fragmentDefinition = AvatarFragmentDefinitions[index];
                if (!fragmentDefinition.Deactivated)
                {
                    AvatarPartInfo partInfo = new AvatarPartInfo { Index = index, Element = fragmentDefinition };
                    fragmentsPerSlot[(int)fragmentDefinition.AvatarFragmentSlot].Add(ref partInfo);
                }
            }

            for (int slot = 0; slot < fragmentsPerSlot.Length; slot++)
            {
                fragmentsPerSlot[slot].CopyTo(ref avatarAvailableElements.AllowedFragmentsPerSlot[slot]);
            }

            int colorSlotCount = 5;
            Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>[] colorsPerSlot = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>[colorSlotCount];
            for (int slot = 0; slot < colorSlotCount; slot++)
            {
                colorsPerSlot[slot] = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>();
            }

            avatarAvailableElements.AllowedColorPerSlot = new AvatarPartInfo[colorSlotCount][];
            for (int index = 0; index < AvatarColorDefinitions.Length; index++)
            {
                AvatarColorDefinition colorDefinition = AvatarColorDefinitions[index];
                AvatarPartInfo partInfo = new AvatarPartInfo { Index = index, Element = colorDefinition };
                colorsPerSlot[(int)colorDefinition.AvatarColorSlot].Add(ref partInfo);
            }

            for (int slot = 0; slot < colorsPerSlot.Length; slot++)
            {
                colorsPerSlot[slot].CopyTo(ref avatarAvailableElements.AllowedColorPerSlot[slot]);
            }

            int morphSlotCount = 4;
            Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>[] morphsPerSlot = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>[morphSlotCount];
            for (int slot = 0; slot < morphSlotCount; slot++)
            {
                morphsPerSlot[slot] = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>();
            }

            avatarAvailableElements.AllowedMorphPerDepictionMorph = new AvatarPartInfo[morphSlotCount][];
            for (int index = 0; index < AvatarMorphDefinitions.Length; index++)
            {
                AvatarMorphDefinition morphDefinition = AvatarMorphDefinitions[index];
                AvatarPartInfo partInfo = new AvatarPartInfo { Index = index, Element = morphDefinition };
                morphsPerSlot[(int)morphDefinition.DepictionMorph].Add(ref partInfo);
            }

            for (int slot = 0; slot < morphsPerSlot.Length; slot++)
            {
                morphsPerSlot[slot].CopyTo(ref avatarAvailableElements.AllowedMorphPerDepictionMorph[slot]);
            }

            Cyrotor.Mercury.ListOfStruct<AvatarPartInfo> beardMorphs = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>();
            for (int index = 0; index < AvatarBeardMorphDefinitions.Length; index++)
            {
                AvatarPartInfo partInfo = new AvatarPartInfo { Index = index, Element = AvatarBeardMorphDefinitions[index] };
                beardMorphs.Add(ref partInfo);
            }

            beardMorphs.CopyTo(ref avatarAvailableElements.AllowedBeardMorph);

            Cyrotor.Mercury.ListOfStruct<AvatarPartInfo> bodies = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>();
            for (int index = 0; index < AvatarBodyDefinitions.Length; index++)
            {
                AvatarPartInfo partInfo = new AvatarPartInfo { Index = index, Element = AvatarBodyDefinitions[index] };
                bodies.Add(ref partInfo);
            }

            bodies.CopyTo(ref avatarAvailableElements.AllowedBodies);

            Cyrotor.Mercury.ListOfStruct<AvatarPartInfo> personalities = new Cyrotor.Mercury.ListOfStruct<AvatarPartInfo>();
            for (int index = 0; index < AvatarPersonalityDefinitions.Length; index++)
            {
                AvatarPartInfo partInfo = new AvatarPartInfo { Index = index, Element = AvatarPersonalityDefinitions[index] };
                personalities.Add(ref partInfo);
            }

            personalities.CopyTo(ref avatarAvailableElements.AllowedPersonalities);
        }

        /// <summary>
        /// Recomputes FailureFlags for every listed part against the given body without changing
        /// which parts are listed. Each flag is reset to None. DownloadableContent is set when the
        /// DLC prerequisite is not installed, and BodyPrerequisite when a named body prerequisite
        /// differs from this body. Locked is set when the droppable service reports the key locked
        /// under the part's slot prefix. This must run after InitializeAvailableCustomization and
        /// again whenever the body changes.
        /// </summary>
        private void UpdateAvailableCustomization(AvatarBodyDefinition bodyDefinition)
        {
            for (int index = 0; index < avatarAvailableElements.AllowedBodies.Length; index++)
            {
                // Bodies are checked only for DLC and lock, never for a body prerequisite. Their
                // lock query uses sub-slot 0.
                ref AvatarPartInfo partInfo = ref avatarAvailableElements.AllowedBodies[index];
                partInfo.FailureFlags = AvatarPartFailureFlags.None;
                AvatarAbstractDefinition definition = partInfo.Element as AvatarAbstractDefinition;
                if (!Cyrotor.Mercury.DownloadableContentHelper.IsInstalled(downloadableContentService, ref definition.DlcPrerequisite))
                {
                    partInfo.FailureFlags |= AvatarPartFailureFlags.DownloadableContent;
                }

                if (droppableService.IsLocked(AvatarSlotPrefixes.Body, 0, partInfo.Element.Key))
                {
                    partInfo.FailureFlags |= AvatarPartFailureFlags.Locked;
                }
            }

            for (int index = 0; index < avatarAvailableElements.AllowedPersonalities.Length; index++)
            {
                ref AvatarPartInfo partInfo = ref avatarAvailableElements.AllowedPersonalities[index];
                partInfo.FailureFlags = AvatarPartFailureFlags.None;
                AvatarPersonalityDefinition elementDefinition = partInfo.Element as AvatarPersonalityDefinition;
                if (!Cyrotor.Mercury.DownloadableContentHelper.IsInstalled(downloadableContentService, ref elementDefinition.DlcPrerequisite))
                {
                    partInfo.FailureFlags |= AvatarPartFailureFlags.DownloadableContent;
                }

                AvatarPersonalityDefinition personalityDefinition = AvatarPersonalityDefinitions[partInfo.Index];
                // An empty ElementName means the personality fits any body; otherwise the name
                // must equal the current body's name.
                if (!Cyrotor.StaticString.IsNullOrEmpty(personalityDefinition.BodyPrerequisite.ElementName) && personalityDefinition.BodyPrerequisite.ElementName != bodyDefinition.Name)
                {
                    partInfo.FailureFlags |= AvatarPartFailureFlags.BodyPrerequisite;
                }

                if (droppableService.IsLocked(AvatarSlotPrefixes.Personality, 0, partInfo.Element.Key))
                {
                    partInfo.FailureFlags |= AvatarPartFailureFlags.Locked;
                }
            }

            for (int index = 0; index < avatarAvailableElements.AllowedBeardMorph.Length; index++)
            {
                ref AvatarPartInfo partInfo = ref avatarAvailableElements.AllowedBeardMorph[index];
                partInfo.FailureFlags = AvatarPartFailureFlags.None;
                AvatarBeardMorphDefinition beardMorphDefinition = AvatarBeardMorphDefinitions[partInfo.Index];
                if (!Cyrotor.Mercury.DownloadableContentHelper.IsInstalled(downloadableContentService, ref beardMorphDefinition.DlcPrerequisite))
                {
                    partInfo.FailureFlags |= AvatarPartFailureFlags.DownloadableContent;
                }

                if (!Cyrotor.StaticString.IsNullOrEmpty(beardMorphDefinition.BodyPrerequisite.ElementName) && beardMorphDefinition.BodyPrerequisite.ElementName != bodyDefinition.Name)
                {
                    partInfo.FailureFlags |= AvatarPartFailureFlags.BodyPrerequisite;
                }

                if (droppableService.IsLocked(AvatarSlotPrefixes.BeardMorph, 0, beardMorphDefinition.Key))
                {
                    partInfo.FailureFlags |= AvatarPartFailureFlags.Locked;
                }
            }

            // For morphs, the lock query passes the bucket index as the sub-slot, which is the
            // DepictionMorph value also used when morph keys are registered.
            for (int slot = 0; slot < avatarAvailableElements.AllowedMorphPerDepictionMorph.Length; slot++)
            {
                AvatarPartInfo[] partInfos = avatarAvailableElements.AllowedMorphPerDepictionMorph[slot];
                for (int index = 0; index < partInfos.Length; index++)
                {
                    ref AvatarPartInfo partInfo = ref partInfos[index];
                    partInfo.FailureFlags = AvatarPartFailureFlags.None;
                    AvatarMorphDefinition morphDefinition = AvatarMorphDefinitions[partInfo.Index];
                    if (!Cyrotor.Mercury.DownloadableContentHelper.IsInstalled(downloadableContentService, ref morphDefinition.DlcPrerequisite))
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.DownloadableContent;
                    }

                    if (!Cyrotor.StaticString.IsNullOrEmpty(morphDefinition.BodyPrerequisite.ElementName) && morphDefinition.BodyPrerequisite.ElementName != bodyDefinition.Name)
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.BodyPrerequisite;
                    }

                    if (droppableService.IsLocked(AvatarSlotPrefixes.Morph, (byte)slot, morphDefinition.Key))
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.Locked;
                    }
                }
            }

            for (int slot = 0; slot < avatarAvailableElements.AllowedFragmentsPerSlot.Length; slot++)
            {
                AvatarPartInfo[] partInfos = avatarAvailableElements.AllowedFragmentsPerSlot[slot];
                for (int index = 0; index < partInfos.Length; index++)
                {
                    ref AvatarPartInfo partInfo = ref partInfos[index];
                    partInfo.FailureFlags = AvatarPartFailureFlags.None;
                    AvatarFragmentDefinition fragmentDefinition = AvatarFragmentDefinitions[partInfo.Index];
                    if (!Cyrotor.Mercury.DownloadableContentHelper.IsInstalled(downloadableContentService, ref fragmentDefinition.DlcPrerequisite))
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.DownloadableContent;
                    }

                    if (!Cyrotor.StaticString.IsNullOrEmpty(fragmentDefinition.BodyPrerequisite.ElementName) && fragmentDefinition.BodyPrerequisite.ElementName != bodyDefinition.Name)
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.BodyPrerequisite;
                    }

                    // A fragment is also marked BodyPrerequisite when its slot is not among the
                    // body's AllowedFragmentSlots, even if it names no body. Both checks set the
                    // same flag.
                    if (System.Array.IndexOf(bodyDefinition.AllowedFragmentSlots, fragmentDefinition.AvatarFragmentSlot) < 0)
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.BodyPrerequisite;
                    }

                    if (droppableService.IsLocked(AvatarSlotPrefixes.Fragment, (byte)slot, fragmentDefinition.Key))
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.Locked;
                    }
                }
            }

            // Colours are checked only for DLC and lock, and the lock sub-slot comes from the
            // colour's own AvatarColorSlot.
            for (int slot = 0; slot < avatarAvailableElements.AllowedColorPerSlot.Length; slot++)
            {
                AvatarPartInfo[] partInfos = avatarAvailableElements.AllowedColorPerSlot[slot];
                for (int index = 0; index < partInfos.Length; index++)
                {
                    ref AvatarPartInfo partInfo = ref partInfos[index];
                    partInfo.FailureFlags = AvatarPartFailureFlags.None;
                    AvatarColorDefinition colorDefinition = AvatarColorDefinitions[partInfo.Index];
                    if (!Cyrotor.Mercury.DownloadableContentHelper.IsInstalled(downloadableContentService, ref colorDefinition.DlcPrerequisite))
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.DownloadableContent;
                    }

                    if (droppableService.IsLocked(AvatarSlotPrefixes.Color, (byte)colorDefinition.AvatarColorSlot, colorDefinition.Key))
                    {
                        partInfo.FailureFlags |= AvatarPartFailureFlags.Locked;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes every stored choice of one avatar onto its depiction in the order body, costume,
        /// beard, morphs, fragments, colours. Empty fragment and colour slots are skipped. The
        /// depiction must exist, and every caller checks Depiction first.
        /// </summary>
        private void ApplyAvatar(int avatarIndex)
        {
            Avatar avatar = avatars[avatarIndex];
            ApplyBody(avatar);
            ApplyCostume(avatar);
            ApplyBeardMorph(avatar);
            ApplyMorph(avatar);
            int fragmentCount = avatar.FragmentPerSlot.Length;
            for (int index = 0; index < fragmentCount; index++)
            {
                if (avatar.FragmentPerSlot[index] != null)
                {
                    Apply(avatar, avatar.FragmentPerSlot[index]);
                }
            }

            int colorCount = avatar.ColorPerSlot.Length;
            for (int index = 0; index < colorCount; index++)
            {
                AvatarColorDefinition colorDefinition = avatar.ColorPerSlot[index];
                if (colorDefinition != null)
                {
                    Apply(avatar, colorDefinition);
                }
            }
        }

        /// <summary>
        /// Draws a gesture index in the range [0, AvatarAnimationSelectionGesture.Count) for the
        /// edited avatar. Nothing happens when that avatar has no depiction.
        /// </summary>
        private void PlaySelectionGesture()
        {
            Avatar avatar = avatars[originalAvatarId.Index];
            if (avatar.Depiction != null)
            {
                int gesture = customizationRandom.Next(Cyrotor.Mercury.Terrain.Avatar.AvatarAnimationSelectionGesture.Count);
                avatar.Depiction.SetAnimationTriggerSelection(gesture);
            }
        }

        /// <summary>
        /// Switches the Body sub-depiction to the body's prefab. It then picks the animator
        /// override controller from the personality's per-gender assets, out-game or in-game
        /// according to IsOutGameAvatar. BodyDefinition and PersonalityDefinition must both be set,
        /// and a Null controller guid keeps the existing controller.
        /// </summary>
        private void ApplyBody(Avatar avatar)
        {
            avatar.Depiction.Asked.ChangeSubDepiction(Cyrotor.Mercury.Terrain.Avatar.AvatarSubDepictionClass.Enum.Body, avatar.BodyDefinition.Prefab);
            Cyrotor.Framework.Guid controllerGuid;
            if (avatar.IsOutGameAvatar)
            {
                controllerGuid = avatar.PersonalityDefinition.AssetsReferencePerGender[(int)avatar.BodyDefinition.Gender].OutGameAnimatorOverrideControllerReference;
            }
            else
            {
                controllerGuid = avatar.PersonalityDefinition.AssetsReferencePerGender[(int)avatar.BodyDefinition.Gender].AnimatorOverrideControllerReference;
            }

            if (controllerGuid != Cyrotor.Framework.Guid.Null)
            {
                avatar.Depiction.Asked.AnimatorOverrideController = controllerGuid;
            }
        }

        /// <summary>
        /// An override affinity set through SetCostumeAffinityOverride wins over the stored
        /// CostumeAffinity. Together with the body's gender it selects one costume definition,
        /// which writes into the depiction's requested state.
        /// </summary>
        private void ApplyCostume(Avatar avatar)
        {
            Cyrotor.StaticString costumeAffinityName = avatar.OverrideCostumeAffinity != null ? avatar.OverrideCostumeAffinity.Name : avatar.CostumeAffinity.Name;
            Gender gender = avatar.BodyDefinition.Gender;
            int costumeIndex = GetCostumeIndexFromAffinityAndGender(costumeAffinityName, gender);
            AvatarCostumeDefinitions[costumeIndex].Apply(ref avatar.Depiction.Asked);
        }

        /// <summary>
        /// Draws the makeup fragment matching the effective affinity and gender without storing it
        /// in FragmentPerSlot. When no makeup fragment qualifies, nothing is drawn.
        /// </summary>
        private void ApplyCostumeMakeUp(Avatar avatar)
        {
            int fragmentIndex = GetCostumeMakeUpFragmentDefinitionIndex(avatar);
            if (fragmentIndex >= 0)
            {
                Apply(avatar, AvatarFragmentDefinitions[fragmentIndex]);
            }
        }

        /// <summary>
        /// First looks for a costume whose affinity reference and gender both match. Failing that,
        /// it returns the first costume of the right gender, and -1 when no costume has that
        /// gender. Example: with costumes [A/Female, B/Male, A/Male], affinity A with Male returns
        /// 2, and affinity C with Male returns 1.
        /// </summary>
        private int GetCostumeIndexFromAffinityAndGender(Cyrotor.StaticString costumeAffinityName, Gender gender)
        {
            int count = AvatarCostumeDefinitions.Length;
            for (int index = 0; index < count; index++)
            {
                if (AvatarCostumeDefinitions[index].AffinityPrerequisiteReference.ElementName == costumeAffinityName && AvatarCostumeDefinitions[index].GenderPrerequisite == gender)
                {
                    return index;
                }
            }

            for (int index = 0; index < count; index++)
            {
                if (AvatarCostumeDefinitions[index].GenderPrerequisite == gender)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Selects the makeup fragment in two passes. The first pass returns the first Makeup-slot
        /// fragment that is gender dependent, uses a gender prerequisite matching the body's gender
        /// and lists the effective affinity among its AffinityPrerequisiteReferences. If none
        /// qualifies, the second pass returns the first Makeup fragment flagged DefaultFragment,
        /// whatever its gender, or -1 if there is none. The effective affinity is the override when
        /// set, as in ApplyCostume.
        /// </summary>
        private int GetCostumeMakeUpFragmentDefinitionIndex(Avatar avatar)
        {
            Cyrotor.StaticString costumeAffinityName = avatar.OverrideCostumeAffinity != null ? avatar.OverrideCostumeAffinity.Name : avatar.CostumeAffinity.Name;
            Gender gender = avatar.BodyDefinition.Gender;
            int count = AvatarFragmentDefinitions.Length;
            for (int index = 0; index < count; index++)
            {
                AvatarFragmentDefinition fragmentDefinition = AvatarFragmentDefinitions[index];
                if (fragmentDefinition.AvatarFragmentSlot == AvatarFragmentSlots.Makeup && fragmentDefinition.IsGenderDependant && fragmentDefinition.UseGenderPrerequisite && fragmentDefinition.GenderPrerequisite == gender)
                {
                    bool matchesAffinity = false;
                    // A null reference array simply means this fragment matches no affinity.
                    if (fragmentDefinition.AffinityPrerequisiteReferences != null)
                    {
                        int referenceCount = fragmentDefinition.AffinityPrerequisiteReferences.Length;
                        for (int referenceIndex = 0; referenceIndex < referenceCount; referenceIndex++)
                        {
                            if (fragmentDefinition.AffinityPrerequisiteReferences[referenceIndex].ElementName == costumeAffinityName)
                            {
                                matchesAffinity = true;
                                break;
                            }
                        }
                    }

                    if (matchesAffinity)
                    {
                        return index;
                    }
                }
            }

            for (int index = 0; index < count; index++)
            {
                AvatarFragmentDefinition fragmentDefinition = AvatarFragmentDefinitions[index];
                if (fragmentDefinition.AvatarFragmentSlot == AvatarFragmentSlots.Makeup && fragmentDefinition.DefaultFragment)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Reads the stored morph for one DepictionMorph slot and lets the definition apply itself
        /// through the depiction director. An empty slot is skipped, leaving the depiction's
        /// current morph in place.
        /// </summary>
        private void ApplyMorph(Avatar avatar, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph customisationType)
        {
            AvatarMorphDefinition morphDefinition = avatar.GetAvatarMorphDefinition(customisationType);
            if (morphDefinition != null)
            {
                morphDefinition.Apply(depictionDirector, avatar.Depiction);
            }
        }

        /// <summary>
        /// Applies the four morph slots in the order Face, Eyes, Nose, Mouth.
        /// </summary>
        private void ApplyMorph(Avatar avatar)
        {
            ApplyMorph(avatar, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Face);
            ApplyMorph(avatar, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Eyes);
            ApplyMorph(avatar, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Nose);
            ApplyMorph(avatar, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Mouth);
        }

        /// <summary>
        /// The beard decal material is always assigned. The mesh morph falls back to
        /// AvatarBeardMorphDefinition.None when the definition has no MorphAssetName. BeardMorph
        /// must be non-null.
        /// </summary>
        private void ApplyBeardMorph(Avatar avatar)
        {
            AvatarBeardMorphDefinition beardMorph = avatar.BeardMorph;
            avatar.Depiction.Asked.BeardDecal = beardMorph.Material;
            if (beardMorph.MorphAssetName == null)
            {
                avatar.Depiction.Asked.ChangeBeardMorph(AvatarBeardMorphDefinition.None);
                return;
            }

            avatar.Depiction.Asked.ChangeBeardMorph(beardMorph.MorphAssetName);
        }

        private void Apply(Avatar avatar, AvatarColorDefinition colorDefinition)
        {
            colorDefinition.Apply(depictionDirector, avatar.Depiction);
        }

        private void Apply(Avatar avatar, AvatarFragmentDefinition fragmentDefinition)
        {
            fragmentDefinition.Apply(depictionDirector, avatar.Depiction);
        }

        /// <summary>
        /// Clears what a fragment slot draws: Haircut removes its sub-depiction, and each other
        /// slot resets its decal or texture guid to Null. Any value outside the six listed slots
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private void ApplyEmpty(Avatar avatar, AvatarFragmentSlots slot)
        {
            switch (slot)
            {
                case AvatarFragmentSlots.Haircut:
                    avatar.Depiction.Asked.ChangeSubDepiction(Cyrotor.Mercury.Terrain.Avatar.AvatarSubDepictionClass.Enum.Haircut, Cyrotor.Framework.Guid.Null);
                    return;
                case AvatarFragmentSlots.Brow:
                    avatar.Depiction.Asked.BrowsDecal = Cyrotor.Framework.Guid.Null;
                    return;
                case AvatarFragmentSlots.FaceSkin:
                    avatar.Depiction.Asked.FaceSkin = Cyrotor.Framework.Guid.Null;
                    return;
                case AvatarFragmentSlots.FaceScars:
                    avatar.Depiction.Asked.FaceScars = Cyrotor.Framework.Guid.Null;
                    return;
                case AvatarFragmentSlots.FaceAge:
                    avatar.Depiction.Asked.FaceAge = Cyrotor.Framework.Guid.Null;
                    return;
                case AvatarFragmentSlots.Makeup:
                    avatar.Depiction.Asked.MakeupDecal = Cyrotor.Framework.Guid.Null;
                    return;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds the preset lists from the preset database. A preset whose DLC is not installed is
        /// dropped entirely if that DLC's content is not visible; otherwise it is kept with the
        /// DownloadableContent flag. A locked preset gets Locked. Every kept preset goes into
        /// AvatarPresets, and only those with no flag also go into ValidAvatarPresets, the pool for
        /// random avatars. Both targets are static lists, and GatherDatabases clears them before
        /// calling this.
        /// </summary>
        private static void FilterAvatarPresetFailures(Cyrotor.Framework.IDatabase<AvatarPreset> avatarPresetDatabase, Cyrotor.Mercury.PlayerProfile.IDroppableService droppableService, Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService downloadableContentService)
        {
            foreach (AvatarPreset avatarPreset in avatarPresetDatabase)
            {
                AvailableAvatarFailureFlags failureFlags = AvailableAvatarFailureFlags.None;
                if (!Cyrotor.Mercury.DownloadableContentHelper.IsInstalled(downloadableContentService, ref avatarPreset.DlcPrerequisite))
                {
                    if (!Cyrotor.Mercury.DownloadableContentHelper.IsDlcContentVisible(downloadableContentService, ref avatarPreset.DlcPrerequisite))
                    {
                        continue;
                    }

                    failureFlags |= AvailableAvatarFailureFlags.DownloadableContent;
                }

                if (droppableService.IsLocked(avatarPreset.Key))
                {
                    failureFlags |= AvailableAvatarFailureFlags.Locked;
                }

                AvailableAvatarPreset availablePreset = new AvailableAvatarPreset { AvatarPreset = avatarPreset, FailureFlags = failureFlags };
                AvatarPresets.Add(availablePreset);
                if (availablePreset.FailureFlags == AvailableAvatarFailureFlags.None)
                {
                    ValidAvatarPresets.Add(ref availablePreset);
                }
            }
        }

        /// <summary>
        /// Loads every definition database into the static arrays. Fragments, morphs, colours and
        /// beards use GetOrderedValues, so their array positions, which content indices and part
        /// infos refer to, follow that ordering. Per-morph buckets are derived from the morph
        /// array, and the preset lists are cleared and refilled. AvatarPresets is then sorted by
        /// ascending Priority, while ValidAvatarPresets keeps the order in which presets were
        /// enumerated. Packed keys are registered last.
        /// </summary>
        private void GatherDatabases()
        {
            Cyrotor.Framework.IDatabase<Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition> costumeAffinityDatabase = Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition>(false);
            Cyrotor.Framework.IDatabase<AvatarBodyDefinition> bodyDatabase = Cyrotor.Framework.Databases.GetDatabase<AvatarBodyDefinition>(false);
            Cyrotor.Framework.IDatabase<AvatarPersonalityDefinition> personalityDatabase = Cyrotor.Framework.Databases.GetDatabase<AvatarPersonalityDefinition>(false);
            Cyrotor.Framework.IDatabase<AvatarFragmentDefinition> fragmentDatabase = Cyrotor.Framework.Databases.GetDatabase<AvatarFragmentDefinition>(false);
            Cyrotor.Framework.IDatabase<AvatarColorDefinition> colorDatabase = Cyrotor.Framework.Databases.GetDatabase<AvatarColorDefinition>(false);
            Cyrotor.Framework.IDatabase<AvatarCostumDefinition> costumeDatabase = Cyrotor.Framework.Databases.GetDatabase<AvatarCostumDefinition>(false);
            Cyrotor.Framework.IDatabase<AvatarMorphDefinition> morphDatabase = Cyrotor.Framework.Databases.GetDatabase<AvatarMorphDefinition>(false);
            Cyrotor.Framework.IDatabase<AvatarBeardMorphDefinition> beardMorphDatabase = Cyrotor.Framework.Databases.GetDatabase<AvatarBeardMorphDefinition>(false);
            Cyrotor.Framework.IDatabase<AvatarPreset> presetDatabase = Cyrotor.Framework.Databases.GetDatabase<AvatarPreset>(false);
            AvatarCostumeAffinityDefinitions = costumeAffinityDatabase.GetValues();
            AvatarBodyDefinitions = bodyDatabase.GetValues();
            AvatarPersonalityDefinitions = personalityDatabase.GetValues();
            AvatarFragmentDefinitions = Cyrotor.Mercury.DatabaseExtensions.GetOrderedValues(fragmentDatabase);
            AvatarMorphDefinitions = Cyrotor.Mercury.DatabaseExtensions.GetOrderedValues(morphDatabase);
            AvatarColorDefinitions = Cyrotor.Mercury.DatabaseExtensions.GetOrderedValues(colorDatabase);
            AvatarCostumeDefinitions = costumeDatabase.GetValues();
            AvatarBeardMorphDefinitions = Cyrotor.Mercury.DatabaseExtensions.GetOrderedValues(beardMorphDatabase);
            FillAvatarPerMorphDefinitions(AvatarMorphDefinitions);
            AvatarPresets.Clear();
            ValidAvatarPresets.Clear();
            FilterAvatarPresetFailures(presetDatabase, droppableService, downloadableContentService);
            AvatarPresets.Sort((left, right) => left.AvatarPreset.Priority.CompareTo(right.AvatarPreset.Priority));
            FillAvatarElementUniqueKeys();
        }

        /// <summary>
        /// Registers the flat-keyed types (body, personality, costume affinity, beard) with no
        /// sub-slot. Morphs, colours and fragments are registered with their slot in bits 8 to 15,
        /// so equal byte keys in different types or slots do not collide.
        /// </summary>
        private void FillAvatarElementUniqueKeys()
        {
            FillAvatarElementUniqueKeys<AvatarBodyDefinition>(AvatarSlotPrefixes.Body);
            FillAvatarElementUniqueKeys<AvatarPersonalityDefinition>(AvatarSlotPrefixes.Personality);
            FillAvatarElementUniqueKeys<Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition>(AvatarSlotPrefixes.CostumAffinity);
            FillAvatarElementUniqueKeys<AvatarBeardMorphDefinition>(AvatarSlotPrefixes.BeardMorph);
            CheckAvatarMorphElementsAgainstUniqueKeys();
            CheckAvatarColorElementsAgainstUniqueKeys();
            CheckAvatarFragmentElementsAgainstUniqueKeys();
        }

        /// <summary>
        /// Example: a Personality element with key 9 gets (2 &lt;&lt; 16) | 9 = 131081. On a
        /// duplicate, the error is logged and the method returns, so the remaining elements of that
        /// database are not registered and lookups for them fail.
        /// </summary>
        private void FillAvatarElementUniqueKeys<T>(AvatarSlotPrefixes prefix) where T : Cyrotor.Mercury.Data.DatatableElementWithByteKey
        {
            Cyrotor.Framework.IDatabase<T> database = Cyrotor.Framework.Databases.GetDatabase<T>(false);
            int prefixKey = (int)prefix << 16;
            foreach (T element in database)
            {
                int key = prefixKey | element.Key;
                if (allAvatarElementsByKey.ContainsKey(key))
                {
                    Cyrotor.Diagnostics.LogError(string.Format("Invalid duplicated key for avatar element. Key='{0}', Prefix='{1}', ElementName='{2}', OtherElementName='{3}'", key, prefix, element.Name, allAvatarElementsByKey[key].Name));
                    return;
                }

                allAvatarElementsByKey.Add(key, element);
            }
        }

        /// <summary>
        /// Example: a morph whose DepictionMorph value is 1 and whose key is 4 becomes (4 &lt;&lt;
        /// 16) | (1 &lt;&lt; 8) | 4 = 262144 + 256 + 4 = 262404.
        /// </summary>
        private void CheckAvatarMorphElementsAgainstUniqueKeys()
        {
            Cyrotor.Framework.IDatabase<AvatarMorphDefinition> database = Cyrotor.Framework.Databases.GetDatabase<AvatarMorphDefinition>(false);
            int prefixKey = (int)AvatarSlotPrefixes.Morph << 16;
            foreach (AvatarMorphDefinition morphDefinition in database)
            {
                int subSlotKey = (int)morphDefinition.DepictionMorph << 8;
                int key = prefixKey | subSlotKey | morphDefinition.Key;
                if (allAvatarElementsByKey.ContainsKey(key))
                {
                    Cyrotor.Diagnostics.LogError(string.Format("Invalid duplicated key for avatar morph. Key='{0}', ElementName='{1}', OtherElementName='{2}'", key, morphDefinition.Name, allAvatarElementsByKey[key].Name));
                    return;
                }

                allAvatarElementsByKey.Add(key, morphDefinition);
            }
        }

        /// <summary>
        /// Colour keys embed AvatarColorSlot as the sub-slot, matching the slot indices 0 to 4 used
        /// by ForceAvatarSummaryTo and IsSummaryValid. A duplicate stops registration as it does
        /// for the other types.
        /// </summary>
        private void CheckAvatarColorElementsAgainstUniqueKeys()
        {
            Cyrotor.Framework.IDatabase<AvatarColorDefinition> database = Cyrotor.Framework.Databases.GetDatabase<AvatarColorDefinition>(false);
            int prefixKey = (int)AvatarSlotPrefixes.Color << 16;
            foreach (AvatarColorDefinition colorDefinition in database)
            {
                int subSlotKey = (int)colorDefinition.AvatarColorSlot << 8;
                int key = prefixKey | subSlotKey | colorDefinition.Key;
                if (allAvatarElementsByKey.ContainsKey(key))
                {
                    Cyrotor.Diagnostics.LogError(string.Format("Invalid duplicated key for avatar color. Key='{0}', ElementName='{1}', OtherElementName='{2}'", key, colorDefinition.Name, allAvatarElementsByKey[key].Name));
                    return;
                }

                allAvatarElementsByKey.Add(key, colorDefinition);
            }
        }

        /// <summary>
        /// Fragment keys embed AvatarFragmentSlot the same way, so the sub-slot numbers 0 to 5 used
        /// in summary lookups must equal these slot values.
        /// </summary>
        private void CheckAvatarFragmentElementsAgainstUniqueKeys()
        {
            Cyrotor.Framework.IDatabase<AvatarFragmentDefinition> database = Cyrotor.Framework.Databases.GetDatabase<AvatarFragmentDefinition>(false);
            int prefixKey = (int)AvatarSlotPrefixes.Fragment << 16;
            foreach (AvatarFragmentDefinition fragmentDefinition in database)
            {
                int subSlotKey = (int)fragmentDefinition.AvatarFragmentSlot << 8;
                int key = prefixKey | subSlotKey | fragmentDefinition.Key;
                if (allAvatarElementsByKey.ContainsKey(key))
                {
                    Cyrotor.Diagnostics.LogError(string.Format("Invalid duplicated key for avatar fragment. Key='{0}', ElementName='{1}', OtherElementName='{2}'", key, fragmentDefinition.Name, allAvatarElementsByKey[key].Name));
                    return;
                }

                allAvatarElementsByKey.Add(key, fragmentDefinition);
            }
        }

        /// <summary>
        /// Lookup for flat-keyed types, where the key is the prefix shifted left 16 ORed with the
        /// byte key and no sub-slot. It fails when nothing is registered under the key or the
        /// stored element is not a T; slotElement is null in both cases.
        /// </summary>
        private bool TryGet<T>(byte key, AvatarSlotPrefixes slotPrefix, out T slotElement) where T : Cyrotor.Mercury.Data.DatatableElementWithByteKey
        {
            int fullKey = ((int)slotPrefix << 16) | key;
            Cyrotor.Mercury.Data.DatatableElementWithByteKey element;
            if (!allAvatarElementsByKey.TryGetValue(fullKey, out element))
            {
                slotElement = default(T);
                return false;
            }

            slotElement = element as T;
            return slotElement != null;
        }

        /// <summary>
        /// Sub-slot variant. Example: Color prefix 6, sub-slot 2 and key 7 give 393216 | 512 | 7 =
        /// 393735.
        /// </summary>
        private bool TryGet<T>(byte key, AvatarSlotPrefixes slotPrefix, int subSlotIndex, out T slotElement) where T : Cyrotor.Mercury.Data.DatatableElementWithByteKey
        {
            int prefixKey = (int)slotPrefix << 16;
            int subSlotKey = subSlotIndex << 8;
            int fullKey = prefixKey | subSlotKey | key;
            Cyrotor.Mercury.Data.DatatableElementWithByteKey element;
            if (!allAvatarElementsByKey.TryGetValue(fullKey, out element))
            {
                slotElement = default(T);
                return false;
            }

            slotElement = element as T;
            return slotElement != null;
        }

        /// <summary>
        /// Writes the result straight into slotElements[subSlotIndex] and sets that entry to null
        /// on failure. Callers that fall back to a default overwrite it afterwards.
        /// </summary>
        private bool TryGet<T>(byte key, AvatarSlotPrefixes slotPrefix, int subSlotIndex, T[] slotElements) where T : Cyrotor.Mercury.Data.DatatableElementWithByteKey
        {
            int prefixKey = (int)slotPrefix << 16;
            int subSlotKey = subSlotIndex << 8;
            int fullKey = prefixKey | subSlotKey | key;
            Cyrotor.Mercury.Data.DatatableElementWithByteKey element;
            if (!allAvatarElementsByKey.TryGetValue(fullKey, out element))
            {
                slotElements[subSlotIndex] = default(T);
                return false;
            }

            slotElements[subSlotIndex] = element as T;
            return slotElements[subSlotIndex] != null;
        }

        /// <summary>
        /// Considers only beards compatible with the body, meaning no prerequisite or one naming
        /// this body. It prefers the first whose morph asset is None and whose material is null.
        /// Otherwise it returns the first compatible beard, or null when none fits.
        /// </summary>
        private AvatarBeardMorphDefinition GetDefaultBeardMorph(AvatarBodyDefinition avatarBodyDefinition)
        {
            AvatarBeardMorphDefinition fallback = null;
            int count = AvatarBeardMorphDefinitions.Length;
            for (int index = 0; index < count; index++)
            {
                AvatarBeardMorphDefinition beardMorphDefinition = AvatarBeardMorphDefinitions[index];
                if (Cyrotor.StaticString.IsNullOrEmpty(beardMorphDefinition.BodyPrerequisite.ElementName) || beardMorphDefinition.BodyPrerequisite.ElementName == avatarBodyDefinition.Name)
                {
                    if (beardMorphDefinition.MorphAssetName == AvatarBeardMorphDefinition.None && beardMorphDefinition.Material.IsNull)
                    {
                        return beardMorphDefinition;
                    }

                    if (fallback == null)
                    {
                        fallback = beardMorphDefinition;
                    }
                }
            }

            return fallback;
        }

        /// <summary>
        /// Same rule for one morph slot: it prefers a compatible definition whose MorphName is
        /// None, then the first compatible entry of AvatarPerMorphDefinitions for that slot, then
        /// null. FillAvatarPerMorphDefinitions must have run first.
        /// </summary>
        private AvatarMorphDefinition GetDefaultMorph(AvatarBodyDefinition avatarBodyDefinition, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph customisationType)
        {
            AvatarMorphDefinition fallback = null;
            AvatarMorphDefinition[] morphDefinitions = AvatarPerMorphDefinitions[(int)customisationType];
            int count = morphDefinitions.Length;
            for (int index = 0; index < count; index++)
            {
                AvatarMorphDefinition morphDefinition = morphDefinitions[index];
                if (Cyrotor.StaticString.IsNullOrEmpty(morphDefinition.BodyPrerequisite.ElementName) || morphDefinition.BodyPrerequisite.ElementName == avatarBodyDefinition.Name)
                {
                    if (morphDefinition.MorphName == AvatarMorphDefinition.None && morphDefinition.DepictionMorph == customisationType)
                    {
                        return morphDefinition;
                    }

                    if (fallback == null)
                    {
                        fallback = morphDefinition;
                    }
                }
            }

            return fallback;
        }

        /// <summary>
        /// Buckets morphs by DepictionMorph in three steps: a counting pass, allocation, then a
        /// second pass that fills each bucket in source order. Example: [Face m0, Eyes m1, Face m2]
        /// counts Face 2 and Eyes 1, giving buckets Face [m0, m2] and Eyes [m1]. The bucket count
        /// is the number of enum values, so those values must run from 0 without gaps.
        /// </summary>
        private void FillAvatarPerMorphDefinitions(AvatarMorphDefinition[] avatarMorphDefinitions)
        {
            int morphSlotCount = System.Enum.GetValues(typeof(Cyrotor.Mercury.Terrain.Avatar.DepictionMorph)).Length;
            int[] countPerSlot = new int[morphSlotCount];
            int count = avatarMorphDefinitions.Length;
            for (int index = 0; index < count; index++)
            {
                countPerSlot[(int)avatarMorphDefinitions[index].DepictionMorph]++;
            }

            AvatarPerMorphDefinitions = new AvatarMorphDefinition[morphSlotCount][];
            for (int slot = 0; slot < morphSlotCount; slot++)
            {
                AvatarPerMorphDefinitions[slot] = new AvatarMorphDefinition[countPerSlot[slot]];
                // The counters are reset so the second pass can reuse them as write positions.
                countPerSlot[slot] = 0;
            }

            for (int index = 0; index < count; index++)
            {
                int slot = (int)avatarMorphDefinitions[index].DepictionMorph;
                AvatarPerMorphDefinitions[slot][countPerSlot[slot]] = avatarMorphDefinitions[index];
                countPerSlot[slot]++;
            }
        }

        /// <summary>
        /// Returns the first allowed personality compatible with the avatar's body, or null if
        /// there is none. BodyDefinition must already be set.
        /// </summary>
        private AvatarPersonalityDefinition GetDefaultPersonality(Avatar avatar)
        {
            int count = AvatarPersonalityDefinitions.Length;
            for (int index = 0; index < count; index++)
            {
                AvatarPersonalityDefinition personalityDefinition = AvatarPersonalityDefinitions[index];
                if ((Cyrotor.StaticString.IsNullOrEmpty(personalityDefinition.BodyPrerequisite.ElementName) || personalityDefinition.BodyPrerequisite.ElementName == avatar.BodyDefinition.Name) && personalityDefinition.IsAllowed)
                {
                    return personalityDefinition;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the first non-deactivated fragment for the slot in array order. When none exists
        /// it logs a data error and returns null, leaving the slot empty.
        /// </summary>
        private AvatarFragmentDefinition GetDefaultFragmentFor(AvatarFragmentSlots avatarFragmentSlot)
        {
            int count = AvatarFragmentDefinitions.Length;
            for (int index = 0; index < count; index++)
            {
                AvatarFragmentDefinition fragmentDefinition = AvatarFragmentDefinitions[index];
                if (!fragmentDefinition.Deactivated && fragmentDefinition.AvatarFragmentSlot == avatarFragmentSlot)
                {
                    return fragmentDefinition;
                }
            }

            Cyrotor.Diagnostics.LogError("[DATA] There is no fragment definition for the fragment slot {0}. Please enter one.", new object[] { avatarFragmentSlot.ToString() });
            return null;
        }

        /// <summary>
        /// Colours have no deactivation check: the first colour of the slot is returned, or null
        /// with a logged error.
        /// </summary>
        private AvatarColorDefinition GetDefaultColorFor(AvatarColorSlots avatarColorSlot)
        {
            int count = AvatarColorDefinitions.Length;
            for (int index = 0; index < count; index++)
            {
                AvatarColorDefinition colorDefinition = AvatarColorDefinitions[index];
                if (colorDefinition.AvatarColorSlot == avatarColorSlot)
                {
                    return colorDefinition;
                }
            }

            Cyrotor.Diagnostics.LogError("[DATA] There is no color definition for the color slot {0}. Please enter one.", new object[] { avatarColorSlot.ToString() });
            return null;
        }

        /// <summary>
        /// Static preset lists shared across instances and filled by GatherDatabases. AvatarPresets
        /// holds all presets kept after filtering, sorted by priority. ValidAvatarPresets holds the
        /// subset with no failure flag, which the random avatar methods draw from.
        /// </summary>
        public static System.Collections.Generic.List<Cyrotor.Mercury.Avatar.AvatarManager.AvailableAvatarPreset> AvatarPresets = new System.Collections.Generic.List<AvailableAvatarPreset>();

        public static Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Avatar.AvatarManager.AvailableAvatarPreset> ValidAvatarPresets = new Cyrotor.Mercury.ListOfStruct<AvailableAvatarPreset>();

        /// <summary>
        /// Serialized director that creates depictions and through which the definitions apply
        /// themselves. DoBindServices activates and loads it before anything else uses it.
        /// </summary>
        [UnityEngine.SerializeField]
        private Cyrotor.Mercury.Terrain.Avatar.AvatarDepictionDirector depictionDirector;

        /// <summary>
        /// Static definition arrays filled by GatherDatabases. Positions in them are the indices
        /// used by AvatarContent, the part infos and the Change* methods.
        /// </summary>
        public static Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition[] AvatarCostumeAffinityDefinitions;

        public static Cyrotor.Mercury.Avatar.AvatarBodyDefinition[] AvatarBodyDefinitions;

        public static Cyrotor.Mercury.Avatar.AvatarPersonalityDefinition[] AvatarPersonalityDefinitions;

        public static Cyrotor.Mercury.Avatar.AvatarFragmentDefinition[] AvatarFragmentDefinitions;

        public static Cyrotor.Mercury.Avatar.AvatarMorphDefinition[] AvatarMorphDefinitions;

        public static Cyrotor.Mercury.Avatar.AvatarColorDefinition[] AvatarColorDefinitions;

        public static Cyrotor.Mercury.Avatar.AvatarCostumDefinition[] AvatarCostumeDefinitions;

        /// <summary>
        /// Morph definitions bucketed by DepictionMorph value, built by
        /// FillAvatarPerMorphDefinitions.
        /// </summary>
        public static Cyrotor.Mercury.Avatar.AvatarMorphDefinition[][] AvatarPerMorphDefinitions;

        public static Cyrotor.Mercury.Avatar.AvatarBeardMorphDefinition[] AvatarBeardMorphDefinitions;

        /// <summary>
        /// Version written into every summary produced by this class.
        /// </summary>
        private static System.Byte currentAvatarSlotSummaryVersion = 0;

        /// <summary>
        /// Layout of AvatarSummary.ElementKeyBySlots: each value is the byte position of one slot's
        /// key. Count (19) is the required array length.
        /// </summary>
        public enum AllAvatarSlots : System.Int32
        {
            Body = 0,
            CostumAffinity = 1,
            Personality = 2,
            BeardMorph = 3,
            Morph_Face = 4,
            Morph_Eyes = 5,
            Morph_Nose = 6,
            Morph_Mouth = 7,
            Fragment_Haircut = 8,
            Fragment_Brow = 9,
            Fragment_FaceSkin = 10,
            Fragment_Makeup = 11,
            Fragment_FaceScars = 12,
            Fragment_FaceAge = 13,
            Color_Eye = 14,
            Color_Skin = 15,
            Color_Hairiness = 16,
            Color_Haircut = 17,
            Color_Costume = 18,
            Count = 19,
        }

        /// <summary>
        /// Selectable parts per category with their current failure flags. The jagged arrays are
        /// indexed by slot value.
        /// </summary>
        public struct AvailableAvatarElements
        {
            public Cyrotor.Mercury.Avatar.AvatarManager.AvatarPartInfo[] AllowedBodies;

            public Cyrotor.Mercury.Avatar.AvatarManager.AvatarPartInfo[] AllowedPersonalities;

            public Cyrotor.Mercury.Avatar.AvatarManager.AvatarPartInfo[] AllowedBeardMorph;

            public Cyrotor.Mercury.Avatar.AvatarManager.AvatarPartInfo[][] AllowedMorphPerDepictionMorph;

            public Cyrotor.Mercury.Avatar.AvatarManager.AvatarPartInfo[][] AllowedFragmentsPerSlot;

            public Cyrotor.Mercury.Avatar.AvatarManager.AvatarPartInfo[][] AllowedColorPerSlot;
        }

        /// <summary>
        /// Index view of an avatar exchanged with the customization UI. Values are positions in the
        /// static definition arrays, with -1 for an empty slot. The Set* helpers index the arrays
        /// by slot value, so the arrays must be allocated first, for example by FillAvatarContent.
        /// </summary>
        public struct AvatarContent
        {
            public System.Int32 Body;

            public System.Int32 Personality;

            public System.Int32 CostumeAffinity;

            public System.Int32 BeardMorphIndex;

            public System.Int32[] MorphPerSlot;

            public System.Int32[] FragmentPerSlot;

            public System.Int32[] ColorPerSlot;

            public void SetMorph(Cyrotor.Mercury.Terrain.Avatar.DepictionMorph slot, System.Int32 settingIndex)
            {
                MorphPerSlot[(int)slot] = settingIndex;
            }

            public void SetFragment(AvatarFragmentSlots slot, System.Int32 settingIndex)
            {
                FragmentPerSlot[(int)slot] = settingIndex;
            }

            public void SetColor(AvatarColorSlots slot, System.Int32 settingIndex)
            {
                ColorPerSlot[(int)slot] = settingIndex;
            }
        }

        /// <summary>
        /// Index is the element's position in the flat definition array. FailureFlags is rewritten
        /// by UpdateAvailableCustomization.
        /// </summary>
        public struct AvatarPartInfo
        {
            public System.Int32 Index;

            public Cyrotor.Mercury.Data.DatatableElementWithByteKey Element;

            public AvatarPartFailureFlags FailureFlags;
        }

        /// <summary>
        /// Category numbers placed in bits 16 and above of the packed element keys. They differ
        /// from AllAvatarSlots, which numbers summary positions.
        /// </summary>
        public enum AvatarSlotPrefixes : System.Int32
        {
            Body = 0,
            CostumAffinity = 1,
            Personality = 2,
            BeardMorph = 3,
            Morph = 4,
            Fragment = 5,
            Color = 6,
            Count = 7,
        }

        /// <summary>
        /// A preset together with the reasons it cannot be used, or None when it is valid.
        /// </summary>
        public struct AvailableAvatarPreset
        {
            public AvailableAvatarFailureFlags FailureFlags;

            public Cyrotor.Mercury.Avatar.AvatarPreset AvatarPreset;
        }

        /// <summary>
        /// Reuses the first null slot. When all slots are taken, the array doubles and the new
        /// avatar takes index count. Example: with 8 slots full, the array grows to 16, the avatar
        /// gets index 8 and slots 9 to 15 stay free. The avatar starts with empty slots and no
        /// depiction.
        /// </summary>
        public AvatarId CreateAvatar(System.String name, System.Boolean isOutGame)
        {
            int count = avatars.Length;
            for (int index = 0; index < count; index++)
            {
                if (avatars[index] == null)
                {
                    avatars[index] = new Avatar(name) { IsOutGameAvatar = isOutGame };
                    return new AvatarId(index);
                }
            }

            System.Array.Resize(ref avatars, count * 2);
            avatars[count] = new Avatar(name) { IsOutGameAvatar = isOutGame };
            return new AvatarId(count);
        }

        /// <summary>
        /// Disposes the depiction, frees the slot for reuse by CreateAvatar, and frees the caller's
        /// id through the ref parameter.
        /// </summary>
        public void DestroyAvatar(ref AvatarId id)
        {
            avatars[id.Index].Release();
            avatars[id.Index] = null;
            id.Free();
        }

        /// <summary>
        /// Creates the depiction only on the first call and then draws the full avatar in this
        /// order: reduction level, body, beard, morphs, theater when a name is given, costume, all
        /// fragments (clearing empty ones) and filled colours. Later calls return the existing
        /// depiction without redrawing it or changing its theater.
        /// </summary>
        public Cyrotor.Mercury.Terrain.Avatar.AvatarDepiction GetOrCreateAvatarDepiction(AvatarId id, System.String theaterName)
        {
            Avatar avatar = avatars[id.Index];
            if (avatar.Depiction == null)
            {
                avatar.Depiction = depictionDirector.CreateDepiction(avatar.Name);
                Cyrotor.Mercury.Terrain.Avatar.ReductionSettings reductionSettings = Cyrotor.Framework.Asset.AssetDatabase.TryLoadAsset<Cyrotor.Mercury.Terrain.Avatar.ReductionSettings>(Cyrotor.Mercury.Terrain.Avatar.ReductionSettings.InstanceGuid, null);
                avatar.Depiction.Asked.ReductionLevel = reductionSettings.GetMaterialReductionLevel(Cyrotor.Mercury.Terrain.Avatar.ReductionSettings.Context.Default);
                ApplyBody(avatar);
                ApplyBeardMorph(avatar);
                ApplyMorph(avatar);
                if (!string.IsNullOrEmpty(theaterName))
                {
                    avatar.Depiction.Asked.SetTheater(depictionDirector, theaterName);
                }

                ApplyCostume(avatar);
                int fragmentCount = avatar.FragmentPerSlot.Length;
                for (int index = 0; index < fragmentCount; index++)
                {
                    if (avatar.FragmentPerSlot[index] == null)
                    {
                        ApplyEmpty(avatar, (AvatarFragmentSlots)index);
                    }
                    else
                    {
                        Apply(avatar, avatar.FragmentPerSlot[index]);
                    }
                }

                int colorCount = avatar.ColorPerSlot.Length;
                for (int index = 0; index < colorCount; index++)
                {
                    if (avatar.ColorPerSlot[index] != null)
                    {
                        Apply(avatar, avatar.ColorPerSlot[index]);
                    }
                }
            }

            return avatar.Depiction;
        }

        /// <summary>
        /// Sets a stored affinity looked up by name; an unknown name changes nothing. The matching
        /// makeup fragment is stored in its slot and drawn with the costume when a depiction
        /// exists. With isLocalPlayer and a different avatar, the same affinity and makeup are
        /// mirrored onto the local avatar and the profile is saved. When avatarId already is the
        /// local avatar, no save happens here.
        /// </summary>
        public void SetCurrentCostumeAffinity(AvatarId avatarId, Cyrotor.StaticString costumeAffinityName, System.Boolean isLocalPlayer)
        {
            Avatar avatar = avatars[avatarId.Index];
            Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition costumeAffinity;
            if (Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition>(false).TryGetValue(costumeAffinityName, out costumeAffinity))
            {
                avatar.CostumeAffinity = costumeAffinity;
                int fragmentIndex = GetCostumeMakeUpFragmentDefinitionIndex(avatar);
                // The result of GetCostumeMakeUpFragmentDefinitionIndex is used directly as an
                // index. A Makeup fragment must therefore exist for this affinity and gender, or a
                // DefaultFragment one must exist.
                AvatarFragmentDefinition makeUpFragment = AvatarFragmentDefinitions[fragmentIndex];
                avatar.FragmentPerSlot[(int)makeUpFragment.AvatarFragmentSlot] = makeUpFragment;
                if (avatar.Depiction != null)
                {
                    ApplyCostume(avatar);
                    Apply(avatar, makeUpFragment);
                }

                AvatarId localAvatarId = playerProfileService.PlayerProfileSummary.LocalData.LocalAvatarId;
                if (isLocalPlayer && avatarId.Index != localAvatarId.Index)
                {
                    Avatar localAvatar = avatars[localAvatarId.Index];
                    localAvatar.CostumeAffinity = costumeAffinity;
                    localAvatar.FragmentPerSlot[(int)makeUpFragment.AvatarFragmentSlot] = makeUpFragment;
                    if (localAvatar.Depiction != null)
                    {
                        ApplyCostume(localAvatar);
                        Apply(localAvatar, makeUpFragment);
                    }

                    playerProfileService.SaveLocalAvatar();
                }
            }
        }

        /// <summary>
        /// Sets a temporary affinity that takes precedence in ApplyCostume and in makeup selection
        /// without touching the stored CostumeAffinity or FragmentPerSlot. An empty name clears the
        /// override, and an unknown name keeps the previous one. The costume and makeup are redrawn
        /// in every case when a depiction exists.
        /// </summary>
        public void SetCostumeAffinityOverride(AvatarId avatarId, Cyrotor.StaticString costumeAffinityName)
        {
            Avatar avatar = avatars[avatarId.Index];
            if (Cyrotor.StaticString.IsNullOrEmpty(costumeAffinityName))
            {
                avatar.OverrideCostumeAffinity = null;
            }
            else
            {
                Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition costumeAffinity;
                if (Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition>(false).TryGetValue(costumeAffinityName, out costumeAffinity))
                {
                    avatar.OverrideCostumeAffinity = costumeAffinity;
                }
            }

            if (avatar.Depiction != null)
            {
                ApplyCostume(avatar);
                ApplyCostumeMakeUp(avatar);
            }
        }

        public Cyrotor.Mercury.Avatar.AvatarPersonalityDefinition GetPersonality(AvatarId avatarId)
        {
            return avatars[avatarId.Index].PersonalityDefinition;
        }

        public Gender GetGender(AvatarId avatarId)
        {
            return avatars[avatarId.Index].BodyDefinition.Gender;
        }

        /// <summary>
        /// Coroutine that binds the manager in a fixed order. It waits for the mouse cursor
        /// service, then for the Movie key to appear and later disappear, both limited by one
        /// shared 20000 ms stopwatch. It then activates and loads the depiction director and binds
        /// the profile, droppable and downloadable-content services. Next it loads data and builds
        /// the customization lists. The two services are registered last, after everything they
        /// expose is initialized.
        /// </summary>
        protected override System.Collections.IEnumerator DoBindServices()
        {
            yield return base.DoBindServices();

            Cyrotor.Framework.Presentation.IMouseCursorService mouseCursorService = null;
            while (mouseCursorService == null)
            {
                mouseCursorService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.Presentation.IMouseCursorService>();
                if (mouseCursorService == null)
                {
                    yield return null;
                }
            }

            // Example: if the Movie key appears at 3 s and the wait for its removal then hits the
            // limit, the loop exits at 20 s in total, not 23 s, because both waits share the same
            // stopwatch.
            float movieTimeout = 20000f;
            Cyrotor.Stopwatch stopwatch = default(Cyrotor.Stopwatch);
            stopwatch.Start();
            while (stopwatch.ElapsedMilliseconds < movieTimeout && !mouseCursorService.HasKey(Cyrotor.Mercury.Presentation.MouseCursor.Keys.Movie))
            {
                yield return null;
            }

            // Multiplying elapsed milliseconds by 0.001 logs the time in seconds.
            Cyrotor.Diagnostics.Log("Movie start after {0}", new object[] { stopwatch.ElapsedMilliseconds * 0.001 });
            while (stopwatch.ElapsedMilliseconds < movieTimeout && mouseCursorService.HasKey(Cyrotor.Mercury.Presentation.MouseCursor.Keys.Movie))
            {
                yield return null;
            }

            Cyrotor.Diagnostics.Log("Movie end after {0}", new object[] { stopwatch.ElapsedMilliseconds * 0.001 });

            int waitCount = 0;
            if (!depictionDirector.gameObject.activeSelf)
            {
                depictionDirector.gameObject.SetActive(true);
            }

            // The load wait has no limit. Every 1000 frames without Loaded, an error is logged and
            // waiting continues.
            depictionDirector.LoadIFN();
            while (!depictionDirector.Loaded)
            {
                waitCount++;
                if (waitCount % 1000 == 0)
                {
                    Cyrotor.Diagnostics.LogError("Unable to load {0} instance. It may be related to Fx/Terrain dll import issue.", new object[] { typeof(Cyrotor.Mercury.Terrain.Avatar.AvatarDepictionDirector) });
                }

                yield return null;
            }

            // The droppable and DLC services must be bound before GatherDatabases filters presets.
            // The databases must be loaded before InitializeAvailableCustomization reads the
            // definition arrays.
            yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Mercury.PlayerProfile.IPlayerProfileService>(service => playerProfileService = service);
            AvatarDataController.Initialize();
            yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Mercury.PlayerProfile.IDroppableService>(service => droppableService = service);
            yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService>(service => downloadableContentService = service);
            GatherDatabases();
            InitializeAvailableCustomization();
            Cyrotor.Framework.Services.AddService<IAvatarService>(this);
            Cyrotor.Framework.Services.AddService<IAvatarCustomizationService>(this);
        }

        /// <summary>
        /// Creates an empty avatar, out-game by default, and fills it from the summary with
        /// per-slot fallbacks for keys that do not resolve.
        /// </summary>
        public AvatarId CreateAvatar(System.String name, AvatarSummary avatarSummary, System.Boolean isOutGame = true)
        {
            AvatarId avatarId = CreateAvatar(name, isOutGame);
            ForceAvatarSummaryTo(avatarId, ref avatarSummary);
            return avatarId;
        }

        /// <summary>
        /// Picks a valid preset deterministically from the seed: the index is the seed modulo the
        /// pool size. Example: seed 13 with 5 valid presets selects preset 3. The same seed gives
        /// the same preset while the pool is unchanged.
        /// </summary>
        public AvatarId CreateRandomAvatar(System.String name, System.Int32 seed, System.Boolean isOutGame = true)
        {
            AvatarId avatarId = CreateAvatar(name, isOutGame);
            int presetIndex = seed % ValidAvatarPresets.Length;
            AvatarPreset avatarPreset = ValidAvatarPresets.Data[presetIndex].AvatarPreset;
            ForceAvatarPresetTo(avatarId, avatarPreset);
            return avatarId;
        }

        /// <summary>
        /// Uses the same seed-to-preset mapping as CreateRandomAvatar but only produces the summary
        /// bytes, without creating an avatar.
        /// </summary>
        public void GetRandomAvatarSummary(System.Int32 seed, ref AvatarSummary avatarSummary)
        {
            int presetIndex = seed % ValidAvatarPresets.Length;
            GetAvatarSummary(ValidAvatarPresets.Data[presetIndex].AvatarPreset, ref avatarSummary);
        }

        /// <summary>
        /// Resolves the 19 summary keys into an avatar, falling back per slot instead of failing.
        /// Body is resolved first because the personality, beard and morph defaults depend on it,
        /// and a missing body becomes the first body definition. Keys must have
        /// AllAvatarSlots.Count entries, which IsSummaryValid checks. Colour slots are resolved in
        /// the order Eye, Hairiness, Skin, Haircut, Costume.
        /// </summary>
        public void ForceAvatarSummaryTo(AvatarId avatarId, ref AvatarSummary avatarSummary)
        {
            Avatar avatar = avatars[avatarId.Index];
            byte[] keys = avatarSummary.ElementKeyBySlots;
            // The out overload writes directly into the avatar field and leaves it null on failure
            // until the fallback replaces it.
            if (!TryGet(keys[0], AvatarSlotPrefixes.Body, out avatar.BodyDefinition))
            {
                avatar.BodyDefinition = AvatarBodyDefinitions[0];
            }

            if (!TryGet(keys[1], AvatarSlotPrefixes.CostumAffinity, out avatar.CostumeAffinity))
            {
                avatar.CostumeAffinity = AvatarCostumeAffinityDefinitions[1];
            }

            if (!TryGet(keys[2], AvatarSlotPrefixes.Personality, out avatar.PersonalityDefinition))
            {
                avatar.PersonalityDefinition = GetDefaultPersonality(avatar);
            }

            if (!TryGet(keys[3], AvatarSlotPrefixes.BeardMorph, out avatar.BeardMorph))
            {
                avatar.BeardMorph = GetDefaultBeardMorph(avatar.BodyDefinition);
            }

            // Morph sub-slots 0 to 3 correspond to Face, Eyes, Nose and Mouth and are read from
            // summary positions 4 to 7.
            if (!TryGet(keys[4], AvatarSlotPrefixes.Morph, 0, avatar.MorphPerSlot))
            {
                avatar.MorphPerSlot[0] = GetDefaultMorph(avatar.BodyDefinition, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Face);
            }

            if (!TryGet(keys[5], AvatarSlotPrefixes.Morph, 1, avatar.MorphPerSlot))
            {
                avatar.MorphPerSlot[1] = GetDefaultMorph(avatar.BodyDefinition, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Eyes);
            }

            if (!TryGet(keys[6], AvatarSlotPrefixes.Morph, 2, avatar.MorphPerSlot))
            {
                avatar.MorphPerSlot[2] = GetDefaultMorph(avatar.BodyDefinition, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Nose);
            }

            if (!TryGet(keys[7], AvatarSlotPrefixes.Morph, 3, avatar.MorphPerSlot))
            {
                avatar.MorphPerSlot[3] = GetDefaultMorph(avatar.BodyDefinition, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph.Mouth);
            }

            // Fragment sub-slots 0 to 5 are read from summary positions 8 to 13. Unresolved ones
            // take the first active fragment of that slot.
            if (!TryGet(keys[8], AvatarSlotPrefixes.Fragment, 0, avatar.FragmentPerSlot))
            {
                avatar.FragmentPerSlot[0] = GetDefaultFragmentFor(AvatarFragmentSlots.Haircut);
            }

            if (!TryGet(keys[9], AvatarSlotPrefixes.Fragment, 1, avatar.FragmentPerSlot))
            {
                avatar.FragmentPerSlot[1] = GetDefaultFragmentFor(AvatarFragmentSlots.Brow);
            }

            if (!TryGet(keys[10], AvatarSlotPrefixes.Fragment, 2, avatar.FragmentPerSlot))
            {
                avatar.FragmentPerSlot[2] = GetDefaultFragmentFor(AvatarFragmentSlots.FaceSkin);
            }

            if (!TryGet(keys[11], AvatarSlotPrefixes.Fragment, 3, avatar.FragmentPerSlot))
            {
                avatar.FragmentPerSlot[3] = GetDefaultFragmentFor(AvatarFragmentSlots.Makeup);
            }

            if (!TryGet(keys[12], AvatarSlotPrefixes.Fragment, 4, avatar.FragmentPerSlot))
            {
                avatar.FragmentPerSlot[4] = GetDefaultFragmentFor(AvatarFragmentSlots.FaceScars);
            }

            if (!TryGet(keys[13], AvatarSlotPrefixes.Fragment, 5, avatar.FragmentPerSlot))
            {
                avatar.FragmentPerSlot[5] = GetDefaultFragmentFor(AvatarFragmentSlots.FaceAge);
            }

            if (!TryGet(keys[14], AvatarSlotPrefixes.Color, 0, avatar.ColorPerSlot))
            {
                avatar.ColorPerSlot[0] = GetDefaultColorFor(AvatarColorSlots.Eye);
            }

            if (!TryGet(keys[16], AvatarSlotPrefixes.Color, 2, avatar.ColorPerSlot))
            {
                avatar.ColorPerSlot[2] = GetDefaultColorFor(AvatarColorSlots.Hairiness);
            }

            if (!TryGet(keys[15], AvatarSlotPrefixes.Color, 1, avatar.ColorPerSlot))
            {
                avatar.ColorPerSlot[1] = GetDefaultColorFor(AvatarColorSlots.Skin);
            }

            if (!TryGet(keys[17], AvatarSlotPrefixes.Color, 3, avatar.ColorPerSlot))
            {
                avatar.ColorPerSlot[3] = GetDefaultColorFor(AvatarColorSlots.Haircut);
            }

            if (!TryGet(keys[18], AvatarSlotPrefixes.Color, 4, avatar.ColorPerSlot))
            {
                avatar.ColorPerSlot[4] = GetDefaultColorFor(AvatarColorSlots.Costume);
            }

            // Redraws only if a depiction already exists; otherwise GetOrCreateAvatarDepiction
            // draws the new data when the depiction is created.
            if (avatar.Depiction != null)
            {
                ApplyAvatar(avatarId.Index);
            }
        }

        /// <summary>
        /// Strict check: the summary is valid only when the array has exactly 19 entries and every
        /// key resolves to a registered element of the expected type in the expected slot.
        /// Short-circuit evaluation stops at the first failure.
        /// </summary>
        public System.Boolean IsSummaryValid(ref AvatarSummary avatarSummary)
        {
            byte[] keys = avatarSummary.ElementKeyBySlots;
            if (keys == null || keys.Length != (int)AllAvatarSlots.Count)
            {
                return false;
            }

            AvatarBodyDefinition bodyDefinition;
            if (!TryGet(keys[0], AvatarSlotPrefixes.Body, out bodyDefinition))
            {
                return false;
            }

            Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition costumeAffinity;
            if (!TryGet(keys[1], AvatarSlotPrefixes.CostumAffinity, out costumeAffinity))
            {
                return false;
            }

            AvatarPersonalityDefinition personalityDefinition;
            if (!TryGet(keys[2], AvatarSlotPrefixes.Personality, out personalityDefinition))
            {
                return false;
            }

            AvatarBeardMorphDefinition beardMorphDefinition;
            if (!TryGet(keys[3], AvatarSlotPrefixes.BeardMorph, out beardMorphDefinition))
            {
                return false;
            }

            AvatarMorphDefinition morphDefinition;
            if (!TryGet(keys[4], AvatarSlotPrefixes.Morph, 0, out morphDefinition)
                || !TryGet(keys[5], AvatarSlotPrefixes.Morph, 1, out morphDefinition)
                || !TryGet(keys[6], AvatarSlotPrefixes.Morph, 2, out morphDefinition)
                || !TryGet(keys[7], AvatarSlotPrefixes.Morph, 3, out morphDefinition))
            {
                return false;
            }

            AvatarFragmentDefinition fragmentDefinition;
            if (!TryGet(keys[8], AvatarSlotPrefixes.Fragment, 0, out fragmentDefinition)
                || !TryGet(keys[9], AvatarSlotPrefixes.Fragment, 1, out fragmentDefinition)
                || !TryGet(keys[10], AvatarSlotPrefixes.Fragment, 2, out fragmentDefinition)
                || !TryGet(keys[11], AvatarSlotPrefixes.Fragment, 3, out fragmentDefinition)
                || !TryGet(keys[12], AvatarSlotPrefixes.Fragment, 4, out fragmentDefinition)
                || !TryGet(keys[13], AvatarSlotPrefixes.Fragment, 5, out fragmentDefinition))
            {
                return false;
            }

            AvatarColorDefinition colorDefinition;
            if (!TryGet(keys[14], AvatarSlotPrefixes.Color, 0, out colorDefinition)
                || !TryGet(keys[16], AvatarSlotPrefixes.Color, 2, out colorDefinition)
                || !TryGet(keys[15], AvatarSlotPrefixes.Color, 1, out colorDefinition)
                || !TryGet(keys[17], AvatarSlotPrefixes.Color, 3, out colorDefinition)
                || !TryGet(keys[18], AvatarSlotPrefixes.Color, 4, out colorDefinition))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serializes an avatar into the 19-byte layout. The array is resized when it is missing or
        /// has the wrong length, since System.Array.Resize allocates a new array when given null.
        /// The current version is stamped. Every slot must hold a definition, since each key is
        /// read without a null check.
        /// </summary>
        public void GetAvatarSummary(AvatarId avatarId, ref AvatarSummary avatarSummary)
        {
            Avatar avatar = avatars[avatarId.Index];
            if (avatarSummary.ElementKeyBySlots == null || avatarSummary.ElementKeyBySlots.Length != (int)AllAvatarSlots.Count)
            {
                System.Array.Resize(ref avatarSummary.ElementKeyBySlots, (int)AllAvatarSlots.Count);
            }

            avatarSummary.Version = currentAvatarSlotSummaryVersion;
            byte[] keys = avatarSummary.ElementKeyBySlots;
            keys[0] = avatar.BodyDefinition.Key;
            keys[1] = avatar.CostumeAffinity.Key;
            keys[2] = avatar.PersonalityDefinition.Key;
            keys[3] = avatar.BeardMorph.Key;
            keys[4] = avatar.MorphPerSlot[0].Key;
            keys[5] = avatar.MorphPerSlot[1].Key;
            keys[6] = avatar.MorphPerSlot[2].Key;
            keys[7] = avatar.MorphPerSlot[3].Key;
            keys[8] = avatar.FragmentPerSlot[0].Key;
            keys[9] = avatar.FragmentPerSlot[1].Key;
            keys[10] = avatar.FragmentPerSlot[2].Key;
            keys[11] = avatar.FragmentPerSlot[3].Key;
            keys[12] = avatar.FragmentPerSlot[4].Key;
            keys[13] = avatar.FragmentPerSlot[5].Key;
            keys[14] = avatar.ColorPerSlot[0].Key;
            keys[15] = avatar.ColorPerSlot[1].Key;
            keys[16] = avatar.ColorPerSlot[2].Key;
            keys[17] = avatar.ColorPerSlot[3].Key;
            keys[18] = avatar.ColorPerSlot[4].Key;
        }

        /// <summary>
        /// The avatar must already have a depiction.
        /// </summary>
        public void ForceDefaultAttitude(AvatarId avatarId)
        {
            avatars[avatarId.Index].Depiction.ForceAnimationAttitude(Cyrotor.Mercury.Terrain.Avatar.AvatarAnimationAttitude.Enum.Default);
        }

        /// <summary>
        /// Builds a terrain summary straight from summary bytes without creating an avatar. The
        /// theater is the first entry of the director's theater table. Costume and personality are
        /// applied only when the body resolves, because both depend on its gender. The other slots
        /// are applied independently, and any unresolved key is skipped. The personality always
        /// uses the in-game animator reference.
        /// </summary>
        public void FillTerrainAvatarSummary(AvatarSummary avatarSummary, ref Cyrotor.Mercury.Terrain.Avatar.AvatarSummary terrainAvatarSummary)
        {
            terrainAvatarSummary.Theater = depictionDirector.TheaterTable().Pairs[0].Value;
            byte[] keys = avatarSummary.ElementKeyBySlots;
            AvatarBodyDefinition bodyDefinition;
            if (TryGet(keys[0], AvatarSlotPrefixes.Body, out bodyDefinition))
            {
                terrainAvatarSummary.Body = bodyDefinition.Prefab;
                Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition costumeAffinity;
                if (TryGet(keys[1], AvatarSlotPrefixes.CostumAffinity, out costumeAffinity))
                {
                    int costumeIndex = GetCostumeIndexFromAffinityAndGender(costumeAffinity.Name, bodyDefinition.Gender);
                    AvatarCostumeDefinitions[costumeIndex].Apply(ref terrainAvatarSummary);
                }

                AvatarPersonalityDefinition personalityDefinition;
                if (TryGet(keys[2], AvatarSlotPrefixes.Personality, out personalityDefinition))
                {
                    terrainAvatarSummary.AnimatorOverrideController = personalityDefinition.AssetsReferencePerGender[(int)bodyDefinition.Gender].AnimatorOverrideControllerReference;
                }
            }

            AvatarBeardMorphDefinition beardMorphDefinition;
            if (TryGet(keys[3], AvatarSlotPrefixes.BeardMorph, out beardMorphDefinition))
            {
                beardMorphDefinition.Apply(ref terrainAvatarSummary);
            }

            for (int slot = 0; slot < 4; slot++)
            {
                AvatarMorphDefinition morphDefinition;
                // AllAvatarSlots.Morph_Face + slot maps loop slots 0 to 3 onto summary positions 4
                // to 7. Fragments use Fragment_Haircut + slot for positions 8 to 13.
                if (TryGet(keys[(int)AllAvatarSlots.Morph_Face + slot], AvatarSlotPrefixes.Morph, slot, out morphDefinition))
                {
                    morphDefinition.Apply(ref terrainAvatarSummary);
                }
            }

            for (int slot = 0; slot < 6; slot++)
            {
                AvatarFragmentDefinition fragmentDefinition;
                if (TryGet(keys[(int)AllAvatarSlots.Fragment_Haircut + slot], AvatarSlotPrefixes.Fragment, slot, out fragmentDefinition))
                {
                    fragmentDefinition.Apply(ref terrainAvatarSummary);
                }
            }

            // Colours are applied in the same Eye, Hairiness, Skin, Haircut, Costume order as in
            // ForceAvatarSummaryTo.
            AvatarColorDefinition colorDefinition;
            if (TryGet(keys[14], AvatarSlotPrefixes.Color, 0, out colorDefinition))
            {
                colorDefinition.Apply(ref terrainAvatarSummary);
            }

            if (TryGet(keys[16], AvatarSlotPrefixes.Color, 2, out colorDefinition))
            {
                colorDefinition.Apply(ref terrainAvatarSummary);
            }

            if (TryGet(keys[15], AvatarSlotPrefixes.Color, 1, out colorDefinition))
            {
                colorDefinition.Apply(ref terrainAvatarSummary);
            }

            if (TryGet(keys[17], AvatarSlotPrefixes.Color, 3, out colorDefinition))
            {
                colorDefinition.Apply(ref terrainAvatarSummary);
            }

            if (TryGet(keys[18], AvatarSlotPrefixes.Color, 4, out colorDefinition))
            {
                colorDefinition.Apply(ref terrainAvatarSummary);
            }
        }

        /// <summary>
        /// Writes the same 19-position layout from a preset's definitions. Every preset entry must
        /// be non-null, since each Key is read directly.
        /// </summary>
        internal static void GetAvatarSummary(Cyrotor.Mercury.Avatar.AvatarPreset avatarPreset, ref AvatarSummary avatarSummary)
        {
            if (avatarSummary.ElementKeyBySlots == null || avatarSummary.ElementKeyBySlots.Length != (int)AllAvatarSlots.Count)
            {
                System.Array.Resize(ref avatarSummary.ElementKeyBySlots, (int)AllAvatarSlots.Count);
            }

            avatarSummary.Version = currentAvatarSlotSummaryVersion;
            byte[] keys = avatarSummary.ElementKeyBySlots;
            keys[0] = avatarPreset.BodyDefinition.Key;
            keys[1] = avatarPreset.AvatarCostumeAffinityDefinition.Key;
            keys[2] = avatarPreset.AvatarPersonalityDefinition.Key;
            keys[3] = avatarPreset.BeardMorphDefinition.Key;
            keys[4] = avatarPreset.MorphDefinitionsPerSlot[0].Key;
            keys[5] = avatarPreset.MorphDefinitionsPerSlot[1].Key;
            keys[6] = avatarPreset.MorphDefinitionsPerSlot[2].Key;
            keys[7] = avatarPreset.MorphDefinitionsPerSlot[3].Key;
            keys[8] = avatarPreset.FragmentDefinitionsPerSlot[0].Key;
            keys[9] = avatarPreset.FragmentDefinitionsPerSlot[1].Key;
            keys[10] = avatarPreset.FragmentDefinitionsPerSlot[2].Key;
            keys[11] = avatarPreset.FragmentDefinitionsPerSlot[3].Key;
            keys[12] = avatarPreset.FragmentDefinitionsPerSlot[4].Key;
            keys[13] = avatarPreset.FragmentDefinitionsPerSlot[5].Key;
            keys[14] = avatarPreset.ColorDefinitionsPerSlot[0].Key;
            keys[15] = avatarPreset.ColorDefinitionsPerSlot[1].Key;
            keys[16] = avatarPreset.ColorDefinitionsPerSlot[2].Key;
            keys[17] = avatarPreset.ColorDefinitionsPerSlot[3].Key;
            keys[18] = avatarPreset.ColorDefinitionsPerSlot[4].Key;
        }

        /// <summary>
        /// Copies the preset's definitions into the avatar. A null beard, morph, fragment or colour
        /// entry is replaced with the default for that slot and the preset's body. The body,
        /// affinity and personality are taken as they are. The avatar is redrawn when a depiction
        /// exists.
        /// </summary>
        private void ForceAvatarPresetTo(AvatarId avatarId, AvatarPreset avatarPreset)
        {
            Avatar avatar = avatars[avatarId.Index];
            avatar.BodyDefinition = avatarPreset.BodyDefinition;
            avatar.CostumeAffinity = avatarPreset.AvatarCostumeAffinityDefinition;
            avatar.PersonalityDefinition = avatarPreset.AvatarPersonalityDefinition;
            avatar.BeardMorph = avatarPreset.BeardMorphDefinition;
            if (avatar.BeardMorph == null)
            {
                avatar.BeardMorph = GetDefaultBeardMorph(avatar.BodyDefinition);
            }

            int morphSlotCount = 4;
            for (int index = 0; index < morphSlotCount; index++)
            {
                AvatarMorphDefinition morphDefinition = avatarPreset.MorphDefinitionsPerSlot[index];
                if (morphDefinition == null)
                {
                    morphDefinition = GetDefaultMorph(avatar.BodyDefinition, (Cyrotor.Mercury.Terrain.Avatar.DepictionMorph)index);
                }

                avatar.MorphPerSlot[index] = morphDefinition;
            }

            int fragmentSlotCount = 6;
            for (int index = 0; index < fragmentSlotCount; index++)
            {
                AvatarFragmentDefinition fragmentDefinition = avatarPreset.FragmentDefinitionsPerSlot[index];
                if (fragmentDefinition == null)
                {
                    fragmentDefinition = GetDefaultFragmentFor((AvatarFragmentSlots)index);
                }

                avatar.FragmentPerSlot[index] = fragmentDefinition;
            }

            int colorSlotCount = 5;
            for (int index = 0; index < colorSlotCount; index++)
            {
                AvatarColorDefinition colorDefinition = avatarPreset.ColorDefinitionsPerSlot[index];
                if (colorDefinition == null)
                {
                    colorDefinition = GetDefaultColorFor((AvatarColorSlots)index);
                }

                avatar.ColorPerSlot[index] = colorDefinition;
            }

            if (avatar.Depiction != null)
            {
                ApplyAvatar(avatarId.Index);
            }
        }

        /// <summary>
        /// Mutable record of one avatar's choices plus its optional depiction. The slot arrays have
        /// fixed sizes 4, 6 and 5 and are indexed by slot value.
        /// </summary>
        private class Avatar
        {
            public readonly System.String Name;

            public Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition CostumeAffinity;

            public Cyrotor.Mercury.Data.Simulation.AvatarCostumeAffinityDefinition OverrideCostumeAffinity;

            public Cyrotor.Mercury.Avatar.AvatarBodyDefinition BodyDefinition;

            public Cyrotor.Mercury.Avatar.AvatarPersonalityDefinition PersonalityDefinition;

            public Cyrotor.Mercury.Avatar.AvatarBeardMorphDefinition BeardMorph;

            public Cyrotor.Mercury.Terrain.Avatar.AvatarDepiction Depiction;

            /// <summary>
            /// Chooses between the out-game and in-game animator controllers in ApplyBody and
            /// ChangePersonality.
            /// </summary>
            public System.Boolean IsOutGameAvatar = true;

            public Cyrotor.Mercury.Avatar.AvatarMorphDefinition[] MorphPerSlot = new Cyrotor.Mercury.Avatar.AvatarMorphDefinition[4];

            public Cyrotor.Mercury.Avatar.AvatarFragmentDefinition[] FragmentPerSlot = new Cyrotor.Mercury.Avatar.AvatarFragmentDefinition[6];

            public Cyrotor.Mercury.Avatar.AvatarColorDefinition[] ColorPerSlot = new Cyrotor.Mercury.Avatar.AvatarColorDefinition[5];

            public Avatar(System.String name)
            {
                Name = name;
            }

            /// <summary>
            /// Disposes the depiction once and nulls it, so a second call does nothing.
            /// </summary>
            public void Release()
            {
                if (Depiction != null)
                {
                    Depiction.Dispose();
                    Depiction = null;
                }
            }

            /// <summary>
            /// Copies definition references slot by slot into the other avatar's own arrays, so
            /// later edits to one avatar's slots do not affect the other. Name, Depiction,
            /// OverrideCostumeAffinity and IsOutGameAvatar are not copied, so each avatar keeps its
            /// own depiction.
            /// </summary>
            public void CopyTo(Cyrotor.Mercury.Avatar.AvatarManager.Avatar other)
            {
                other.CostumeAffinity = CostumeAffinity;
                other.BodyDefinition = BodyDefinition;
                other.PersonalityDefinition = PersonalityDefinition;
                other.BeardMorph = BeardMorph;
                for (int index = 0; index < other.MorphPerSlot.Length; index++)
                {
                    other.MorphPerSlot[index] = MorphPerSlot[index];
                }

                for (int index = 0; index < other.FragmentPerSlot.Length; index++)
                {
                    other.FragmentPerSlot[index] = FragmentPerSlot[index];
                }

                for (int index = 0; index < other.ColorPerSlot.Length; index++)
                {
                    other.ColorPerSlot[index] = ColorPerSlot[index];
                }
            }

            /// <summary>
            /// The slot is the DepictionMorph value, and both accessors index MorphPerSlot with it
            /// directly.
            /// </summary>
            public Cyrotor.Mercury.Avatar.AvatarMorphDefinition GetAvatarMorphDefinition(Cyrotor.Mercury.Terrain.Avatar.DepictionMorph customisationType)
            {
                return MorphPerSlot[(int)customisationType];
            }

            public void SetAvatarMorphDefinition(Cyrotor.Mercury.Avatar.AvatarMorphDefinition value, Cyrotor.Mercury.Terrain.Avatar.DepictionMorph customisationType)
            {
                MorphPerSlot[(int)customisationType] = value;
            }
        }
    }
}
