/*
 * Base class for the culture-panel sections. It stores the bound era index, with -1 meaning
 * unbound, and provides helpers that read that era's data from the civilization snapshot. The
 * lifecycle hooks do nothing by default for subclasses to override. A subclass that overrides Bind
 * must call base.Bind before using the Find helpers, since each one indexes EraSummariesByEraIndex
 * by EraIndex. For the current era, the star and catch-up helpers read live empire info rather
 * than the stored summary.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public abstract class EmpireScreen_CulturePanelSection : UIComponent
    {
        #region Fields
        /// <summary>
        /// Shared one-tag array applied whenever a section is styled as inactive.
        /// </summary>
        private static readonly StaticString[] InactiveStyleTags = { StyleAdditionalTagsIdentifiers.Inactive };
        private int eraIndex = -1;
        [SerializeField]
        private UIMaterialModifier sectionMaterialModifier;
        #endregion

        #region Properties
        public int EraIndex => this.eraIndex;
        /// <summary>
        /// Compared against the snapshot's current era at each read, so the result can change
        /// without a rebind.
        /// </summary>
        public bool IsPresentEra => this.eraIndex == Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex;
        #endregion

        #region Methods
        public virtual IEnumerator DoPostLoad()
        {
            yield break;
        }

        public virtual void PreUnload()
        {
        }

        public virtual IEnumerator OnPresentationStarted()
        {
            yield break;
        }

        public virtual void OnPresentationShuttingDown()
        {
        }

        public virtual void Bind(int eraIndex)
        {
            this.eraIndex = eraIndex;
        }

        public virtual void Unbind()
        {
            this.eraIndex = -1;
        }

        public virtual void Refresh()
        {
        }

        protected void SetAsActive(bool isActive)
        {
            // Active passes null to clear the extra tags. Nothing happens when no material
            // modifier is assigned.
            this.sectionMaterialModifier?.StyleController.SetAdditionalTags(isActive ? null : InactiveStyleTags, false);
        }

        protected ref EraSummaryInfo FindEraSummary()
        {
            // Returns a reference into the snapshot array, so writes through it change the
            // snapshot entry. EraIndex must be a valid index and not -1.
            return ref Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex[this.EraIndex];
        }

        protected FactionDefinition FindFactionDefinition()
        {
            ref EraSummaryInfo eraSummary = ref Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex[this.EraIndex];
            return GameUtils.GetFactionDefinition(eraSummary.FactionDefinitionName);
        }

        /// <summary>
        /// The current era reads the live empire's star data; past eras read the copy kept in their
        /// era summary.
        /// </summary>
        protected EraStarInfo[] FindEraStarInfo()
        {
            if (this.EraIndex == Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex)
            {
                return GameUtils.GetCurrentEmpireInfo().EraStarInfo.Data;
            }
            else
            {
                ref EraSummaryInfo eraSummary = ref Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex[this.EraIndex];
                return eraSummary.EraStarInfos;
            }
        }

        /// <summary>
        /// Uses the same live-versus-summary choice as FindEraStarInfo, but returns a reference to
        /// the chosen struct.
        /// </summary>
        protected ref EraStarCatchupInfo FindEraStarCatchupInfo()
        {
            if (this.EraIndex == Snapshots.CivilizationSnapshot.PresentationData.CurrentEraIndex)
            {
                return ref GameUtils.GetCurrentEmpireInfo().EraStarCatchupInfo;
            }
            else
            {
                ref EraSummaryInfo eraSummary = ref Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo.EraSummariesByEraIndex[this.EraIndex];
                return ref eraSummary.EraStarCatchupInfo;
            }
        }
        #endregion
    }
}
