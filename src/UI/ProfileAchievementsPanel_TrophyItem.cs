/*
 * Two list-item components fill their widgets from profile and avatar data. The trophy item's
 * Rebind reads a trophy's first unlock and picks one of four headers and a reward block for it, or
 * hides the item when the unlock can't be shown. RefreshCompletion then sets the progress gauge,
 * the status text and a locked style from the trophy's completion state. The preset toggle shows
 * an avatar preset's title, image and availability, and builds a tooltip that lists the preset's
 * locked items. It forwards each toggle switch to its client window as a preset index. Each
 * component clears its bound state in Unbind and gets its listeners and services in Load.
 */
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using System;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    /// <summary>
    /// One row of the achievements list. Rebind must run before RefreshCompletion for the headers
    /// and reward to match the trophy. RefreshCompletion can run again by itself to update progress
    /// and the lock style.
    /// </summary>
    public class ProfileAchievementsPanel_TrophyItem : UIComponent
    {
        /// <summary>
        /// Holds the style tags that RefreshStyles rebuilds. It is reloaded in Load and unloaded in
        /// Unload.
        /// </summary>
        [SerializeField] private StyleAdditionalTagListeners styleTagsListeners;

        [Header("Headers")]
        [SerializeField] private UITransform avatarHeader;
        [SerializeField] private UIAbstractImage avatarHeaderImage;
        [SerializeField] private UITransform archetypeHeader;
        [SerializeField] private UILabel archetypeHeaderLabel;
        [SerializeField] private UITransform biasHeader;
        [SerializeField] private UIAbstractImage biasHeaderImage;
        [SerializeField] private UITransform strengthHeader;
        [SerializeField] private UIAbstractImage strengthHeaderImage;

        [Header("Content")]
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel descriptionLabel;

        [Header("Progression")]
        [SerializeField] private UITransform progressionGaugeContainer;
        [SerializeField] private UITransform progressionGaugeFilling;
        [SerializeField] private UILabel progressionLabel;

        [Header("Reward")]
        [SerializeField] private UILabel rewardTypeLabel;
        [SerializeField] private UILabel rewardNameLabel;
        [SerializeField] private UITooltip rewardTooltip;
        [SerializeField] private SquircleBackgroundWidget rewardNameBorder;

        /// <summary>
        /// Set in Rebind and used only by the bias and strength lookups in TryBindSpecifics. Unbind
        /// sets it back to null.
        /// </summary>
        private IPersonaDatabaseService personaDatabaseService = null;
        
        private StaticString trophyName;
        /// <summary>
        /// Copy of the last validated state given to RefreshCompletion, exposed through
        /// HasBeenValidated.
        /// </summary>
        private bool hasBeenValidated = false;

        public StaticString TrophyName { get { return this.trophyName; } }
        public bool HasBeenValidated { get { return this.hasBeenValidated; } }

        /// <summary>
        /// Picks exactly one status among error, validated, in progress and not started, then
        /// applies the lock style.
        /// </summary>
        public void RefreshCompletion(ref PlayerProfile.TrophyInfo trophyInfo)
        {
            // A threshold of zero or less gives 0, so the division never runs with a zero divisor.
            // With CurrentValue 3 and Threshold 10, progress is 0.3.
            float progress = (trophyInfo.Threshold > 0)
                           ? (float)(trophyInfo.CurrentValue / trophyInfo.Threshold)
                           : 0.0f;

            // Failure flags are checked first, so a trophy that fails validation shows the flag
            // names as error text even if it is also marked validated.
            if (trophyInfo.FailureFlags != PlayerProfileService.TrophyDefinitionValidationFailureFlags.None)
            {
                this.progressionGaugeContainer.VisibleSelf = false;
                this.progressionLabel.Text = TextUtils.ErrorText(trophyInfo.FailureFlags.ToString());
            }
            else if (trophyInfo.HasBeenValidated)
            {
                this.progressionGaugeContainer.VisibleSelf = false;
                this.progressionLabel.Text = "%ProfileScreenTrophies_Completion_Validated";
            }
            else if (trophyInfo.CurrentValue > 0
                  && trophyInfo.CurrentValue < trophyInfo.Threshold)
            {
                this.progressionGaugeContainer.VisibleSelf = true;
                this.progressionGaugeFilling.RightAnchor = this.progressionGaugeFilling.RightAnchor.SetPercent(progress);
                // Both values are floored before formatting, so 3.7 of 10 is shown as 3 of 10
                // while the gauge still uses 0.37.
                string currentValue = FormatUtils.FormatAmount((FixedPoint)(float)Math.Floor(trophyInfo.CurrentValue));
                string threshold = FormatUtils.FormatAmount((FixedPoint)(float)Math.Floor(trophyInfo.Threshold), true);
                this.progressionLabel.Text = FormatUtils.FormatRatio(currentValue, threshold);
            }
            else
            {
                this.progressionGaugeContainer.VisibleSelf = false;
                this.progressionLabel.Text = "%ProfileScreenTrophies_Completion_NotStarted";
            }

            // Every trophy that is not validated gets the Locked tag, whichever status text was
            // chosen above.
            RefreshStyles(isLocked: !trophyInfo.HasBeenValidated);
            this.hasBeenValidated = trophyInfo.HasBeenValidated;
        }

        /// <summary>
        /// Binds the static parts of the row, meaning headers, reward, title and description. The
        /// item is hidden and the method returns early when the trophy has no unlock or its unlock
        /// type can't be shown.
        /// </summary>
        public void Rebind(ref PlayerProfile.TrophyInfo trophyInfo, IPersonaDatabaseService databaseService)
        {
            int unlockCount = trophyInfo.TrophyDefinition.Unlocks?.Length ?? 0;
            // A null Unlocks array counts as zero unlocks. This path returns before trophyName and
            // the database service are stored.
            if (unlockCount == 0)
            {
                Diagnostics.LogError($"[ProfileScreenAchievementsPanel] Trophy '{trophyInfo.TrophyName}' have no unlock thus will be hidden.");
                this.UITransform.VisibleSelf = false;
                return;
            }
            else if (unlockCount > 1)
            {
                Diagnostics.LogWarning($"[ProfileScreenAchievementsPanel] Multiple unlocks for the same Trophy are not supported; only the first will be displayed. (Trophy '{trophyInfo.TrophyName}' has '{unlockCount}' unlocks).");
            }

            // Both fields must be set before TryBindSpecifics: its error logs read trophyName, and
            // its bias and strength branches query personaDatabaseService.
            this.trophyName = trophyInfo.TrophyName;
            this.personaDatabaseService = databaseService;

            // Only the first unlock is used; any further unlocks were reported by the warning
            // above.
            if (!TryBindSpecifics(trophyInfo.TrophyDefinition.Unlocks[0], trophyInfo.HasBeenValidated))
            {
                this.UITransform.VisibleSelf = false;
                return;
            }

            this.UITransform.VisibleSelf = true;

            UIMapper trophyUIMapper = trophyInfo.TrophyName.GetUIMapper();
            // Without a UI mapper, the title falls back to the raw trophy name and the description
            // to error text.
            this.titleLabel.Text = trophyUIMapper?.Title ?? trophyInfo.TrophyName.ToString();
            this.descriptionLabel.Text = trophyUIMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper");
        }

        /// <summary>
        /// Hides the row and clears the reward tooltip and its data, so a pooled item carries
        /// nothing over to its next Rebind.
        /// </summary>
        public void Unbind()
        {
            this.hasBeenValidated = false;
            this.personaDatabaseService = null;
            this.trophyName = StaticString.Empty;
            this.UITransform.VisibleSelf = false;
            this.UnbindRewardTooltip();
        }

        protected override void Load()
        {
            base.Load();
            // Reloaded after base.Load and unloaded before base.Unload, so the tag listeners live
            // only while the component is loaded.
            this.styleTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.styleTagsListeners.Unload();
            base.Unload();
        }

        /// <summary>
        /// Dispatches on the unlock's runtime type, binding one header and the reward block for it.
        /// It returns false for an unknown type, an unknown slot prefix or system type, and a bias
        /// or strength key missing from the database; Rebind then hides the item.
        /// </summary>
        private bool TryBindSpecifics(PlayerProfile.TrophyUnlock trophyUnlock, bool isUnlocked)
        {
            if (trophyUnlock is PlayerProfile.TrophyUnlock_PersonaArchetype trophyUnlock_PersonaArchetype)
            {
                UIMapper archetypeUIMapper = trophyUnlock_PersonaArchetype.ArchetypeToUnlock.GetEnumUIMapper();
                // A missing mapper shows the enum value's name as error text in the header, and
                // the reward binding makes the same fallback.
                string archetypeText = archetypeUIMapper?.Title ?? TextUtils.ErrorText(trophyUnlock_PersonaArchetype.ArchetypeToUnlock.ToString());
                this.BindHeaderAsArchetype(archetypeText);
                this.BindRewardAsArchetype(trophyUnlock_PersonaArchetype.ArchetypeToUnlock, archetypeUIMapper);
                return true;
            }
            else if (trophyUnlock is PlayerProfile.TrophyUnlock_PersonaElement trophyUnlock_PersonaElement)
            {
                switch (trophyUnlock_PersonaElement.ElementPrefix)
                {
                    case PersonaManager.PersonaSlotPrefix.Bias:
                        // The element key is looked up in the persona database. A bias or strength
                        // that is not found hides the trophy instead of showing an empty reward.
                        if (this.personaDatabaseService.TryGet<PersonaBiasDefinition>(trophyUnlock_PersonaElement.ElementKey, out var personaBiasDefinition))
                        {
                            UIMapper biasUIMapper = personaBiasDefinition.Name.GetUIMapper();
                            UITexture pictoTexture = biasUIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
                            this.BindHeaderAsBias(pictoTexture);
                            this.BindRewardAsBias(personaBiasDefinition.Name, biasUIMapper);
                            return true;
                        }
                        else
                        {
                            Diagnostics.LogError($"[ProfileScreenAchievementsPanel] No PersonaBiasDefinition found for TrophyUnlock_PersonaElement '{trophyUnlock_PersonaElement.ElementPrefix}_{trophyUnlock_PersonaElement.ElementKey}' in trophy '{this.trophyName}'.");
                            return false;
                        }

                    case PersonaManager.PersonaSlotPrefix.Strength:
                        if (this.personaDatabaseService.TryGet<PersonaStrengthDefinition>(trophyUnlock_PersonaElement.ElementKey, out var PersonaStrengthDefinition))
                        {
                            UIMapper strengthUIMapper = PersonaStrengthDefinition.Name.GetUIMapper();
                            UITexture pictoTexture = strengthUIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
                            this.BindHeaderAsStrength(pictoTexture);
                            this.BindRewardAsStrength(PersonaStrengthDefinition.Name, strengthUIMapper);
                            return true;
                        }
                        else
                        {
                            Diagnostics.LogError($"[ProfileScreenAchievementsPanel] No PersonaStrengthDefinition found for TrophyUnlock_PersonaElement '{trophyUnlock_PersonaElement.ElementPrefix}_{trophyUnlock_PersonaElement.ElementKey}' in trophy '{this.trophyName}'.");
                            return false;
                        }

                    default:
                        Diagnostics.LogError($"[ProfileScreenAchievementsPanel] Unhandled TrophyUnlock_PersonaElement PersonaSlotPrefix '{trophyUnlock_PersonaElement.ElementPrefix}' in trophy '{this.trophyName}'.");
                        return false;
                }
            }
            else if (trophyUnlock is PlayerProfile.TrophyUnlock_PersonaPreset trophyUnlock_PersonaPreset)
            {
                UIMapper personaPresetUIMapper = trophyUnlock_PersonaPreset.PersonaPresetToUnlock.ElementName.GetUIMapper();
                // A validated trophy shows the preset's avatar background, and a locked one shows
                // its avatar shadow image.
                UITexture pictoTexture = personaPresetUIMapper?.GetImage(isUnlocked ? Helpers.DataUtils.ImageSize.AvatarBackground : Helpers.DataUtils.ImageSize.AvatarShadow) ?? UITexture.None;
                this.BindHeaderAsPersonaPreset(pictoTexture);
                this.BindRewardAsPersonaPreset(trophyUnlock_PersonaPreset.PersonaPresetToUnlock.ElementName, personaPresetUIMapper);
                return true;
            }
            else if (trophyUnlock is PlayerProfile.TrophyUnlock_SystemProgression trophyUnlock_SystemProgression)
            {
                UIMapper systemProgressionUIMapper = trophyUnlock_SystemProgression.SystemType.GetEnumUIMapper();
                // As in the other branches, a missing mapper falls back to no texture.
                UITexture pictoTexture = systemProgressionUIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;

                // The slot kind sets which header is shown and the reward type text. Archetype
                // slots use the text header, as there is no picto for it.
                switch (trophyUnlock_SystemProgression.SystemType)
                {
                    case PlayerProfile.PersonaSystemUnlocks.IncreaseBiasSlotCount:
                        this.BindHeaderAsBias(pictoTexture);
                        this.BindRewardAsSystemProgression(trophyUnlock_SystemProgression.SystemType, systemProgressionUIMapper, "%ProfileScreenTrophies_Type_BiasSlot");
                        break;

                    case PlayerProfile.PersonaSystemUnlocks.IncreaseStrengthSlotCount:
                        this.BindHeaderAsStrength(pictoTexture);
                        this.BindRewardAsSystemProgression(trophyUnlock_SystemProgression.SystemType, systemProgressionUIMapper, "%ProfileScreenTrophies_Type_StrengthSlot");
                        break;

                    case PlayerProfile.PersonaSystemUnlocks.IncreaseArchetypeSlotCount:
                        this.BindHeaderAsArchetype("%ProfileScreenTrophies_Type_Archetype");
                        this.BindRewardAsSystemProgression(trophyUnlock_SystemProgression.SystemType, systemProgressionUIMapper, "%ProfileScreenTrophies_Type_ArchetypeSlot");
                        break;

                    default:
                        Diagnostics.LogError($"[ProfileScreenAchievementsPanel] Unhandled TrophyUnlock_SystemProgression SystemType '{trophyUnlock_SystemProgression.SystemType}' in trophy '{this.trophyName}'.");
                        return false;
                }

                return true;
            }
            else
            {
                Diagnostics.LogError($"[ProfileScreenAchievementsPanel] Unhandled Type '{trophyUnlock.GetType().Name}' for trophy '{this.trophyName}'.");
                return false;
            }
        }


        /// <summary>
        /// Of all reward kinds, only the archetype reward turns on the name border.
        /// </summary>
        private void BindRewardAsArchetype(Data.AI.Archetype archetypeToUnlock, UIMapper archetypeUIMapper)
        {
            this.rewardTypeLabel.Text = "%ProfileScreenTrophies_Type_Archetype";
            this.rewardNameLabel.UITransform.VisibleSelf = true;

            // Error text with the enum name stands in for the title when the archetype has no
            // mapper.
            this.rewardNameLabel.Text = archetypeUIMapper != null ? archetypeUIMapper.Title : TextUtils.ErrorText(archetypeToUnlock.ToString());
            this.rewardNameBorder.enabled = true;

            this.RefreshRewardTooltipTarget(archetypeUIMapper, fallback: archetypeToUnlock.ToString());
            this.BindRewardTooltip(TooltipUtils.TitleAndDescription);
        }

        private void BindRewardAsBias(StaticString biasDefinitionName, UIMapper biasUIMapper)
        {
            this.rewardTypeLabel.Text = "%ProfileScreenTrophies_Type_Bias";
            this.rewardNameLabel.UITransform.VisibleSelf = true;

            this.rewardNameLabel.Text = biasUIMapper != null ? biasUIMapper.Title : TextUtils.ErrorText(biasDefinitionName.ToString());
            this.rewardNameBorder.enabled = false;

            this.RefreshRewardTooltipTarget(biasUIMapper, fallback: biasDefinitionName.ToString());
            this.BindRewardTooltip(TooltipUtils.TitleAndDescription);
        }

        private void BindRewardAsStrength(StaticString strengthDefinitionName, UIMapper strengthUIMapper)
        {
            this.rewardTypeLabel.Text = "%ProfileScreenTrophies_Type_Strength";
            this.rewardNameLabel.UITransform.VisibleSelf = true;

            this.rewardNameLabel.Text = strengthUIMapper != null ? strengthUIMapper.Title : TextUtils.ErrorText(strengthDefinitionName.ToString());
            this.rewardNameBorder.enabled = false;

            this.RefreshRewardTooltipTarget(strengthUIMapper, fallback: strengthDefinitionName.ToString());
            this.BindRewardTooltip(TooltipUtils.TitleAndDescription);
        }

        /// <summary>
        /// Persona presets get no reward tooltip: the shared tooltip data is cleared and the
        /// tooltip unbound.
        /// </summary>
        private void BindRewardAsPersonaPreset(StaticString personaPresetDefinitionName, UIMapper personaPresetUIMapper)
        {
            this.rewardTypeLabel.Text = "%ProfileScreenTrophies_Type_PersonaPreset";
            this.rewardNameLabel.UITransform.VisibleSelf = true;

            this.rewardNameLabel.Text = personaPresetUIMapper != null ? personaPresetUIMapper.Title : TextUtils.ErrorText(personaPresetDefinitionName.ToString());
            this.rewardNameBorder.enabled = false;

            this.UnbindRewardTooltip();
        }

        /// <summary>
        /// System progression shows only the reward type text. The name label is hidden, so the
        /// tooltip carries the title and description.
        /// </summary>
        private void BindRewardAsSystemProgression(PlayerProfile.PersonaSystemUnlocks personaSystemUnlock, UIMapper uiMapper, string rewardType)
        {
            this.rewardTypeLabel.Text = rewardType;
            this.rewardNameLabel.UITransform.VisibleSelf = false;
            this.rewardNameBorder.enabled = false;

            this.RefreshRewardTooltipTarget(uiMapper, fallback: personaSystemUnlock.ToString());
            this.BindRewardTooltip(TooltipUtils.TitleAndDescription);
        }


        /// <summary>
        /// One data object is reused for every binding and filled in place before each Bind.
        /// NonSerialized keeps it out of Unity serialization, so it is always the instance created
        /// here.
        /// </summary>
        [NonSerialized]
        private TitleAndDescription rewardTooltipTarget = new TitleAndDescription();
        /// <summary>
        /// Callers fill rewardTooltipTarget through RefreshRewardTooltipTarget before binding, so
        /// the tooltip reads current data.
        /// </summary>
        private void BindRewardTooltip(UITooltipClassDefinition tooltipClass)
        {
            this.rewardTooltip.Bind(tooltipClass, dataSource: rewardTooltipTarget);
        }

        private void UnbindRewardTooltip()
        {
            // Cleared before the tooltip is unbound, so stale reward text can't be read from it
            // later.
            this.rewardTooltipTarget.Clear();
            this.rewardTooltip.Unbind();
        }

        /// <summary>
        /// With no mapper, the title shows the fallback as error text, the description reports the
        /// missing mapper, and the debug info keeps the fallback raw.
        /// </summary>
        private void RefreshRewardTooltipTarget(UIMapper uiMapper, string fallback)
        {
            if (uiMapper != null)
            {
                this.rewardTooltipTarget.Title = uiMapper.Title;
                this.rewardTooltipTarget.Description = uiMapper.Description;
                this.rewardTooltipTarget.DebugInfo = uiMapper.Name.ToString();
            }
            else
            {
                this.rewardTooltipTarget.Title = TextUtils.ErrorText(fallback);
                this.rewardTooltipTarget.Description = TextUtils.ErrorText("Missing UIMapper");
                this.rewardTooltipTarget.DebugInfo = fallback;
            }
        }

        /// <summary>
        /// Each header binder hides the other three headers, so at most one header kind is visible
        /// per row.
        /// </summary>
        private void BindHeaderAsArchetype(string text)
        {
            this.avatarHeader.VisibleSelf = false;
            this.biasHeader.VisibleSelf = false;
            this.strengthHeader.VisibleSelf = false;

            this.archetypeHeader.VisibleSelf = true;
            this.archetypeHeaderLabel.Text = text;
        }

        private void BindHeaderAsPersonaPreset(UITexture image)
        {
            this.archetypeHeader.VisibleSelf = false;
            this.biasHeader.VisibleSelf = false;
            this.strengthHeader.VisibleSelf = false;

            // Image headers show only when the texture is defined, so an unmapped picto leaves no
            // header at all. The archetype text header is always shown.
            this.avatarHeader.VisibleSelf = image.IsDefined;
            this.avatarHeaderImage.Texture = image;
        }

        private void BindHeaderAsBias(UITexture picto)
        {
            this.avatarHeader.VisibleSelf = false;
            this.archetypeHeader.VisibleSelf = false;
            this.strengthHeader.VisibleSelf = false;

            this.biasHeader.VisibleSelf = picto.IsDefined;
            this.biasHeaderImage.Texture = picto;
        }

        private void BindHeaderAsStrength(UITexture picto)
        {
            this.avatarHeader.VisibleSelf = false;
            this.archetypeHeader.VisibleSelf = false;
            this.biasHeader.VisibleSelf = false;

            this.strengthHeader.VisibleSelf = picto.IsDefined;
            this.strengthHeaderImage.Texture = picto;
        }

        /// <summary>
        /// Tags are cleared first so a Locked tag from an earlier binding doesn't stay after the
        /// trophy is validated.
        /// </summary>
        private void RefreshStyles(bool isLocked)
        {
            this.styleTagsListeners.ClearTags();

            // Emphasize lock
            if (isLocked)
            {
                this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked);
            }

            this.styleTagsListeners.ApplyTags();
        }
    }


    /// <summary>
    /// One toggle in the avatar editor's preset list. It shows a preset's name and image, blocks
    /// interaction when the preset is unavailable and reports switches to the client by index.
    /// </summary>
    public class AvatarEditorPresetToggle : UIComponent
    {
        [SerializeField] private UIToggle toggle;
        [SerializeField] private UIImage image;
        [SerializeField] private UILabel name;
        [SerializeField] private UITooltip unlockedInformationTooltip;

        private string presetTitle;
        private IAvatarEditorWindow client;
        /// <summary>
        /// Fetched in Load and needed by GetCurrentlyLockedPresetItemsTooltipMessage.
        /// </summary>
        private Mercury.PlayerProfile.IDroppableService droppableService;

        public UIToggle Toggle => this.toggle;
        /// <summary>
        /// Stays -1 while unbound. Bind sets it to the preset's position, and it is what
        /// Toggle_OnSwitch forwards.
        /// </summary>
        public int Index { get; private set; } = -1;
        public string Title => this.presetTitle;

        /// <summary>
        /// presetTitle is set before the failure check because the locked-items tooltip message
        /// starts with it.
        /// </summary>
        public void Bind(IAvatarEditorWindow client, ref Mercury.Avatar.AvatarManager.AvailableAvatarPreset availableAvatar, int index, bool stamped)
        {
            UIMapper uiMapper = availableAvatar.AvatarPreset.Name.GetUIMapper();
            this.client = client;
            this.Index = index;

            if(uiMapper != null)
            {
                // The title is localized here, so presetTitle and Title hold display text rather
                // than a localization key.
                this.presetTitle = uiMapper.Title.Localize();
            }
            else
            {
                this.presetTitle = TextUtils.ErrorText(availableAvatar.AvatarPreset.Name.ToString());
            }

            // Hidden presets are still bound in full and only made invisible.
            bool visible = !availableAvatar.AvatarPreset.Hidden;
            this.UITransform.VisibleSelf = visible;

            if (availableAvatar.FailureFlags != Mercury.Avatar.AvailableAvatarFailureFlags.None)
            {
                this.UITransform.InteractiveSelf = false;
                // NotUnlocked is tested as a bit. When it is combined with other failures, the
                // locked-items list is shown instead of the generic failure text.
                if ((availableAvatar.FailureFlags & Mercury.Avatar.AvailableAvatarFailureFlags.NotUnlocked) != 0)
                {
                    // The File don't need to be unlocked, but you need to unlock the items in it.
                    this.unlockedInformationTooltip.Message = GetCurrentlyLockedPresetItemsTooltipMessage(availableAvatar.AvatarPreset);
                }
                else
                {
                    this.unlockedInformationTooltip.Message = availableAvatar.FailureFlags.GenerateFailures().Translate();
                }
            }
            else
            {
                this.UITransform.InteractiveSelf = true;
            }

            // An empty title hides the name label, and the label's text is left as it was.
            this.name.UITransform.VisibleSelf = !String.IsNullOrEmpty(this.presetTitle);
            if (this.name.UITransform.VisibleSelf)
            {
                this.name.Text = presetTitle;
            }

            this.image.Texture = uiMapper?.GetImage(Mercury.UI.Helpers.DataUtils.ImageSize.AvatarBackground) ?? UITexture.None;

            // Adds the preset name as a tag on the toggle's stamp. Unbind clears all stamp tags.
            if (stamped)
            {
                this.toggle.Stamp.AddTag(availableAvatar.AvatarPreset.Name);
            }
        }

        /// <summary>
        /// Clearing client makes switch events after Unbind do nothing.
        /// </summary>
        public void Unbind()
        {
            this.toggle.Stamp.ClearTags();
            this.Index = -1;
            this.client = null;
        }

        /// <summary>
        /// Builds a multi-line message from the shared GameUtils StringBuilder: the preset title, a
        /// heading line, then one line for each item the droppable service reports locked. It needs
        /// Load to have run for droppableService and Bind to have set presetTitle.
        /// </summary>
        public string GetCurrentlyLockedPresetItemsTooltipMessage(Mercury.Avatar.AvatarPreset avatarPreset)
        {
            System.Text.StringBuilder builder = GameUtils.StringBuilder;
            // The shared builder may hold earlier text, so it is cleared before use. ToString at
            // the end copies the result out before anyone else reuses it.
            builder.Clear();

            builder.Append(this.presetTitle);
            builder.AppendInNewLine("[TBD] Locked Content:", "\n");

            // Personality, beard and body each sit in slot 0. The beard is skipped when its asset
            // name is "None".
            if (droppableService.IsLocked(Mercury.Avatar.AvatarManager.AvatarSlotPrefixes.Personality, 0, avatarPreset.AvatarPersonalityDefinition.Key))
            {
                builder.AppendInNewLine(((UnityEngine.Object)avatarPreset.AvatarPersonalityDefinition).name.Localize(), "\n");
            }
            if (avatarPreset.BeardMorphDefinition.MorphAssetName != "None" && droppableService.IsLocked(Mercury.Avatar.AvatarManager.AvatarSlotPrefixes.BeardMorph, 0, avatarPreset.BeardMorphDefinition.Key))
            {
                builder.AppendInNewLine(avatarPreset.BeardMorphDefinition.MorphAssetName, "\n");
            }
            if (droppableService.IsLocked(Mercury.Avatar.AvatarManager.AvatarSlotPrefixes.Body, 0, avatarPreset.BodyDefinition.Key))
            {
                builder.AppendInNewLine(((UnityEngine.Object)avatarPreset.BodyDefinition).name, "\n");
            }
            {
                // Fragments, colors and morphs are checked per slot with the array index as slot
                // number. Empty slots are null and are skipped before the lock query.
                int length = avatarPreset.FragmentDefinitionsPerSlot.Length;
                for (int slotIndex = 0; slotIndex < length; ++slotIndex)
                {
                    var fragDef = avatarPreset.FragmentDefinitionsPerSlot[slotIndex];
                    if (fragDef != null && droppableService.IsLocked(Mercury.Avatar.AvatarManager.AvatarSlotPrefixes.Fragment, (byte)slotIndex, fragDef.Key))
                    {
                        builder.AppendInNewLine(avatarPreset.FragmentDefinitionsPerSlot[slotIndex].Name.ToString(), "\n");
                    }
                }
            }
            {
                int length = avatarPreset.ColorDefinitionsPerSlot.Length;
                for (int slotIndex = 0; slotIndex < length; ++slotIndex)
                {
                    var colorDef = avatarPreset.ColorDefinitionsPerSlot[slotIndex];
                    if (colorDef != null && droppableService.IsLocked(Mercury.Avatar.AvatarManager.AvatarSlotPrefixes.Color, (byte)slotIndex, colorDef.Key))
                    {
                        builder.AppendInNewLine(avatarPreset.ColorDefinitionsPerSlot[slotIndex].Name.ToString(), "\n");
                    }
                }
            }
            {
                int length = avatarPreset.MorphDefinitionsPerSlot.Length;
                for (int slotIndex = 0; slotIndex < length; ++slotIndex)
                {
                    var morphDef = avatarPreset.MorphDefinitionsPerSlot[slotIndex];
                    if (morphDef != null && droppableService.IsLocked(Mercury.Avatar.AvatarManager.AvatarSlotPrefixes.Morph, (byte)slotIndex, morphDef.Key))
                    {
                        builder.AppendInNewLine(avatarPreset.MorphDefinitionsPerSlot[slotIndex].Name.ToString(), "\n");
                    }
                }
            }
            return builder.ToString();
        }

        protected override void Load()
        {
            // The toggle is loaded and the service fetched before base.Load. The Switch handler is
            // attached last and removed first in Unload.
            this.toggle.LoadIfNecessary();
            this.droppableService = Cyrotor.Framework.Services.GetService < Mercury.PlayerProfile.IDroppableService>();
            base.Load();
            this.toggle.Switch += this.Toggle_OnSwitch;
        }

        protected override void Unload()
        {
            this.toggle.Switch -= this.Toggle_OnSwitch;
            base.Unload();
        }

        /// <summary>
        /// Both switch directions call ChangePreset with this item's index, and the new state is
        /// not passed on.
        /// </summary>
        private void Toggle_OnSwitch(IUIToggle toggle, bool state)
        {
            if(this.client != null)
            {
                this.client.ChangePreset(this.Index);
            }
        }
    }
}
