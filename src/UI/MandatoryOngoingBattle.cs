/*
 * Lists the battles the local empire takes part in that are in their active phase, and on
 * activation centres the camera on the next one's defender position and opens its battle report
 * cursor. The list is rebuilt when the battle report controller signals a change to the battle
 * collection or an executed battle action. Activation cycles round-robin with a stored index.
 */
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System.Collections.Generic;
using PresentationBattleRole = Cyrotor.Mercury.Interop.BattleGroupRoleType;

namespace Cyrotor.Mercury.UI
{
    public class MandatoryOngoingBattle : Mandatory
    {
        private List<PresentationBattle> onGoingBattles = new List<PresentationBattle>();

        /// <summary>
        /// Position in onGoingBattles, advanced before use; a rebuild does not remap it, so it then
        /// points at whichever battle occupies that slot.
        /// </summary>
        private int lastSelectedEntityInfoIndex = -1;

        public override int Priority => 90;

        public override void Activate()
        {
            if (onGoingBattles.Count == 0)
            {
                Diagnostics.LogError("There is no on going battle. This action should not have been called.");
                return;
            }
            // With 2 battles and the index at -1, successive activations select 0, 1, then 0
            // again; the modulo keeps it in range if the list shrank.
            lastSelectedEntityInfoIndex += 1;
            lastSelectedEntityInfoIndex %= onGoingBattles.Count;
            PresentationBattle presentationBattle = onGoingBattles[lastSelectedEntityInfoIndex];
            Presentation.Presentation.PresentationCameraController.CenterCameraAt(presentationBattle.DefenderPosition);
            Presentation.Presentation.PresentationCursorController.ChangeToBattleReportCursor((SimulationEntityGUID)presentationBattle.BattleGuid);
        }

        protected override void RegisterSnapshot()
        {
            Presentation.Presentation.PresentationBattleReportController.BattlesCollectionChanged += Refresh;
            Presentation.Presentation.PresentationBattleReportController.BattleActionExecuted += PresentationBattleReportController_BattleReportActionExecuted;
        }

        protected override void UnregisterSnapshot()
        {
            Presentation.Presentation.PresentationBattleReportController.BattlesCollectionChanged -= Refresh;
            Presentation.Presentation.PresentationBattleReportController.BattleActionExecuted -= PresentationBattleReportController_BattleReportActionExecuted;
        }

        protected sealed override bool RefreshData()
        {
            List<PresentationBattle> battles = Presentation.Presentation.PresentationBattleReportController.Battles;
            onGoingBattles.Clear();
            int count = battles.Count;
            for (int i = 0; i < count; i++)
            {
                PresentationBattle battle = battles[i];
                PresentationBattleRole role = battle.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
                // Keeps battles with a local role whose state lies strictly between
                // WaitForBattleReportLoaded and WaitForTurnEnd in enum order, minus
                // WaitForTurnBegin.
                if (role != PresentationBattleRole.None && battle.CurrentBattleState != PresentationBattleStatus.WaitForTurnBegin && battle.CurrentBattleState > PresentationBattleStatus.WaitForBattleReportLoaded && battle.CurrentBattleState < PresentationBattleStatus.WaitForTurnEnd)
                {
                    onGoingBattles.Add(battle);
                }
            }
            return onGoingBattles.Count > 0;
        }

        private void PresentationBattleReportController_BattleReportActionExecuted(PresentationBattle presentationBattle)
        {
            // Each executed battle action re-evaluates the list, since it can move a battle's
            // state into or out of the kept range.
            Refresh();
        }
    }
}
