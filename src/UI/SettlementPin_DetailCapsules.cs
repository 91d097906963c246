/*
 * Shows the population and fortification capsules under a settlement pin, plus an affinity mode
 * picto and a pollution item when those optional inspector fields are assigned. The owning pin
 * calls RefreshVisibility with its config flags and calls Refresh only when that returns true.
 * Bind and Unbind forward only to the pollution item, which gets the territory index looked up
 * from the settlement's GUID. The PositionOrSizeChange event hides the inherited member and
 * forwards subscriptions to this element's UITransform.
 */
using System;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class SettlementPin_DetailCapsules : UIShowable
    {
        #region Inspector

        [SerializeField]
        private UILabel populationLabel;
        [SerializeField]
        private UILabel fortificationLabel;
        [Header("Affinity Mode (Optional)")]
        [SerializeField]
        private UIImage affinityModePicto;
        [SerializeField]
        private UITooltip affinityModeTooltip;
        [Header("Pollution (Optional)")]
        [SerializeField]
        private PollutionTerritoryItem pollutionTerritoryItem;

        #endregion

        #region Methods

        /// <summary>
        /// Handlers are attached directly to UITransform's event, so removal must use the same
        /// delegate.
        /// </summary>
        public new event Action<bool, bool> PositionOrSizeChange
        {
            add => this.UITransform.PositionOrSizeChange += value;
            remove => this.UITransform.PositionOrSizeChange -= value;
        }

        /// <summary>
        /// One overload serves city pins and one serves minor city pins; each tests its own
        /// ShowDetailCapsules flag and returns the result.
        /// </summary>
        public bool RefreshVisibility(CityPinsConfig.Flags configFlags)
        {
            bool shown = (configFlags & CityPinsConfig.Flags.ShowDetailCapsules) != 0;
            this.UpdateVisibility(shown);
            return shown;
        }

        public bool RefreshVisibility(MinorCityPinsConfig.Flags configFlags)
        {
            bool shown = (configFlags & MinorCityPinsConfig.Flags.ShowDetailCapsules) != 0;
            this.UpdateVisibility(shown);
            return shown;
        }

        public void Bind(ref Interop.SettlementInfo settlementInfo)
        {
            if (this.pollutionTerritoryItem != null)
            {
                // A null pollution item skips this lookup.
                int territoryIndex = Interop.Snapshots.GameSnapshot.PresentationData.GetTerritoryIndexForSettlement(settlementInfo.SimulationEntityGUID);
                this.pollutionTerritoryItem.Bind(ref settlementInfo, territoryIndex);
            }
        }

        public void Unbind()
        {
            if (this.pollutionTerritoryItem != null)
            {
                this.pollutionTerritoryItem.Unbind();
            }
        }

        public void Refresh(ref Interop.SettlementInfo settlementInfo)
        {
            this.populationLabel.Text = Utils.FormatUtils.FormatAmount(settlementInfo.Population);
            this.fortificationLabel.Text = Utils.FormatUtils.FormatAmount(settlementInfo.Fortification);


            // The picto is refreshed only when both the image and the tooltip are assigned.
            if (this.affinityModePicto != null && this.affinityModeTooltip != null)
            {
                this.RefreshAffinityModePicto(ref settlementInfo);
            }


            if (this.pollutionTerritoryItem != null)
            {
                // The territory index is looked up again on every refresh rather than cached from
                // Bind.
                int territoryIndex = Interop.Snapshots.GameSnapshot.PresentationData.GetTerritoryIndexForSettlement(settlementInfo.SimulationEntityGUID);
                this.pollutionTerritoryItem.Refresh(ref settlementInfo, territoryIndex);
            }
        }

        private void RefreshAffinityModePicto(ref Interop.SettlementInfo settlementInfo)
        {
            UITexture uiTexture = UITexture.None;
            Color color = Color.clear;
            string tooltip = string.Empty;

            // Only the local empire's settlements get a mode picto; for others the texture stays
            // None and the picto is hidden.
            if (settlementInfo.EmpireIndex == Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
            {
                var affinityType = Interop.AffinityActionType.None;
                UIResourceType uiResourceType = default;
                // Science is tested first, so a settlement with both focus flags shows science.
                if ((settlementInfo.CityFlags & Interop.SettlementInfo.Flags.FocusScience) != 0)
                {
                    affinityType = Interop.AffinityActionType.Science;
                    uiResourceType = UIResourceType.AffinityScience;
                    tooltip = "%SettlementPinScienceModeDescription";
                }
                else if ((settlementInfo.CityFlags & Interop.SettlementInfo.Flags.FocusIndustry) != 0)
                {
                    affinityType = Interop.AffinityActionType.Industry;
                    uiResourceType = UIResourceType.AffinityIndustry;
                    tooltip = "%SettlementPinIndustryModeDescription";
                }

                if (affinityType != Interop.AffinityActionType.None)
                {
                    // Missing mappers fall back to None and a clear color, which hides the picto
                    // below.
                    uiTexture = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(affinityType)?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
                    color = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(uiResourceType)?.Color ?? Color.clear;
                }
            }

            // Visibility requires a defined texture and a color with nonzero alpha, for example a
            // defined texture with color alpha 0 stays hidden.
            bool shown = uiTexture.IsDefined && color.a > float.Epsilon;
            // The parent transform is toggled; when hidden, the previous texture, color and
            // message are left in place.
            this.affinityModePicto.UITransform.Parent.VisibleSelf = shown;
            if (shown)
            {
                this.affinityModePicto.Texture = uiTexture;
                this.affinityModePicto.Color = color;
                this.affinityModeTooltip.Message = tooltip;
            }
        }
        #endregion
    }
}
