/*
 * Drives a battle-preview map pin, placing one side of the battle on the left and the other on the
 * right of a companion widget. Bind fills a held companion info struct with each side's empire
 * index and army flags. Refresh writes each side's total combat strength into that same struct and
 * passes it to the companion. The battle pins config flags set the companion's state and whether
 * the pin line shows. Bind must run before Refresh, and Unbind resets the struct to Invalid.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class BattlePreviewPin : Pin<PresentationBattlePreview>
    {
        [SerializeField]
        private UITransform pinGroup;
        [SerializeField]
        private BattlePinCompagnon battlePinCompagnon;
        [SerializeField]
        private UITransform pinLine;
        [SerializeField]
        private UIShowable pinLineShowable;

        /// <summary>
        /// Held as a field and passed by ref so Bind and Refresh both update the one struct the
        /// companion reads.
        /// </summary>
        private BattlePinCompagnonInfo battlePinCompagnonInfo = BattlePinCompagnonInfo.Invalid;

        public override bool AlwaysOnForeground => true;

        public UITransform PinGroup => pinGroup;
        public UITransform PinLine => pinLine;

        public override void Bind(PresentationBattlePreview presentationBattlePreview)
        {
            base.Bind(presentationBattlePreview);

            // Each side's empire index and flags are read here only once per binding; Refresh
            // later reuses them and adds only the strengths.
            ref BattleGroupPreview leftBattleGroupPreview = ref this.GetLeftBattleGroupPreview(out ArmyFlags leftArmyFlags);
            ref BattleGroupPreview rightBattleGroupPreview = ref this.GetRightBattleGroupPreview(out ArmyFlags rightArmyFlags);
            battlePinCompagnonInfo.LeftLeaderEmpireIndex = leftBattleGroupPreview.EmpireIndex;
            battlePinCompagnonInfo.LeftLeaderArmyFlags = leftArmyFlags;
            battlePinCompagnonInfo.RightLeaderEmpireIndex = rightBattleGroupPreview.EmpireIndex;
            battlePinCompagnonInfo.RightLeaderArmyFlags = rightArmyFlags;
            battlePinCompagnonInfo.StateUIMapper = DataUtils.UIMappers.BattlePreviewPinState;
            battlePinCompagnon.Bind(ref battlePinCompagnonInfo);
        }

        public override void Unbind()
        {
            battlePinCompagnonInfo = BattlePinCompagnonInfo.Invalid;
            battlePinCompagnon.Unbind();
            base.Unbind();
        }

        /// <summary>
        /// A pin matches a preview by its attacker and defender GUID pair rather than by reference;
        /// a null preview never matches.
        /// </summary>
        public override bool IsBoundTo(PresentationBattlePreview presentationBattlePreview)
        {
            if (presentationBattlePreview == null) 
                return false;
            return PresentationInfo.AttackerGUID == presentationBattlePreview.AttackerGUID &&
                   PresentationInfo.DefenderGUID == presentationBattlePreview.DefenderGUID;
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            // The pin's height is copied from the pin group before the first state refresh, and
            // that refresh is instant so showing starts with no visibility transition.
            UITransform.Height = PinGroup.Height;
            RefreshPinState(instant: true);
        }

        protected override void Refresh()
        {
            base.Refresh();

            // The army flags are discarded here because Bind already stored them in the info
            // struct.
            ref BattleGroupPreview leftBattleGroupPreview = ref this.GetLeftBattleGroupPreview(out _);
            ref BattleGroupPreview rightBattleGroupPreview = ref this.GetRightBattleGroupPreview(out _);

            battlePinCompagnonInfo.LeftGroupCombatStrength = GetTotalCombatStrength(ref leftBattleGroupPreview);
            battlePinCompagnonInfo.RightGroupCombatStrength = GetTotalCombatStrength(ref rightBattleGroupPreview);

            battlePinCompagnon.Refresh(ref battlePinCompagnonInfo);
            RefreshPinState();
        }

        /// <summary>
        /// Adds the side's own strength to its visible reinforcements, e.g. 10 plus reinforcements
        /// of 3 and 2 gives 15.
        /// </summary>
        private static FixedPoint GetTotalCombatStrength(ref BattleGroupPreview preview)
        {
            return preview.CombatStrength + GetReinforcementCombatStrength(ref preview);
        }

        private static FixedPoint GetReinforcementCombatStrength(ref BattleGroupPreview preview)
        {
            FixedPoint combatStrengthSum = FixedPoint.Zero;
            
            // Sum the combat strength of all the visible combatants reinforcing the battle
            int reinforcementArmyInfoIndexesCount = preview.ReinforcementArmyInfoIndexes?.Count ?? 0;
            // A null reinforcement list counts as zero entries, so the sum stays FixedPoint.Zero.
            for (int i = 0; i < reinforcementArmyInfoIndexesCount; i++)
            {
                ref ArmyInfo armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[preview.ReinforcementArmyInfoIndexes[i]];
                // An army counts only when its tile is both visible and detected; a reinforcement
                // of strength 4 on a tile failing either check adds nothing.
                if (Presentation.Presentation.PresentationVisibilityController.IsTileVisible(armyInfo.TileIndex) && Presentation.Presentation.PresentationVisibilityController.IsTileDetected(armyInfo.TileIndex))
                {
                    combatStrengthSum += armyInfo.CombatStrength;
                }
            }
            
            return combatStrengthSum;
        }
        
        private void RefreshPinState(bool instant = false)
        {
            BattlePinsConfig.Flags flags = this.GetPinsConfig<BattlePinsConfig>().ConfigFlags;
            battlePinCompagnon.RefreshPinState(flags, instant);
            // The pin line is shown only while the Line flag is set in the config flags.
            pinLineShowable.UpdateVisibility(BattlePinsConfig.ContainsFlags(flags, BattlePinsConfig.Flags.Line), instant);
        }
        
        /// <summary>
        /// The defender goes on the left only when it belongs to the local empire; in every other
        /// case, including battles with no local side, the attacker goes on the left. A missing
        /// presentation army yields flags 0.
        /// </summary>
        private ref BattleGroupPreview GetLeftBattleGroupPreview(out ArmyFlags leftArmyFlags)
        {
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            if (PresentationInfo.DefenderBattleGroupPreview.EmpireIndex == localEmpireIndex)
            {
                leftArmyFlags = PresentationInfo.DefenderPresentationArmy?.ArmyInfo.ArmyFlags ?? 0;
                return ref PresentationInfo.DefenderBattleGroupPreview;
            }
            
            leftArmyFlags = PresentationInfo.AttackerPresentationArmy?.ArmyInfo.ArmyFlags ?? 0;
            return ref PresentationInfo.AttackerBattleGroupPreview;
        }
        
        /// <summary>
        /// Uses the same defender test as the left getter, inverted, so left and right always
        /// return the two different previews.
        /// </summary>
        private ref BattleGroupPreview GetRightBattleGroupPreview(out ArmyFlags rightArmyFlags)
        {
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            if (PresentationInfo.DefenderBattleGroupPreview.EmpireIndex == localEmpireIndex)
            {
                rightArmyFlags = PresentationInfo.AttackerPresentationArmy?.ArmyInfo.ArmyFlags ?? 0;
                return ref PresentationInfo.AttackerBattleGroupPreview;
            }
            
            rightArmyFlags = PresentationInfo.DefenderPresentationArmy?.ArmyInfo.ArmyFlags ?? 0;
            return ref PresentationInfo.DefenderBattleGroupPreview;
        }
    }
}
