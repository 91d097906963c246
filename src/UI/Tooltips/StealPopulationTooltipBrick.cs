/*
 * Builds the steal-population action tooltip for a hovered settlement from the affinity-panel and
 * game snapshots. Bind returns false until both snapshots have refreshed at least once and the
 * target supplies a settlement GUID. If the settlement isn't found, or the action fails for lack
 * of population, a missing trait or a non-planetary affinity, the label shows only the generic
 * brief key. Otherwise it lists each settlement stolen from with its amount, sums those amounts,
 * and composes the brief, the total gain and that breakdown in the builder borrowed from
 * GameUtils. Unbind resets the label to empty text.
 */
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System.Text;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
    public class StealPopulationTooltipBrick : TooltipBrick
    {
        public override void Unbind()
        {
            base.Unbind();
            this.label.Text = string.Empty;
        }

        protected override bool Bind(string message, object target, object context)
        {
            base.Bind(message, target, context);

            var affinityPanelSnapshot = Snapshots.AffinityPanelSnapshot;
            var gameSnapshot = Snapshots.GameSnapshot;
            // Both snapshots must have refreshed since start before their presentation data is
            // read; until then Bind reports nothing to show.
            if (!affinityPanelSnapshot.HasBeenRefreshedSinceStarted || !gameSnapshot.HasBeenRefreshedSinceStarted)
                return false;

            var settlementGUIDProvider = target as ISettlementGUIDProvider;
            if (settlementGUIDProvider == null)
                return false;

            // ref readonly binds a reference to the struct inside the snapshot instead of copying
            // it, and forbids writing through it.
            ref readonly FarmerAffinityInfo farmerAffinityInfo = ref affinityPanelSnapshot.PresentationData.FarmerAffinityInfo;

            // Compute i
            var i = gameSnapshot.PresentationData.GetIndexForSettlement(settlementGUIDProvider.SettlementGUID);

            // A negative i is treated as the hovered settlement not being found in the snapshot's
            // settlement tables.
            AffinityActionFailureFlags failures = farmerAffinityInfo.StealPopulation.FailureFlags;
            var settlementCount = farmerAffinityInfo.NumberOfSettlementStolenFrom;
            // Only these three failure flags, or an unknown settlement, reduce the tooltip to the
            // generic brief; any other failure flags still get the detailed text below.
            if (i < 0 || (failures & AffinityActionFailureFlags.NotEnoughPopulation) != AffinityActionFailureFlags.None || (failures & AffinityActionFailureFlags.MissingTrait) != AffinityActionFailureFlags.None || (failures & AffinityActionFailureFlags.NotPlanetaryAffinity) != AffinityActionFailureFlags.None)
            {
                this.label.Text = "%AffinitiesStealPopulationActionGenericBrief";
                return true;
            }

            // The builder comes from GameUtils rather than being owned by this brick, so it is
            // cleared before use here and again once the label has been set.
            var stringBuilder = GameUtils.StringBuilder;
            stringBuilder.Clear();

            var totalStolenPopulation = FixedPoint.Zero;
            // SettlementStolenFromGUIDs and SettlementStolenFromPopulationStolen are read as
            // parallel arrays up to NumberOfSettlementStolenFrom; e.g. with a count of 2 and
            // amounts 3 and 1, two detail lines are built and totalStolenPopulation ends at 4.
            for (int j = 0; j < settlementCount; j++)
            {
                SimulationEntityGUID settlementGUID = farmerAffinityInfo.SettlementStolenFromGUIDs[j];
                FixedPoint settlementStolenPopulation = farmerAffinityInfo.SettlementStolenFromPopulationStolen[j];

                string populationFormatted = FormatUtils.FormatPopulationCost(settlementStolenPopulation, shouldBeRed: false);

                int index = gameSnapshot.PresentationData.GetIndexForSettlement(settlementGUID);
                // Each source settlement's name is found through its own index, looked up from its
                // GUID, not through i.
                string settlementName = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[index].EntityName.ToString();

                stringBuilder.AppendInNewLine(TextUtils.Localize("%AffinitiesStealPopulationPopulationStealingDetail", populationFormatted, settlementName), "\n");
                totalStolenPopulation += settlementStolenPopulation;
            }
            // The detail lines are kept as a string so the builder can be reused for the full
            // text, with this block appended at the end.
            var populationStealingString = stringBuilder.ToString();
            stringBuilder.Clear();

            TextUtils.StartLocalize("%AffinitiesStealPopulationActionGenericBrief").Translate(stringBuilder);
            stringBuilder.AppendLine();
            stringBuilder.AppendLine();

            TextUtils.Context localizationContext;
            // settlementInfo is the hovered settlement at index i; its name is the first parameter
            // in both branches below.
            ref var settlementInfo = ref gameSnapshot.PresentationData.SettlementInfo.Data[i];

            // With at least one source settlement the text shows the total gain, then the total
            // stolen and the per-settlement lines; with none, one message names the hovered
            // settlement and the total gain.
            if (settlementCount > 0)
            {
                // The count passed to StartLocalize matches the number of AddParam calls that
                // follow it, here and in the other uses below.
                localizationContext = TextUtils.StartLocalize("%AffinitiesStealPopulationTotalPopulationGain", 2);
                localizationContext.AddParam(settlementInfo.EntityName.ToString(), shouldCapitalize: false);
                localizationContext.AddParam(FormatUtils.FormatPopulationCost(farmerAffinityInfo.TotalPopulationGain, shouldBeRed: false));
                localizationContext.Translate(stringBuilder);
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();

                localizationContext = TextUtils.StartLocalize("%AffinitiesStealPopulationPopulationStealing", 1);
                localizationContext.AddParam(FormatUtils.FormatPopulationCost(totalStolenPopulation, shouldBeRed: false), shouldCapitalize: false);
                localizationContext.Translate(stringBuilder);
                stringBuilder.AppendLine();
                stringBuilder.AppendLine(populationStealingString);
            }
            else
            {
                localizationContext = TextUtils.StartLocalize("%AffinitiesStealPopulationNoAdjacentTerritories", 2);
                localizationContext.AddParam(settlementInfo.EntityName.ToString(), shouldCapitalize: false);
                localizationContext.AddParam(FormatUtils.FormatPopulationCost(farmerAffinityInfo.TotalPopulationGain, shouldBeRed: false));
                localizationContext.Translate(stringBuilder);
            }

            this.label.Text = stringBuilder.ToString();

            // The borrowed builder is left empty for its next user.
            stringBuilder.Clear();

            return true;
        }

        [SerializeField]
        private UILabel label;
    }
}
