/*
 * Shows the remaining turns of an army's forest-cutting action and builds a tooltip describing its
 * effects. Refresh reads the action info from the army, derives the turn count from the army's
 * combat strength, and writes the localized text through a shared string builder; Clear empties
 * only the tooltip.
 */
using Cyrotor.Mercury.Interop; 
using UnityEngine;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
    public class ArmyPin_CutForest : UIShowable
    {
        [SerializeField]
        private UILabel remainingTurnsLabel;
        [SerializeField]
        private UITooltip tooltip;

        public void Refresh(ref ArmyInfo armyInfo)
        {
            ref ArmyCutForestActionInfo cutForestInfo = ref armyInfo.CutForestActionInfo;
            // The turn count depends on the army's combat strength and is reused for both the
            // label and the tooltip text.
            int remainingTurns = cutForestInfo.ComputeRemainingTurns(armyInfo.CombatStrength);
            this.remainingTurnsLabel.Text = Cyrotor.Mercury.UI.Utils.FormatUtils.FormatDuration(remainingTurns, true);
            // The string builder is a shared static one, so it is cleared before the effects text
            // is appended.
            Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.Clear();
            // The current terrain is read from the local empire's tile info at the army's tile
            // index.
            Cyrotor.Mercury.UI.Utils.GameUtils.ArmyActions.LocalizeCutForestEffects(remainingTurns, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[armyInfo.TileIndex].TerrainType, cutForestInfo.DestinationTerrainType, cutForestInfo.ProductionGain, cutForestInfo.RecipientSettlement, cutForestInfo.SiegePointNet, cutForestInfo.RecipientSiege, Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder);
            this.tooltip.Message = Cyrotor.Mercury.UI.Utils.GameUtils.StringBuilder.ToString();
        }

        /// <summary>
        /// Only the tooltip is cleared; the label keeps its last text.
        /// </summary>
        public void Clear()
        {
            this.tooltip.Message = string.Empty;
        }
    }
}
