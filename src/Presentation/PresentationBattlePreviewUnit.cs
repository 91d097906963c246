/*
 * Stands in for one unit inside a battle preview, built from a BattlePreviewUnitInfo instead of a
 * live unit. Initialize stores the owning preview and the info and places the holder.
 * CreatePresentationUnit then builds the pawns container and a PresentationUnit and applies the
 * unit, naval transport and visual affinity names from the info. The Start coroutine waits for the
 * visibility controller, subscribes to its changes and computes visibility once.
 * UpdatePawnsVisibility maps the preview's status, the local empire and tile visibility to a
 * visual status. Release and OnDestroy both free the unit and destroy the container.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationBattlePreviewUnit : PresentationUnitHolder
    {
        /// <summary>
        /// GetEnemyNeighbours returns this same list for whatever tile is passed.
        /// </summary>
        private List<PresentationUnit> workingNeighbourUnits = new List<PresentationUnit>(6);
        private BattlePreviewUnitInfo battlePreviewUnitInfo;
        private PresentationBattlePreview presentationBattlePreview;

        public int EmpireIndex { get; private set; }

        public BattlePreviewUnitInfo BattlePreviewUnitInfo
        { 
            get { return battlePreviewUnitInfo; } 
            set { battlePreviewUnitInfo = value; }
        }

        public UnitDefinition Definition { get; private set; }
        
        public override bool IsSafe()
        {
            return true;
        }

        public override void GetCursorInfo(out int priority, out bool hoverable)
        {
            priority = PresentationEntity.PriorityBattlePreviewUnit;
            // Hoverable only while a presentation unit exists and is visible; the priority is
            // fixed.
            hoverable = this.PresentationUnit != null && this.PresentationUnit.IsVisible;
        }

        public override List<PresentationUnit> GetEnemyNeighbours(WorldPosition fromTile)
        {
            return this.workingNeighbourUnits;
        }

        public override Transform GetPawnsContainer()
        {
            return this.pawnsContainer;
        }
        public override void UpdatePosition(WorldPosition newPosition)
        {
            base.UpdatePosition(newPosition);

            // We need to change parent as PresentationUnit does not uses containers
            if (pawnsContainer != null)
            {
                // SetParent keeps the world position, and the container is then snapped to this
                // holder's position.
                this.pawnsContainer.SetParent(Transform.parent, true);
                this.pawnsContainer.position = transform.position;
            }
        }

        public override void Release(PresentationEntity.ReleasePolicy policy)
        {
            if (PresentationUnit != null)
            {
                // The unit is nulled after release, so a later OnDestroy skips it.
                this.PresentationUnit.Release();
                this.PresentationUnit = null;
            }

            if (pawnsContainer != null)
            {
                Destroy(pawnsContainer.gameObject);
            }

            base.Release(policy);
        }

        public override float GetHealthRatio()
        {
            // Clamped to the 0..1 range, so a ratio of 1.3 shows as 1 and -0.2 shows as 0.
            return Mathf.Clamp01(battlePreviewUnitInfo.HealthRatio);
        }

        /// <summary>
        /// Must run before CreatePresentationUnit, which reads the stored info for the empire and
        /// definition names; the stored preview is what UpdatePawnsVisibility checks.
        /// </summary>
        public void Initialize(PresentationBattlePreview presentationBattlePreview, BattlePreviewUnitInfo battlePreviewUnitInfo)
        {
            this.EmpireIndex = battlePreviewUnitInfo.EmpireIndex;
            this.presentationBattlePreview = presentationBattlePreview;
            this.battlePreviewUnitInfo = battlePreviewUnitInfo;
            SimulationEntityGuid = (ulong)battlePreviewUnitInfo.BattleUnitGuid;
            UpdatePosition(battlePreviewUnitInfo.WorldPosition);
        }

        public override void CreatePresentationUnit()
        {
            // The container is created before the unit, which is built against this holder, and
            // the definition names are applied last.
            InstantiatePawnsContainer();
            PresentationUnit = new PresentationUnit(this, battlePreviewUnitInfo.EmpireIndex);
            UpdatePresentationUnitDefinition();
        }

        public void UpdatePresentationUnitDefinition()
        {
            if (PresentationUnit == null)
            {
                // Logs an error and leaves the unit untouched when CreatePresentationUnit has not
                // run.
                Diagnostics.LogError($"Cannot update null PresentationUnit of PresentationBattlePreviewUnit #{SimulationEntityGuid} with UnitDefinition '{battlePreviewUnitInfo.UnitDefinitionName}'.");
                return;
            }

            PresentationUnit.SetUnitDefinition(battlePreviewUnitInfo.UnitDefinitionName);
            PresentationUnit.SetNavalTransportDefinition(battlePreviewUnitInfo.UnitNavalTransportDefinitionName);
            PresentationUnit.VisualAffinityName = battlePreviewUnitInfo.VisualAffinityName;
        }

        internal void UpdatePawnsVisibility()
        {
            // Returns without changing the visual status while the unit is missing, not yet
            // loaded, or the visibility controller is absent.
            if (PresentationUnit == null || !PresentationUnit.IsLoaded || Presentation.PresentationVisibilityController == null)
            {
                return;
            }

            var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            bool isAttacker = this.EmpireIndex == localEmpireIndex;
            // Units of the local empire count as the attacker and are visible before the status
            // rules; others depend on their tile's visibility.
            bool isVisible = isAttacker || Presentation.PresentationVisibilityController.IsTileVisible(TileIndex);

            // Hidden, End, Delay, LockPreview and WaitBattleConfirmation all hide the pawns. In
            // WaitBattleDeploymentEnd, only non-local units on visible tiles show; for example, a
            // local unit there is hidden. Other statuses keep the base visibility.
            if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.Hidden
                || presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.End
                || presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.Delay)
            {
                isVisible = false;
            }
            else if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.WaitBattleDeploymentEnd)
            {
                isVisible = !isAttacker && isVisible;
            }
            else if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.LockPreview
                || presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.WaitBattleConfirmation)
            {
                isVisible = false;
            }

            PresentationVisualStatus staticVisualStatus = PresentationVisualStatus.Standard;
            // WaitBattleDeploymentEnd always uses OpponentDeployment; other statuses use
            // Deployment for the local empire and OpponentDeployment for everyone else.
            if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.WaitBattleDeploymentEnd)
            {
                staticVisualStatus = PresentationVisualStatus.OpponentDeployment;
            }
            else
            {
                if (isAttacker)
                    staticVisualStatus = PresentationVisualStatus.Deployment;
                else
                    staticVisualStatus = PresentationVisualStatus.OpponentDeployment;
            }

            // Hidden pawns get InvisibleButEnabled rather than being disabled.
            var pawnsVisibility = isVisible ? staticVisualStatus : PresentationVisualStatus.InvisibleButEnabled;
            PresentationUnit.SetVisualStatus(pawnsVisibility);
        }

        protected void OnDestroy()
        {
            if (Presentation.PresentationVisibilityController != null)
            {
                // Removes the handler that Start added.
                Presentation.PresentationVisibilityController.PresentationBattleUnitVisibilityDataChanged -= OnVisibilityDataChanged;
            }
            if (PresentationUnit != null)
            {
                this.PresentationUnit.Release();
                this.PresentationUnit = null;
            }
            if (pawnsContainer != null)
            {
                Destroy(pawnsContainer.gameObject);
            }
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Polls once per frame until the visibility controller exists.
            while (Presentation.PresentationVisibilityController == null)
            {
                yield return null;
            }

            // Subscribes only after the base Start finishes and the controller exists. OnDestroy
            // removes the handler.
            Presentation.PresentationVisibilityController.PresentationBattleUnitVisibilityDataChanged += OnVisibilityDataChanged;
            OnVisibilityDataChanged();
        }

        private void OnVisibilityDataChanged()
        {
            UpdatePawnsVisibility();
        }
    }
}
