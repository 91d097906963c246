/*
 * Plays the evolving sequence on one army of the local empire in stages. OnActionStart picks the
 * first allocated army of that empire, snaps the camera onto it, unhides it and notifies the UI.
 * Once WaitAtStart has elapsed and the camera has stopped focusing, OnActionUpdate applies the
 * army's leader definitions, rebuilds its mesh and fires a free event on each pawn. AnimDelay
 * seconds later it triggers the Evolving animation and notifies the UI again. OnActionStop sends
 * the UI stop notification.
 */
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using UnityEngine;
using ArmyInfoFlags = Cyrotor.Mercury.Simulation.ArmyFlags;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceActionProgress_ShowArmyEvolving : CameraSequenceActionProgress<CameraSequenceAction_ShowArmyEvolving>
    {
        public List<int> WorkingPoolIndexList = new List<int>();

        /// <summary>
        /// Index into the snapshot's ArmyInfo data of the army shown, or -1 when the local empire
        /// has no allocated army.
        /// </summary>
        public int ArmyInfoIndex;
        /// <summary>
        /// AnimLaunched and FocusFinished gate the two update phases; a run with an army sets
        /// FocusFinished first, then AnimLaunched.
        /// </summary>
        public bool AnimLaunched;
        public float AnimDelay;
        public bool FocusFinished;
        public float FocusDelay;

        Transform cameraTransform;

        /// <summary>
        /// Animator hash of "Event_00"; it is computed at each start and sent to every pawn's main
        /// sub-pawn once the focus ends.
        /// </summary>
        int evolvingEventHash;

        protected override void OnActionStart()
        {
            this.cameraTransform = Presentation.PresentationCameraSequenceController.CameraTransform;
            this.WorkingPoolIndexList.Clear();
            int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            this.ArmyInfoIndex = -1;
            ArmyInfo[] armyInfos = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data;
            for (int i = 0; i < armyInfos.Length; i++)
            {
                ArmyInfo candidateArmy = armyInfos[i];
                // Only the first matching army is kept; the loop stops there.
                if (candidateArmy.PoolAllocationIndex >= 0 && candidateArmy.EmpireIndex == empireIndex)
                {
                    this.WorkingPoolIndexList.Add(i);
                    this.ArmyInfoIndex = i;
                    break;
                }
            }
            if (this.ArmyInfoIndex < 0)
            {
                // With no army, both phase flags are set so OnActionUpdate does nothing, but the
                // UI still gets its start notification.
                this.FocusFinished = true;
                this.AnimLaunched = true;
                Services.GetService<IUIService>()?.OnArmyEvolvingSequence_Start();
                return;
            }
            ArmyInfo armyInfo = armyInfos[this.ArmyInfoIndex];
            this.FocusFinished = false;
            this.FocusDelay = this.action.WaitAtStart;

            this.AnimLaunched = false;
            // Wait between the free event and the Evolving trigger; it only starts counting after
            // the focus phase ends.
            this.AnimDelay = 0.5f;
            
            PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
            if (army != null)
            {
                // Snaps the camera to the army with 0 as the last argument, then unhides the army
                // for the Sequence flag and forces its unit to standard visuals.
                Presentation.PresentationCameraController.FocusCameraAt(army.WorldPosition, this.action.PosOnScreen, this.action.ZoomLevel, 0f);
                army.SetHiddenByFlag(false, PresentationHideFlags.Sequence);
                PresentationUnit presentationUnit = army.PresentationUnit;
                if (presentationUnit != null)
                    presentationUnit.ForceVisualStatus(PresentationVisualStatus.Standard);
            }
            this.evolvingEventHash = Animator.StringToHash("Event_00");
            Services.GetService<IUIService>()?.OnArmyEvolvingSequence_Start();
        }

        protected override void OnActionUpdate()
        {
            if (!this.FocusFinished)
            {
                // The delay keeps running during the camera focus, so this phase ends once both
                // the wait and the focus are over.
                this.FocusDelay -= Time.deltaTime;
                if (!Presentation.PresentationCameraController.IsFocusing() && this.FocusDelay <= 0f)
                {
                    this.FocusFinished = true;
                    // Reads the army info again from the snapshot instead of reusing the one from
                    // OnActionStart.
                    ArmyInfo armyInfo = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[this.ArmyInfoIndex];
                    PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
                    if (army != null)
                    {
                        if (army.PresentationUnit != null)
                        {
                            PresentationUnit presentationUnit = army.PresentationUnit;
                            presentationUnit.SetUnitDefinition(armyInfo.LeaderUnitDefinitionName);
                            presentationUnit.VisualAffinityName = armyInfo.LeaderVisualAffinityName;
                            presentationUnit.SetNavalTransportDefinition(armyInfo.NavalTransportDefinitionName);
                            bool isEngagedInBattle = armyInfo.IsEngagedInBattle;
                            bool isPillaged = (armyInfo.ArmyFlags & ArmyInfoFlags.IsPillaged) != ArmyInfoFlags.None;
                            // DoUpdateMesh runs after the unit, visual affinity and naval
                            // transport definitions are set, and takes the battle and pillage
                            // states from the same info.
                            army.DoUpdateMesh(isEngagedInBattle, isPillaged);
                            for (int j = presentationUnit.Pawns.Count - 1; j >= 0; j--)
                            {
                                presentationUnit.Pawns[j].MainSubPawn.StartFreeEvent(this.evolvingEventHash);
                            }
                        }
                    }
                }
            }
            else if (!this.AnimLaunched)
            {
                this.AnimDelay -= Time.deltaTime;
                if (this.AnimDelay <= 0f)
                {
                    // Set before the lookups, so the trigger and the UI call run once; the UI call
                    // is made even when the army or its unit is missing.
                    this.AnimLaunched = true;
                    
                    ArmyInfo armyInfo = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[this.ArmyInfoIndex];
                    PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(armyInfo.SimulationEntityGUID);
                    if (army != null)
                    {
                        if (army.PresentationUnit != null)
                        {
                            PresentationUnit presentationUnit = army.PresentationUnit;
                            for (int j = presentationUnit.Pawns.Count - 1; j >= 0; j--)
                            {
                                PresentationPawn presentationPawn = presentationUnit.Pawns[j];
                                presentationPawn.SetAnimationTrigger(AnimationVariableNames.Evolving, presentationPawn.SubPawns, presentationPawn.SubPawnCount, PawnAnimationCapability.None);
                            }
                        }
                    }
                    Services.GetService<IUIService>()?.OnArmyEvolvingSequence_AnimLaunched();
                }
            }
        }

        protected override void OnActionEnd()
        {
        }

        protected override void OnActionStop()
        {
            Services.GetService<IUIService>()?.OnArmyEvolvingSequence_Stop();
        }
    }
}
