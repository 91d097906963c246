/*
 * Represents one battle participant on the map. It holds a copy of its ParticipantInfo and answers
 * questions about its units (counts, deployment, reserves) that drive hovering and reinforcement
 * checks. Initialize must run first: it binds the participant to its PresentationBattle, copies
 * the info and places the entity on the participant's tile. UpdateBattleUnitInfo keeps the copied
 * unit list current. GetCursorInfo and CanShowHoveredFeedback combine battle state, the cursor
 * type and unit states to decide whether the participant reacts to the cursor.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    
    public class PresentationParticipant : PresentationEntity, IPresentationEntityFeedbackProvider
    {
        #region Fields        

        public PresentationBattle PresentationBattle;

        [NonSerialized]
        public int EmpireIndex;

        [NonSerialized]
        public ulong BattleGuid;

        [NonSerialized]
        public bool HasDeployedUnitOnTile;

        public ParticipantInfo ParticipantInfo;

        /// <summary>
        /// Vector3.zero means "not computed yet". GetPositionInformation fills it on first use and
        /// reuses it afterwards, so a real position of exactly zero would be recomputed on every
        /// call.
        /// </summary>
        private Vector3 unityPosition = Vector3.zero;

        #endregion

        #region Properties
        Transform IPresentationEntityFeedbackProvider.Transform
        {
            // Uses the inherited Transform member, or this component's own transform when that
            // member is null.
            get { return Transform ?? this.transform; }
        }

        int IPresentationEntityFeedbackProvider.RevisionIndex
        {
            get { return 0; }
        }

        /// <summary>
        /// Set from the contender in Initialize.
        /// </summary>
        public BattleGroupRoleType BattleGroupRole { get; private set; }

        /// <summary>
        /// Return that this entity has someone with its role : Attacker or Defenders are included in battle
        /// </summary>
        public bool IsIncludedInBattle { get { return this.ParticipantInfo.ParticipantRole == ParticipantRole.Attacker || this.ParticipantInfo.ParticipantRole == ParticipantRole.Defender; } }

        /// <summary>
        /// Return If participant contain at least one unit
        /// </summary>
        public bool ParticipantHasAtLeastOneUnit { get { return this.ParticipantInfo.BattleReportUnitInfos != null && this.ParticipantInfo.BattleReportUnitInfos.Length > 0; } }

        /// <summary>
        /// Feedback needs all of these: the base class allows it, the cursor controller lists this
        /// entity as hovered, at least one unit is neither deployed nor dead, and no unit is
        /// deployed on the tile.
        /// </summary>
        public override bool CanShowHoveredFeedback
        {
            get
            {
                bool isAllUnitsAreDeployedOrDeadInParticipant = this.ParticipantInfo.AreAllUnitsDeployedOrDead();
                bool canShowHoverEffet = (Presentation.PresentationCursorController.HoveredPresentationEntites.Contains(this) && !isAllUnitsAreDeployedOrDeadInParticipant);
                return base.CanShowHoveredFeedback && canShowHoverEffet && !this.HasDeployedUnitOnTile;
            }
        }

        #endregion Properties

        #region Methods  

        /// <summary>
        /// Position and hexagon centre are the same cached point, with no pawn and a zero
        /// direction.
        /// </summary>
        public void GetPositionInformation(out Vector3 pos, out Vector3 direction, out Vector3 hexagonCenter, out bool hasPawn)
        {
            if (this.unityPosition == Vector3.zero)
            {
                this.unityPosition = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(this.WorldPosition, true);
            }

            pos = this.unityPosition;
            hexagonCenter = this.unityPosition;
            hasPawn = false;
            direction = Vector3.zero;
        }

        public bool IsMoving()
        {
            return false;
        }

        /// <summary>
        /// A linear search by BattleUnitGuid. A null unit list gives false.
        /// </summary>
        public bool ContainsUnit(SimulationEntityGUID battleUnitGUID)
        {
            int unitInfoCount = this.ParticipantInfo.BattleReportUnitInfos?.Length ?? 0;
            for (int i = 0; i < unitInfoCount; i++)
            {
                if (this.ParticipantInfo.BattleReportUnitInfos[i].BattleUnitGuid == battleUnitGUID)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasAnyUndeployedUnit()
        {
            int unitInfoCount = this.ParticipantInfo.BattleReportUnitInfos?.Length ?? 0;
            for (int i = 0; i < unitInfoCount; i++)
            {
                if (this.ParticipantInfo.BattleReportUnitInfos[i].IsUndeployed)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Entries whose UnitGuid is invalid are not counted, so the result can be lower than the
        /// array length.
        /// </summary>
        public int GetNumberOfUnits()
        {
            int numberOfUnits = 0;

            int unitInfoCount = this.ParticipantInfo.BattleReportUnitInfos?.Length ?? 0;
            for (int i = 0; i < unitInfoCount; i++)
            {
                if (this.ParticipantInfo.BattleReportUnitInfos[i].UnitGuid.IsValid)
                {
                    numberOfUnits++;
                }
            }

            return numberOfUnits;
        }

        /// <summary>
        /// Counts units that are Dead or Deployed. Together with GetNumberOfUnits this gives
        /// progress such as 2 of 5 units used.
        /// </summary>
        public int GetNumberOfDeployedOrDeadUnits()
        {
            int numberOfUnits = 0;

            int unitInfoCount = this.ParticipantInfo.BattleReportUnitInfos?.Length ?? 0;
            for (int i = 0; i < unitInfoCount; i++)
            {
                // A ref avoids copying each struct entry during the check.
                ref BattleReportUnitInfo battleReportUnitInfo = ref this.ParticipantInfo.BattleReportUnitInfos[i];
                if (battleReportUnitInfo.BattleUnitState == BattleUnitState.Dead || battleReportUnitInfo.BattleUnitState == BattleUnitState.Deployed)
                {
                    numberOfUnits++;
                }
            }

            return numberOfUnits;
        }

        /// <summary>
        /// Rejects, in this order: an invalid participant GUID, no role, no units, an attacker
        /// while the battle is at or before Setup, and all units already deployed or dead. For
        /// example, a defender with one reserved unit during Setup passes, but an attacker in the
        /// same state does not.
        /// </summary>
        public bool IsValidReinforcement(PresentationBattle presentationBattle)
        {
            if (!this.ParticipantInfo.ParticipantGUID.IsValid)
            {
                return false;
            }

            if (this.ParticipantInfo.ParticipantRole == ParticipantRole.None)
            {
                return false;
            }

            if (!this.ParticipantHasAtLeastOneUnit)
            {
                return false;
            }

            if ((BattleState)presentationBattle.CurrentBattleState <= BattleState.Setup && this.ParticipantInfo.ParticipantRole == ParticipantRole.Attacker)
            {
                return false;
            }

            if (this.ParticipantInfo.AreAllUnitsDeployedOrDead())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Priority is always PriorityParticipant, and hoverable stays false unless a case below
        /// sets it. At Resolve or later, only a BattleReportCursor with reserved units makes it
        /// hoverable. Before Resolve, it is always hoverable at or before Setup; after Setup it is
        /// hoverable only with reserved units.
        /// </summary>
        public override void GetCursorInfo(out int priority, out bool hoverable)
        {
            priority = PresentationEntity.PriorityParticipant;
            hoverable = false;

            if (this.PresentationBattle == null)
            {
                return;
            }

            if (!this.PresentationBattle.IsBattleStateValidForSelection)
            {
                return;
            }

            if (!this.ParticipantHasAtLeastOneUnit)
            {
                return;
            }

            // These branches rely on BattleState values being ordered, with Setup before Resolve.
            if ((BattleState)this.PresentationBattle.CurrentBattleState >= BattleState.Resolve)
            {
                if (Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor)
                {
                    return;
                }

                if (Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor)
                {
                    hoverable = HasReservedUnits();
                }
            }
            else
            {
                if ((BattleState)this.PresentationBattle.CurrentBattleState <= BattleState.Setup)
                {
                    hoverable = true;
                    return;
                }

                hoverable = HasReservedUnits();
            }
        }

        /// <summary>
        /// Must run before the other members are used, since they read PresentationBattle and
        /// ParticipantInfo. The GameObject name carries the entity GUID and empire index so
        /// instances can be told apart.
        /// </summary>
        public void Initialize(PresentationBattle presentationBattleReport, ref ParticipantInfo participantInfo, ref PresentationBattleContender contender)
        {
            this.PresentationBattle = presentationBattleReport;
            this.BattleGuid = presentationBattleReport.BattleGuid;
            this.SimulationEntityGuid = participantInfo.ParticipantGUID;

            participantInfo.CopyTo(ref this.ParticipantInfo);

            this.EmpireIndex = contender.EmpireIndex;
            this.BattleGroupRole = contender.Role;

            this.name = string.Format("PresentationParticipant #{0} of empire #{1}", this.SimulationEntityGuid, this.EmpireIndex);

            // Places the entity on the participant's tile from the incoming info.
            this.UpdatePosition(new WorldPosition(participantInfo.TileIndex));
        }

        /// <summary>
        /// Replaces only the first entry with the same BattleUnitGuid; an unknown unit leaves the
        /// list unchanged. The unit list must not be null here.
        /// </summary>
        public void UpdateBattleUnitInfo(ref BattleReportUnitInfo unitInfo)
        {
            for (int i = 0; i < this.ParticipantInfo.BattleReportUnitInfos.Length; i++)
            {
                if (this.ParticipantInfo.BattleReportUnitInfos[i].BattleUnitGuid == unitInfo.BattleUnitGuid)
                {
                    this.ParticipantInfo.BattleReportUnitInfos[i] = unitInfo;
                    return;
                }
            }
        }

        private bool HasReservedUnits()
        {
            int unitInfoCount = this.ParticipantInfo.BattleReportUnitInfos?.Length ?? 0;
            for (int i = 0; i < unitInfoCount; i++)
            {
                // Only units in the Reserved state count; deployed, dead or undeployed units do
                // not.
                if (this.ParticipantInfo.BattleReportUnitInfos[i].BattleUnitState == BattleUnitState.Reserved)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the colours for EmpireIndex from the game snapshot, and only once
        /// PresentationBattle is set. Otherwise it returns white for all three and false.
        /// </summary>
        bool IPresentationEntityFeedbackProvider.GetEmpireColors(out UnityEngine.Color primary, out UnityEngine.Color secondary, out UnityEngine.Color tertiary)
        {
            if (Snapshots.GameSnapshot != null && Snapshots.GameSnapshot.PresentationData != null && Snapshots.GameSnapshot.PresentationData.EmpireInfo != null && this.PresentationBattle != null)
            {
                primary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.EmpireIndex].PrimaryColor;
                secondary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.EmpireIndex].SecondaryColor;
                tertiary = Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.EmpireIndex].TertiaryColor;
                return true;
            }

            primary = UnityEngine.Color.white;
            secondary = UnityEngine.Color.white;
            tertiary = UnityEngine.Color.white;
            return false;
        }
        #endregion Methods
    }
}
