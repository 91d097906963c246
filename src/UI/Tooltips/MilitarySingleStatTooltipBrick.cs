/*
 * Shows one computed stat of a unit or army as plain text lines in a tooltip. Bind picks an entity
 * GUID from the target, takes the stat name from the context string, and starts an asynchronous
 * property breakdown request through the effect mapper service. BindRequestedData, the async base
 * class override, then joins the finished operation's breakdown lines into the label. Unbind
 * empties the label before the base class unbinds.
 */
using System.Text;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class MilitarySingleStatTooltipBrick : AsyncTooltipBrick<PropertyBreakdownAsyncOperation>
    {
        [UnityEngine.SerializeField]
        private UILabel label;

        /// <inheritdoc/>
        public override void Unbind()
        {
            this.label.Text = string.Empty;
            base.Unbind();
        }
        protected override bool Bind(string message, object target, object context)
        {
            if (!base.Bind(message, target, context))
            {
                return false;
            }

            var targetEntityGuid = target as IUnitGUIDProvider;
            var armyEntityGuid = target as IArmyGUIDProvider;
            var unitGUID = targetEntityGuid != null ? targetEntityGuid.UnitGUID : SimulationEntityGUID.Zero;
            var armyGUID = armyEntityGuid != null ? armyEntityGuid.ArmyGUID : SimulationEntityGUID.Zero;
            // The unit GUID wins over the army GUID; e.g. a target that provides only an army
            // yields a Zero unit GUID, so the army GUID is used.
            var employedEntityGUID = unitGUID.IsValid ? unitGUID : armyGUID;
            if (!employedEntityGUID.IsValid)
            {
                Diagnostics.LogWarning("No valid EntityGuid provided.");
                return false;
            }
            if (unitGUID.IsValid && armyGUID.IsValid)
            {
                Diagnostics.LogWarning("Both Army and Unit Guids are valid. Using Unit Guid by default.");
            }

            // The stat name comes only from the context; a null, non-string or empty context fails
            // the bind, after the GUID checks.
            var statToComputeName = context as string;
            if (string.IsNullOrEmpty(statToComputeName))
            {
                return false;
            }

            var effectMapperService = Services.GetService<IEffectMapperService>();

            this.TrackAsyncOperation(effectMapperService
                    .GetPropertyBreakdownEvaluation(employedEntityGUID, statToComputeName, BreakdownOptions.None)
                    .UponCompletion(this.OnAsyncOperationCompleted)
                    .UponException(this.OnAsyncOperationFailed));

            return true;
        }

        /// <inheritdoc/>
        protected override bool BindRequestedData(PropertyBreakdownAsyncOperation asyncOperation)
        {
            // This is a shared static builder, so it is cleared first to drop any text left by
            // another user.
            Utils.GameUtils.StringBuilder.Clear();

            int lineCount = asyncOperation.PropertyBreakdownOutput.Lines.Count;
            for (int i = 0; i < lineCount; i++)
            {
                PropertyBreakdownOutput.LineData lineData = asyncOperation.PropertyBreakdownOutput.Lines[i];
                Utils.GameUtils.StringBuilder.AppendInNewLine(lineData.Line, "\n");
            }

            this.label.Text = Utils.GameUtils.StringBuilder.ToString();
            // An empty breakdown leaves the builder empty, so the brick reports no data.
            return Utils.GameUtils.StringBuilder.Length > 0;
        }

    }
}
