/*
 * Shows a pollution-level picto for one territory of a settlement, with a territory pollution
 * tooltip. Bind and Unbind only attach or detach the tooltip's target. Refresh hides the item for
 * settlements of other empires, for zero net pollution and for settlements with no territories.
 * Otherwise it picks the picto from the territory pollution level. The tooltip target's category
 * list is created in Load, so Refresh needs Load to have run.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class PollutionTerritoryItem : UIComponent
    {
        [UnityEngine.SerializeField]
        private UIImage picto;
        [UnityEngine.SerializeField]
        private UITooltip pollutionTooltip;
        /// <summary>
        /// There is one target per item, and Refresh updates it in place.
        /// </summary>
        private TerritoryPollutionTooltipTarget pollutionTooltipTarget = new TerritoryPollutionTooltipTarget();

        /// <summary>
        /// Initializes this UIComponent.
        /// </summary>
        public void Bind(ref SettlementInfo settlementInfo, int territoryIndex)
        {
            this.pollutionTooltip.Bind(TooltipUtils.TerritoryPollution, this.pollutionTooltipTarget);
        }

        /// <summary>
        /// Clears the initialization of this UIComponent.
        /// </summary>
        public void Unbind()
        {
            this.pollutionTooltip.Unbind();
        }

        /// <summary>
        /// Update the content of this UIComponent.
        /// </summary>
        public void Refresh(ref SettlementInfo settlementInfo, int territoryIndex)
        {

            // Only the local empire's settlements show pollution.
            if (settlementInfo.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
            {
                this.UITransform.VisibleSelf = false;
                return;
            }

            ref SettlementPollutionInfo settlementPollutionInfo = ref settlementInfo.PollutionInfo;
            if (settlementPollutionInfo.PollutionNet == 0)
            {
                this.UITransform.VisibleSelf = false;
                return;
            }

            // The tooltip is updated only when this territory has valid pollution info. Otherwise
            // it keeps its earlier content, while the picto is still updated below.
            if (settlementInfo.TryGetValidTerritoryPollutionInfoIndex(territoryIndex, out int territoryPollutionInfoIndex))
            {
                ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex];
                this.pollutionTooltipTarget.TerritoryPollutionInfo = settlementInfo.PollutionInfo.TerritoryPollutionInfos[territoryPollutionInfoIndex];
                this.pollutionTooltipTarget.SimulationEntityGUID = (SimulationEntityGUID)territoryInfo.GUID;
                // The list is cleared and then refilled with the settlement's single pollution
                // category.
                this.pollutionTooltipTarget.StatusCategoriesNames.Clear();
                this.pollutionTooltipTarget.StatusCategoriesNames.Add(ref settlementPollutionInfo.PollutionCategoryName);
                this.pollutionTooltip.OnContentChanged();
            }

            // Net pollution is shared evenly across the settlement's territories. For example, 12
            // split over 3 territories gives 4 each. With no territory to share it, the item is
            // hidden.
            int territoryCount = settlementPollutionInfo.TerritoryPollutionInfos.Length;
            if (territoryCount == 0)
            {
                this.UITransform.VisibleSelf = false;
                return;
            }
            var territoryPollut = settlementPollutionInfo.PollutionNet / territoryCount;

            var pollutionSnapshot = Snapshots.PollutionSnapshot.PresentationData;
            var definitionName = pollutionSnapshot.PollutionDefinitionName;
            var worldSizeFactor = pollutionSnapshot.AtmosphereWorldSizeFactor;
            var level = GameUtils.Pollution.GetTerritoryPollutionLevel(definitionName, territoryPollut, worldSizeFactor);

            var ui = GameUtils.Pollution.GetTerritoryPollutionLevelUiMapper(pollutionSnapshot.PollutionDefinitionName, level);
            // If no UI mapper is found for the level, the picto is cleared to no texture.
            this.picto.Texture = ui?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;

            this.UITransform.VisibleSelf = true;
        }

        protected override void Load()
        {
            base.Load();

            // Created here with room for one name, which Refresh fills.
            this.pollutionTooltipTarget.StatusCategoriesNames = new ListOfStruct<StaticString>(1);
        }
    }
}
