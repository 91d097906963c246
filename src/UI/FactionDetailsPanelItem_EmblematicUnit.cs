/*
 * Shows a faction's emblematic unit: its title, portrait and tooltip, plus its strength, movement
 * points and attack range. Each Bind requests two new operations from the effect-mapper service,
 * one for unit properties and one for resource prerequisites for the local empire. Present runs
 * only once neither operation is processing. It then fills the stat labels, copies the resource
 * access info into the tooltip target, and dismisses and drops both operations. Unbind and Unload
 * cancel and drop any operation still held.
 */
using System;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class FactionDetailsPanelItem_EmblematicUnit : FactionDetailsPanelItem
    {
        public UnitDefinition UnitDefinition
        {
            get;
            private set;
        }

        /// <summary>
        /// Any previous unit is unbound first, so its tooltip is cleared and both of its operations
        /// are cancelled before the new ones replace them.
        /// </summary>
        public void Bind(UnitDefinition emblematicUnitDefinition)
        {
            if (UnitDefinition != null)
            {
                Unbind();
            }

            UnitDefinition = emblematicUnitDefinition;

            // Refresh Portrait
            {
                ConstructibleUIMapper uiMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(UnitDefinition.Name);
                // The mapper is looked up as a constructible mapper. When none exists, the raw
                // name is shown in a color tag, the portrait is hidden and no tooltip is bound.
                if (uiMapper != null)
                {
                    titleLabel.Text = uiMapper.Title;
                    constructiblePortrait.Refresh(UnitDefinition);
                    constructiblePortrait.ConstructibleTexture = uiMapper.GetImage(DataUtils.ImageSize.Small);
                    constructiblePortrait.UITransform.VisibleSelf = true;

                    tooltipTarget.Refresh(emblematicUnitDefinition);

                    StaticString technologyName = StaticString.Empty;
                    // The failure text is set only when a locking technology is found. If unlock
                    // info cannot be localized, an error naming the technology is used instead.
                    if (Cyrotor.Mercury.Interop.Snapshots.CivilizationEvolutionsScreenSnapshot.PresentationData.TryFindLockingTechnology(emblematicUnitDefinition, ref technologyName))
                    {
                        string technologyFailure = string.Empty;
                        TechnologyDefinition technologyDefinition = ((ConstructibleDefinition)emblematicUnitDefinition).Unlocker as TechnologyDefinition;
                        if (UnlockUtils.TryLocalizeUnlockInfo(technologyDefinition, out technologyFailure) == false)
                        {
                            technologyFailure = Utils.TextUtils.ErrorText("Missing Technology '" + Utils.DataUtils.GetLocalizedTitle(technologyName) + "'");
                        }
                        tooltipTarget.Failures = technologyFailure;
                    }

                    tooltip.Bind(TooltipUtils.Constructible, tooltipTarget);
                }
                else
                {
                    titleLabel.Text = "<c=FF00FF>" + UnitDefinition.Name.ToString() + "</c>";
                    constructiblePortrait.UITransform.VisibleSelf = false;
                }
            }

            // Unlike the other items, this one gets a new operation object from the service on
            // every Bind rather than restarting a stored one.
            var effectMapperService = Cyrotor.Framework.Services.GetService<Cyrotor.Mercury.EffectMapper.IEffectMapperService>();
            unitPropertiesAsyncOperation = effectMapperService.GetUnitProperties(emblematicUnitDefinition, Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
            unitPropertiesAsyncOperation
                .UponCompletion(AsyncOperation_UponCompletion)
                .UponException(AsyncOperation_UponException);

            // Resource prerequisites are evaluated for the local empire's index, read from the
            // game snapshot.
            var the_localEmpireIndex = ((Cyrotor.Mercury.Interop.Snapshot<Cyrotor.Mercury.Interop.GameSnapshot.Data>)Cyrotor.Mercury.Interop.Snapshots.GameSnapshot).PresentationData.LocalEmpireInfo.EmpireIndex;
            resourcePrerequisiteAsyncOperation = effectMapperService.GetConstructibleResourcePrerequisiteAsyncOperation(emblematicUnitDefinition, the_localEmpireIndex);
            resourcePrerequisiteAsyncOperation
                .UponCompletion(AsyncOperation_UponCompletion)
                .UponException(AsyncOperation_UponException);

            // Both operations are requested before OnBind, so the item waits until the slower of
            // the two has completed.
            OnBind();
        }

        public override void Unbind()
        {
            tooltip.Unbind(fade: true);
            tooltipTarget.Clear();

            // Each operation is cancelled and nulled independently, because Present may have
            // already dismissed and nulled both.
            if (unitPropertiesAsyncOperation != null)
            {
                unitPropertiesAsyncOperation.Cancel();
                unitPropertiesAsyncOperation = null;
            }
            if (resourcePrerequisiteAsyncOperation != null)
            {
                resourcePrerequisiteAsyncOperation.Cancel();
                resourcePrerequisiteAsyncOperation = null;
            }

            UnitDefinition = null;

            OnUnbind();
        }

        protected override void Unload()
        {
            base.Unload();

            // Release
            {
                if (unitPropertiesAsyncOperation != null)
                {
                    unitPropertiesAsyncOperation.Cancel();
                    unitPropertiesAsyncOperation = null;
                }
                if (resourcePrerequisiteAsyncOperation != null)
                {
                    resourcePrerequisiteAsyncOperation.Cancel();
                    resourcePrerequisiteAsyncOperation = null;
                }
            }
        }

        /// <summary>
        /// The item counts as pending while either operation is processing. Both must have left
        /// that state before Present runs.
        /// </summary>
        protected override bool AnyAsyncOperationStarted()
        {
            return
                (unitPropertiesAsyncOperation != null && unitPropertiesAsyncOperation.Status == Cyrotor.AsyncStatus.Processing) ||
                (resourcePrerequisiteAsyncOperation != null && resourcePrerequisiteAsyncOperation.Status == Cyrotor.AsyncStatus.Processing);
        }

        /// <summary>
        /// This method reads both operations without null checks. It relies on being called only
        /// after a Bind that created them and before Unbind or an earlier Present nulled them.
        /// </summary>
        protected override void Present()
        {
            combatStrengthLabel.Text = unitPropertiesAsyncOperation.UnitPropertiesEvaluation.BaseStrength.Format();
            // Naval units and naval transports show naval speed; every other unit type shows land
            // speed.
            movementPointsLabel.Text = UnitDefinition is Cyrotor.Mercury.Data.Simulation.NavalUnitDefinition
            || UnitDefinition is Cyrotor.Mercury.Data.Simulation.NavalTransportDefinition
            ? unitPropertiesAsyncOperation.UnitPropertiesEvaluation.NavalSpeed.Format()
            : unitPropertiesAsyncOperation.UnitPropertiesEvaluation.LandSpeed.Format();
            attachRangeLabel.Text = unitPropertiesAsyncOperation.UnitPropertiesEvaluation.AttackRange.Format();

            // The count falls back to 0 when the request or its array is null. For example, with 3
            // entries the tooltip array is resized to 3 and all three are copied; with none it is
            // resized to 0 and nothing is copied.
            int resourceAccessInfoCount = resourcePrerequisiteAsyncOperation.ResourcePrerequisiteRequest?.ResourceAccessInfo?.Length ?? 0;
            Array.Resize(ref tooltipTarget.ResourceAccessInfos, resourceAccessInfoCount);
            if (resourceAccessInfoCount > 0)
            {
                Array.Copy(resourcePrerequisiteAsyncOperation.ResourcePrerequisiteRequest.ResourceAccessInfo, tooltipTarget.ResourceAccessInfos, resourceAccessInfoCount);
            }
            tooltipTarget.ResourceAccessInfosCount = resourceAccessInfoCount;

            // Both operations are dismissed and dropped here, so a later Unbind or Unload has
            // nothing left to cancel.
            unitPropertiesAsyncOperation.Dismiss();
            unitPropertiesAsyncOperation = null;

            resourcePrerequisiteAsyncOperation.Dismiss();
            resourcePrerequisiteAsyncOperation = null;
        }

        [SerializeField]
        private ConstructibleItemPortrait constructiblePortrait;
        [SerializeField]
        private UITooltip tooltip;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel combatStrengthLabel;
        [SerializeField]
        private UILabel movementPointsLabel;
        [SerializeField]
        private UILabel attachRangeLabel;

        /// <summary>
        /// Reused across binds; it is refreshed in Bind, filled with resource info in Present, and
        /// cleared in Unbind.
        /// </summary>
        private ConstructibleItemTooltipTarget tooltipTarget = new ConstructibleItemTooltipTarget();
        private Cyrotor.Mercury.EffectMapper.UnitPropertiesAsyncOperation unitPropertiesAsyncOperation;
        private Cyrotor.Mercury.EffectMapper.ConstructibleResourcePrerequisiteAsyncOperation resourcePrerequisiteAsyncOperation;
    }
}
