/*
 * Fills one culture-panel section with the faction that was chosen for a given era. It shows the
 * faction's artwork, title, quote and transcendence symbol, and for every era after era 0 it also
 * shows the gameplay affinity picto and the emblematic unit and extension portraits with their
 * tooltips. Bind reads the era summary and the faction definition through base-class helpers that
 * index by EraIndex, so base.Bind has to store the index before anything else runs. Load caches
 * the child labels and squircles that Bind and FixCornerRadiuses walk, and Unload drops them.
 * Unbind releases the three tooltips and clears both constructible targets before the base resets
 * the era index.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class EmpireScreen_CultureOverview : EmpireScreen_CulturePanelSection
    {
        #region Fields
        [SerializeField]
        private UISquircleImage background;
        [SerializeField]
        private UISquircleImage artwork;
        [SerializeField]
        private UITransform transcendanceGroup;
        /// <summary>
        /// Filled by Load from transcendanceGroup's children. It is null before Load and after
        /// Unload, and the loop in FixCornerRadiuses treats null as empty.
        /// </summary>
        private UISquircleImage[] allTranscendanceSquircles;
        [SerializeField]
        private UITransform titleGroup;
        [NonSerialized]
        private UILabel[] allTitleLabels;
        [SerializeField]
        private UILabel quoteLabel;
        [SerializeField]
        private UITransform bottomContent;
        [SerializeField]
        private UITransform gameplayAffinityGroup;
        [SerializeField]
        private UIImage affinityPicto;
        [SerializeField]
        private UITooltip affinityTooltip;
        /// <summary>
        /// Reused on every bind. BindGameplayAffinity assigns each of its properties each time,
        /// including a null EraStarInfo, so values from an earlier era are not carried over.
        /// </summary>
        private AffinityTooltipTarget affinityTooltipTarget = new AffinityTooltipTarget();
        [SerializeField]
        private ConstructibleItemPortrait extensionPortrait;
        [SerializeField]
        private UITooltip extensionTooltip;
        /// <summary>
        /// Refreshed on each bind that has an emblematic extension and cleared in Unbind.
        /// </summary>
        private ConstructibleItemTooltipTarget extensionTooltipTarget = new ConstructibleItemTooltipTarget();
        [SerializeField]
        private ConstructibleItemPortrait unitPortrait;
        [SerializeField]
        private UITooltip unitTooltip;
        private ConstructibleItemTooltipTarget unitTooltipTarget = new ConstructibleItemTooltipTarget();
        #endregion

        #region Methods
        public override void Bind(int eraIndex)
        {
            // Must run first, because FindFactionDefinition and FindEraSummary index the era
            // summaries with the index stored here.
            base.Bind(eraIndex);

            // Era 0 counts as prehistory. It gets mirrored right corners, hides the bottom content
            // and skips the affinity, unit and extension binding.
            bool isPrehistory = eraIndex == 0;
            this.FixCornerRadiuses(isPrehistory);

            FactionDefinition factionDefinition = this.FindFactionDefinition();
            // The mapper may be null. Each use below falls back: no artwork, the raw faction name
            // as the title, and error text for the quote.
            FactionUIMapper factionUIMapper = DataUtils.GetUIMapper<FactionUIMapper>(factionDefinition.Name);

            // Artwork.
            this.artwork.Texture = factionUIMapper?.GetImage(DataUtils.ImageSize.FactionCard) ?? UITexture.None;
            // Hides the artwork entirely when no texture resolved, instead of showing an empty
            // squircle.
            this.artwork.UITransform.VisibleSelf = this.artwork.TextureRef.IsDefined;

            // Transcendance symbol.
            this.transcendanceGroup.VisibleSelf = this.FindEraSummary().EraStartType == EraSummaryInfo.StartType.KickStart_Tres;

            // Faction name and quote.
            string factionTitle = (factionUIMapper != null) ? factionUIMapper.Title.Localize() : factionDefinition.Name.ToString();

            // The ?? 0 turns the loop into a no-op when Load has not yet cached the labels.
            for (int i = 0, count = allTitleLabels?.Length ?? 0; i < count; i++)
            {
                this.allTitleLabels[i].Text = factionTitle;
            }

            this.quoteLabel.Text = (factionUIMapper != null) ? "%QuoteFormat".Localize(factionUIMapper.Quote) : TextUtils.ErrorText("Missing FactionUIMapper");

            // These contents are not shown when reviewing prehistory.
            if (isPrehistory == false)
            {
                this.BindGameplayAffinity(factionDefinition);
                this.BindEmblematicUnit(factionDefinition);
                this.BindEmblematicExtension(factionDefinition);
            }

            // Set on every bind from the scenario setting alone, whatever the era.
            this.gameplayAffinityGroup.VisibleSelf = ScenarioUtils.AreAffinitiesEnabled;
            this.bottomContent.VisibleSelf = isPrehistory == false;
            
            // The overview always binds as active, which clears the inactive style tag even for
            // past eras.
            this.SetAsActive(true);
            
            // Runs last so the tagger sees the era index stored by base.Bind.
            this.RefreshStampTags();
        }

        public override void Unbind()
        {
            // Tooltips are released and targets cleared before base.Unbind resets EraIndex to -1.
            affinityTooltip.Unbind(true);
            extensionTooltip.Unbind(true);
            extensionTooltipTarget.Clear();
            unitTooltip.Unbind(true);
            unitTooltipTarget.Clear();

            base.Unbind();
        }
        protected override void Load()
        {
            base.Load();

            // Collected once per load, so label children added later are not picked up until the
            // next Load.
            this.allTitleLabels = this.titleGroup.GetComponentsInChildren<UILabel>();
            this.allTranscendanceSquircles = this.transcendanceGroup.GetComponentsInChildren<UISquircleImage>();
        }

        protected override void Unload()
        {
            this.allTranscendanceSquircles = null;
            this.allTitleLabels = null;
            base.Unload();
        }

        private void RefreshStampTags()
        {
            // Tags change only when the stamp is loaded. CultureOverview_Tagger supplies the tag.
            StampUtils.RefreshTagsIfLoaded(ref this.Stamp, CultureOverview_Tagger);
        }

        /// <summary>
        /// Returns true with the era-zero help-layer tag only when EraIndex is 0. Any other era
        /// returns false with an empty tag.
        /// </summary>
        private bool CultureOverview_Tagger(out StaticString tag)
        {
            tag = StaticString.Empty;

            if (this.EraIndex == 0)
            {
                tag = HelpLayerTags.EraZeroTag;
                return true;
            }

            return false;
        }

        /// <summary>
        /// In prehistory each right corner copies its left counterpart; otherwise the right corners
        /// are squared. For example, a background TopLeftRadius of 12 gives a TopRightRadius of 12
        /// in era 0 and 0 in era 1.
        /// </summary>
        private void FixCornerRadiuses(bool isPrehistory)
        {
            this.background.TopRightRadius = isPrehistory ? this.background.TopLeftRadius : 0f;
            this.background.BottomRightRadius = isPrehistory ? this.background.BottomLeftRadius : 0f;
            this.artwork.TopRightRadius = isPrehistory ? this.artwork.TopLeftRadius : 0f;

            for (int i = 0, count = this.allTranscendanceSquircles?.Length ?? 0; i < count; i++)
            {
                this.allTranscendanceSquircles[i].TopRightRadius = isPrehistory ? this.allTranscendanceSquircles[i].TopLeftRadius : 0f;
            }
        }
        private void BindGameplayAffinity(FactionDefinition factionDefinition)
        {
            GameplayOrientation gameplayOrientation = factionDefinition.GameplayOrientation;
            // Only the first affinity definition is used; its event effects go into the tooltip.
            FactionAffinityDefinition factionAffinityDefinition = GameUtils.GetFirstFactionAffinityDefinition(factionDefinition);
            UIMapper gameplayOrientationUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(gameplayOrientation);

            this.affinityPicto.Texture = gameplayOrientationUIMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
            // Disables the picto renderer when the orientation has no picto texture.
            this.affinityPicto.enabled = this.affinityPicto.TextureRef.IsDefined;

            // Without a mapper, the title falls back to the enum name and the description to error
            // text.
            this.affinityTooltipTarget.Title = gameplayOrientationUIMapper?.Title ?? factionDefinition.GameplayOrientation.ToString();
            this.affinityTooltipTarget.Description = gameplayOrientationUIMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper");
            this.affinityTooltipTarget.GameplayOrientation = gameplayOrientation;
            this.affinityTooltipTarget.SimulationEventEffects = factionAffinityDefinition.SimulationEventEffects;
            this.affinityTooltipTarget.DebugInfo = factionDefinition.GameplayOrientation.ToString();

            // Star info comes from the current empire even when a past era is bound.
            if (GameUtils.GetCurrentEmpireInfo().TryGetEraStarInfo(gameplayOrientation, out EraStarInfo eraStarInfo))
            {
                this.affinityTooltipTarget.EraStarInfo = eraStarInfo;
            }
            else
            {
                // Cleared explicitly so that a value from a previous bind is not kept when the
                // lookup fails.
                this.affinityTooltipTarget.EraStarInfo = null;
            }

            this.affinityTooltip.Bind(TooltipUtils.Affinity, this.affinityTooltipTarget);
        }

        private void BindEmblematicUnit(FactionDefinition factionDefinition)
        {
            UnitDefinition emblematicUnitDefinition = factionDefinition.EmblematicUnitDefinition;
            // The portrait is hidden when the faction has no emblematic unit, and then no tooltip
            // is bound.
            this.unitPortrait.UITransform.VisibleSelf = emblematicUnitDefinition != null;

            if (emblematicUnitDefinition != null)
            {
                this.unitPortrait.Refresh(emblematicUnitDefinition);

                UIMapper uiMapper = DataUtils.GetUIMapper(emblematicUnitDefinition.Name);
                this.unitPortrait.ConstructibleTexture = uiMapper?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.None;

                this.unitTooltipTarget.Refresh(emblematicUnitDefinition);
                StaticString lockerTechnologyName = StaticString.Empty;
                // lockerTechnologyName is used only to build the fallback error text below.
                bool isLocked = Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationData.TryFindLockingTechnology(emblematicUnitDefinition, out lockerTechnologyName);
                // A locked unit's portrait is made non-interactive while its tooltip stays bound.
                this.unitPortrait.UITransform.InteractiveSelf = isLocked == false;

                if (isLocked)
                {
                    string failureInfo = string.Empty;

                    // The as cast yields null for an unlocker that is not a technology. If
                    // localization fails, the error names the technology that
                    // TryFindLockingTechnology found.
                    if (UnlockUtils.TryLocalizeUnlockInfo(emblematicUnitDefinition.Unlocker as TechnologyDefinition, out failureInfo) == false)
                    {
                        failureInfo = TextUtils.ErrorText($"Missing Technology '{DataUtils.GetLocalizedTitle(lockerTechnologyName)}'");
                    }

                    this.unitTooltipTarget.Failures = failureInfo;
                }

                // Bound whether or not the unit is locked; Failures is set only in the locked
                // case.
                this.unitTooltip.Bind(TooltipUtils.Constructible, this.unitTooltipTarget);
            }
        }

        /// <summary>
        /// Follows the same steps as BindEmblematicUnit, using the faction's emblematic extension
        /// district, its own portrait and its own tooltip.
        /// </summary>
        private void BindEmblematicExtension(FactionDefinition factionDefinition)
        {
            ExtensionDistrictDefinition extensionDistrictDefinition = factionDefinition.EmblematicExtensionDefinition;
            this.extensionPortrait.UITransform.VisibleSelf = extensionDistrictDefinition != null;

            if (extensionDistrictDefinition != null)
            {
                this.extensionPortrait.Refresh(extensionDistrictDefinition);

                UIMapper uiMapper = DataUtils.GetUIMapper(extensionDistrictDefinition.Name);
                this.extensionPortrait.ConstructibleTexture = uiMapper?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.None;

                this.extensionTooltipTarget.Refresh(extensionDistrictDefinition);
                StaticString lockerTechnologyName = StaticString.Empty;
                bool isLocked = Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationData.TryFindLockingTechnology(extensionDistrictDefinition, out lockerTechnologyName);
                this.extensionPortrait.UITransform.InteractiveSelf = isLocked == false;

                if (isLocked)
                {
                    string failureInfo = string.Empty;

                    if (UnlockUtils.TryLocalizeUnlockInfo(extensionDistrictDefinition.Unlocker as TechnologyDefinition, out failureInfo) == false)
                    {
                        failureInfo = TextUtils.ErrorText($"Missing Technology '{DataUtils.GetLocalizedTitle(lockerTechnologyName)}'");
                    }

                    this.extensionTooltipTarget.Failures = failureInfo;
                }

                this.extensionTooltip.Bind(TooltipUtils.Constructible, this.extensionTooltipTarget);
            }
        }
        #endregion
    }
}
