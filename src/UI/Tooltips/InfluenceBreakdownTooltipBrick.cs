/*
 * Fills a tooltip with an influence breakdown for a culture index. The target must provide a
 * culture index within the major empire range. The request variant depends on what else the target
 * provides: a territory index first, then a settlement GUID, and otherwise the culture alone. When
 * the result arrives, its breakdown lines are joined with newlines into one label.
 */
using System;
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
    public class InfluenceBreakdownTooltipBrick : AsyncTooltipBrick<InfluenceBreakdownAsyncOperation>
    {
        protected override bool Bind(string message, object target, object context)
        {
            if (!base.Bind(message, target, context))
            {
                return false;
            }
            ICultureIndexProvider cultureIndexProvider = target as ICultureIndexProvider;
            if (cultureIndexProvider == null)
            {
                Diagnostics.LogWarning("Expected '" + typeof(ICultureIndexProvider).Name + "' as Target");
                return false;
            }
            int cultureIndex = cultureIndexProvider.CultureIndex;
            // Valid range is [0, NumberOfMajorEmpires); any other index is logged and rejected.
            if (cultureIndex < 0 || cultureIndex >= Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires)
            {
                Diagnostics.LogWarning(string.Format("CultureIndex {0} is invalid.", cultureIndex));
                return false;
            }
            IEffectMapperService service = Services.GetService<IEffectMapperService>();
            InfluenceBreakdownAsyncOperation breakdownAsync = null;
            // A territory index takes precedence when the target also provides a settlement GUID.
            ITerritoryIndexProvider territoryIndexProvider = target as ITerritoryIndexProvider;
            if (territoryIndexProvider != null)
            {
                int territoryIndex = territoryIndexProvider.TerritoryIndex;
                // Only negative territory indices are rejected here; no upper bound is checked.
                if (territoryIndex < 0)
                {
                    Diagnostics.LogWarning("Invalid TerritoryIndex");
                    return false;
                }
                breakdownAsync = service.GetInfluenceBreakdownAsyncOperation(cultureIndex, territoryIndex);
            }
            else
            {
                ISettlementGUIDProvider settlementGUIDProvider = target as ISettlementGUIDProvider;
                if (settlementGUIDProvider != null)
                {
                    SimulationEntityGUID settlementGUID = settlementGUIDProvider.SettlementGUID;
                    // An invalid settlement GUID is logged and rejects the tooltip rather than
                    // falling back to the culture-only request.
                    if (!settlementGUID.IsValid)
                    {
                        Diagnostics.LogWarning("Invalid SettlementGuid");
                        return false;
                    }
                    breakdownAsync = service.GetInfluenceBreakdownAsyncOperation(cultureIndex, settlementGUID);
                }
                else
                {
                    breakdownAsync = service.GetInfluenceBreakdownAsyncOperation(cultureIndex);
                }
            }
            // A null operation from the service rejects the tooltip.
            if (breakdownAsync == null)
            {
                return false;
            }
            TrackAsyncOperation(breakdownAsync.UponCompletion(new Action<RequestAsyncOperation>(OnAsyncOperationCompleted)).UponException(new Action<RequestAsyncOperation, Exception>(OnAsyncOperationFailed)));
            return true;
        }

        protected override bool BindRequestedData(InfluenceBreakdownAsyncOperation request)
        {
            // The shared GameUtils builder is cleared before use because other code writes into it
            // too.
            GameUtils.StringBuilder.Clear();
            int count = request.InfluenceBreakdownRequest.PropertyBreakdownOutput.Lines.Count;
            for (int i = 0; i < count; i++)
            {
                GameUtils.StringBuilder.AppendInNewLine(request.InfluenceBreakdownRequest.PropertyBreakdownOutput.Lines[i].Line, "\n");
            }
            breakdownLabel.Text = GameUtils.StringBuilder.ToString();
            // Returns false when the breakdown produced no text, so an empty breakdown reports
            // failure.
            return GameUtils.StringBuilder.Length > 0;
        }

        [UnityEngine.SerializeField]
        private UILabel breakdownLabel;
    }
}
