/*
 * Shows the detailed breakdown of one named property of an empire, settlement, unit, army or
 * siege. Bind resolves one entity GUID from the target, takes the property name from the target or
 * else the context, reads optional breakdown options, and starts an asynchronous breakdown
 * evaluation. BindRequestedData has the output fill a builder owned by this brick, and shows the
 * title and lines only when text came back. Unbind clears the lines text.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class PropertyBreakdownTooltipBrick : AsyncTooltipBrick<PropertyBreakdownAsyncOperation>
    {
        /// <summary>
        /// Owned by this instance rather than the shared GameUtils builder; reused across binds and
        /// cleared each time.
        /// </summary>
        private System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

        [SerializeField]
        private HorizontalTextSeparator propertyBreakdownTitle;

        [SerializeField]
        private UILabel propertyBreakdownLines;

        /// <inheritdoc />
        public override void Unbind()
        {
            this.propertyBreakdownLines.Text = string.Empty;
            base.Unbind();
        }

        protected override bool Bind(string message, object target, object context)
        {
            // The base result is ignored; only the checks below can fail the bind.
            base.Bind(message, target, context);

            // Providers are checked in the order empire, settlement, unit, army, siege, and each
            // match overwrites the previous one. So a target that provides both a unit and an army
            // GUID uses the army GUID, even when that GUID is invalid.
            SimulationEntityGUID employedEntityGUID = SimulationEntityGUID.Zero;

            var empireGuidProvider = target as IEmpireGUIDProvider;
            if (empireGuidProvider != null)
            {
                employedEntityGUID = empireGuidProvider.EmpireGUID;
            }

            var settlementGuidProvider = target as ISettlementGUIDProvider;
            if (settlementGuidProvider != null)
            {
                employedEntityGUID = settlementGuidProvider.SettlementGUID;
            }

            var unitGuidProvider = target as IUnitGUIDProvider;
            if (unitGuidProvider != null)
            {
                employedEntityGUID = unitGuidProvider.UnitGUID;
            }

            var armyGuidProvider = target as IArmyGUIDProvider;
            if (armyGuidProvider != null)
            {
                employedEntityGUID = armyGuidProvider.ArmyGUID;
            }

            var siegeGuidProvider = target as ISiegeGUIDProvider;
            if (siegeGuidProvider != null)
            {
                employedEntityGUID = siegeGuidProvider.SiegeGUID;
            }

            if (!employedEntityGUID.IsValid)
            {
                return false;
            }

            // A property name from the target takes precedence over the context string; a null
            // name from the provider also falls back to the context.
            string employedPropertyName = (target as IPropertyNameProvider)?.PropertyName ?? (context as string);
            if (string.IsNullOrEmpty(employedPropertyName))
            {
                return false;
            }

            var employedBreakdownOptions = BreakdownOptions.None;
            var breakdownOptionsProvider = target as IBreakdownOptionsProvider;
            if (breakdownOptionsProvider != null)
            {
                employedBreakdownOptions = breakdownOptionsProvider.Options;
            }

            var effectMapperService = Services.GetService<IEffectMapperService>();

            this.TrackAsyncOperation(effectMapperService
                    .GetPropertyBreakdownEvaluation(employedEntityGUID, employedPropertyName, employedBreakdownOptions)
                    .UponCompletion(this.OnAsyncOperationCompleted)
                    .UponException(this.OnAsyncOperationFailed));

            this.propertyBreakdownTitle.Text = "%PropertyBreakdownTitle";

            return true;
        }

        /// <inheritdoc/>
        protected override bool BindRequestedData(PropertyBreakdownAsyncOperation asyncOperation)
        {
            this.stringBuilder.Clear();
            asyncOperation.PropertyBreakdownOutput.FillOutput(this.stringBuilder);
            this.propertyBreakdownLines.Text = this.stringBuilder.ToString();
            // When the breakdown produced no text, both the title and the lines are hidden, yet
            // the method still returns true.
            var visible = !string.IsNullOrEmpty(this.propertyBreakdownLines.Text);
            this.propertyBreakdownTitle.UITransform.VisibleSelf = visible;
            this.propertyBreakdownLines.UITransform.VisibleSelf = visible;
            return true;
        }

    }
}
