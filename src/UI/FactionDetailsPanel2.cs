/*
 * Shows a faction's details by binding its data onto up to three reusable child items (a trait, an
 * emblematic extension and an emblematic unit) and tracking the bound ones in currentItems. When
 * the faction is the current empire's own faction, only its era's upgrade trait is shown; for any
 * other faction, its legacy trait and emblematic extension and unit are shown. Bind always unbinds
 * an earlier faction first. The panel is ready to show only when every tracked item is bound and
 * has no async work pending. OnBeginShow then makes those items visible.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Cyrotor.Extensions;

namespace Cyrotor.Mercury.UI
{
    public class FactionDetailsPanel2 : UIPanel
    {
        /// <summary>
        /// The faction currently bound. It is null before the first Bind and after Unbind, and
        /// IsReadyForShowing refuses to show the panel while it is null.
        /// </summary>
        public FactionDefinition FactionDefinition
        {
            get;
            private set;
        }

        /// <summary>
        /// Rebinding is skipped only when both the faction and the current empire's era are
        /// unchanged. The era matters because the upgrade-trait path reads data from the faction's
        /// era.
        /// </summary>
        public void Bind(FactionDefinition factionDefinition)
        {
            int newEraIndex = Utils.GameUtils.GetCurrentEmpireInfo().EraIndex;

            if (FactionDefinition == factionDefinition && newEraIndex == eraIndex)
            {
                return;
            }

            // The old items must be hidden and removed from currentItems before new ones are
            // added, or stale samples would remain tracked and be shown again.
            if (FactionDefinition != null)
            {
                Unbind();
            }

            FactionDefinition = factionDefinition;
            eraIndex = newEraIndex;

            // The choice between the upgrade-trait path and the legacy path depends on
            // IsFactionTranscending, which matches the faction's name against the current empire's
            // faction.
            bool isFactionTranscending = IsFactionTranscending(factionDefinition);
            if (isFactionTranscending)
            {
                BindTranscendantTrait(factionDefinition);
                return;
            }

            BindLegacyTraits(factionDefinition);
        }

        /// <summary>
        /// Hides and unbinds every tracked item, then resets eraIndex to -1 and the faction to
        /// null, so a following Bind of the same faction does not take the early return.
        /// </summary>
        public void Unbind()
        {
            int count = currentItems.Count;
            for (int i = 0; i < count; i++)
            {
                FactionDetailsPanelItem item = currentItems[i];
                item.UITransform.VisibleSelf = false;
                item.Unbind();
            }
            currentItems.Clear();

            eraIndex = -1;
            FactionDefinition = null;
        }

        /// <summary>
        /// With no tracked items, the panel is ready as soon as a faction is bound. Otherwise a
        /// single item still waiting for async results keeps the whole panel hidden.
        /// </summary>
        protected override bool IsReadyForShowing()
        {
            if (FactionDefinition == null)
            {
                return false;
            }

            int count = currentItems.Count;
            for (int i = 0; i < count; i++)
            {
                FactionDetailsPanelItem item = currentItems[i];
                if (item.CanBeShown == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An item that is not ready is logged and left hidden instead of stopping the others from
        /// appearing.
        /// </summary>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            int count = currentItems.Count;
            for (int i = 0; i < count; i++)
            {
                FactionDetailsPanelItem item = currentItems[i];
                if (item.CanBeShown == false)
                {
                    Diagnostics.LogWarning("FactionDetailsPanelItem '{0}' cannot be shown?", item.gameObject.name);
                    continue;
                }

                item.UITransform.VisibleSelf = true;
            }
        }

        /// <summary>
        /// Items are added in a fixed order of trait, extension and unit, each only when its data
        /// exists. A null or empty LegacyTraits array adds no trait, and with two or more traits
        /// only the first is bound and a warning is logged.
        /// </summary>
        private void BindLegacyTraits(FactionDefinition factionDefinition)
        {
            FactionTrait[] legacyTraits = factionDefinition.LegacyTraits;
            int count = legacyTraits != null ? legacyTraits.Length : 0;
            if (count > 0)
            {
                FactionTrait legacyTrait = legacyTraits[0];
                factionTraitSample.Bind(legacyTrait);
                currentItems.Add(factionTraitSample);

                if (count > 1)
                {
                    Diagnostics.LogWarning("[TODO] Faction '{0}' has multiple Legacy Traits.", factionDefinition.Name);
                }
            }

            ExtensionDistrictDefinition emblematicExtensionDefinition = factionDefinition.EmblematicExtensionDefinition;
            if (emblematicExtensionDefinition != null)
            {
                emblematicExtensionSample.Bind(emblematicExtensionDefinition);
                currentItems.Add(emblematicExtensionSample);
            }

            UnitDefinition emblematicUnitDefinition = factionDefinition.EmblematicUnitDefinition;
            if (emblematicUnitDefinition != null)
            {
                emblematicUnitSample.Bind(emblematicUnitDefinition);
                currentItems.Add(emblematicUnitSample);
            }
        }

        /// <summary>
        /// The upgrade trait comes from the era that the faction references, not from the faction
        /// itself. Only the first upgrade trait is bound.
        /// </summary>
        private void BindTranscendantTrait(FactionDefinition factionDefinition)
        {
            EraDefinition era = factionDefinition.EraReference.GetDatatableElement<EraDefinition>();

            FactionTrait[] upgradeTraits = era.UpgradeTraits;
            int count = upgradeTraits != null ? upgradeTraits.Length : 0;
            if (count > 0)
            {
                FactionTrait upgradeTrait = upgradeTraits[0];
                factionTraitSample.Bind(upgradeTrait);
                currentItems.Add(factionTraitSample);

                if (count > 1)
                {
                    Diagnostics.LogWarning("[TODO] Faction '{0}' has multiple Upgrade Traits.", factionDefinition.Name);
                }
            }

            // The extension and unit samples are not added to currentItems on this path, so
            // neither Unbind nor OnBeginShow will touch them. They are hidden here so content left
            // over from an earlier legacy binding cannot stay visible.
            emblematicExtensionSample.UITransform.VisibleSelf = false;
            emblematicUnitSample.UITransform.VisibleSelf = false;
        }

        private bool IsFactionTranscending(FactionDefinition factionDefinition)
        {
            StaticString currentFactionDefinitionName = Utils.GameUtils.GetCurrentEmpireInfo().CurrentFactionDefinitionName;
            return factionDefinition.Name == currentFactionDefinitionName;
        }

        /// <summary>
        /// The three serialized samples are single reused instances: binding a sample again unbinds
        /// its previous content rather than creating a new item.
        /// </summary>
        [SerializeField]
        private FactionDetailsPanelItem_FactionTrait factionTraitSample;
        [SerializeField]
        private FactionDetailsPanelItem_EmblematicExtension emblematicExtensionSample;
        [SerializeField]
        private FactionDetailsPanelItem_EmblematicUnit emblematicUnitSample;

        /// <summary>
        /// The samples bound by the latest Bind, in display order. This list drives Unbind,
        /// IsReadyForShowing and OnBeginShow.
        /// </summary>
        private List<FactionDetailsPanelItem> currentItems = new List<FactionDetailsPanelItem>();
        /// <summary>
        /// Set to -1 while unbound. Otherwise it holds the current empire's era index captured at
        /// Bind.
        /// </summary>
        private int eraIndex = -1;
    }
}
