/*
 * Shows where an empire's access to a resource comes from. Bind takes the resource type and the
 * empire from the target and an optional other empire from the context, then asks the effect
 * mapper service for a breakdown and tracks the operation. When it completes, BindRequestedData
 * writes one section per source into the shared GameUtils.StringBuilder, in this order:
 * settlements, liege, vassals, trade with another empire, other trades and cheats. The two
 * Localize overloads each format a single source line, one for a settlement and one for a trading
 * empire.
 */
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
  using Cyrotor;
  using Cyrotor.Extensions;
  using Cyrotor.Framework;
  using Cyrotor.Framework.Localization;
  using Cyrotor.Mercury.Data.Simulation;
  using Cyrotor.Mercury.EffectMapper;
  using Cyrotor.Mercury.Interop;
  using Cyrotor.Mercury.Presentation;
  using Cyrotor.UI;
  using Cyrotor.UI.Renderers;
  using System;
  using System.Text;
  using UnityEngine;

  public class ResourceAccessBreakdownTooltipBrick : AsyncTooltipBrick<ResourceAccessBreakdownAsyncOperation>
  {
    [SerializeField]
    private UILabel accessBreakdownLabel;

    protected override bool Bind(string message, object target, object context)
    {
      // The result of base.Bind is not used.
      base.Bind(message, target, context);
      IResourceTypeProvider resourceTypeProvider = target as IResourceTypeProvider;
      IResourceDefinitionProvider resourceDefinitionProvider = target as IResourceDefinitionProvider;
      // The type comes from an IResourceTypeProvider if the target is one; otherwise it comes from
      // a resource definition's type, and failing both it is None.
      ResourceType resourceType = resourceTypeProvider != null ? resourceTypeProvider.ResourceType : resourceDefinitionProvider?.ResourceDefinition?.ResourceType ?? ResourceType.None;
      int empireIndex = (target as IEmpireIndexProvider)?.EmpireIndex ?? -1;
      // This is -1 when the context names no empire, and it is still passed to the service.
      int targetEmpireIndex = (context as IEmpireIndexProvider)?.EmpireIndex ?? -1;
      // Without a resource type or an owning empire index, nothing is requested and the tooltip is
      // not shown.
      if (resourceType == ResourceType.None || empireIndex < 0)
        return false;
      this.TrackAsyncOperation(Services.GetService<IEffectMapperService>().GetResourceAccessBreakdown(empireIndex, resourceType, targetEmpireIndex).UponCompletion(new Action<RequestAsyncOperation>(this.OnAsyncOperationCompleted)).UponException(new Action<RequestAsyncOperation, Exception>(this.OnAsyncOperationFailed)));
      return true;
    }

    protected override bool BindRequestedData(
      ResourceAccessBreakdownAsyncOperation asyncOperation)
    {
      // The builder is shared through GameUtils, so it is cleared before use; its length at the
      // end decides whether the tooltip shows.
      GameUtils.StringBuilder.Clear();
      ref ResourceAccessBreakdownEvaluation evaluation = ref asyncOperation.ResourceAccessBreakdownEvaluation;
      int settlementAccessCount = evaluation.AccessesFromSettlements.Length;
      if (settlementAccessCount > 0)
      {
        // The settlement header carries the total access amount and the number of settlements,
        // with the count given both as a number and as formatted text. Each settlement then
        // follows as a bullet line.
        LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[2];
        parameters[0] = new LocalizedStringParameter()
        {
          StringValue = FormatUtils.FormatAmount(evaluation.NumberOfAccessesFromSettlements, true)
        };
        parameters[1] = new LocalizedStringParameter()
        {
          FloatValue = (float) settlementAccessCount,
          StringValue = FormatUtils.FormatAmount(settlementAccessCount, false)
        };
        Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
        GameUtils.StringBuilder.AppendInNewLine(TextUtils.Localize("%ResourceAccessBreakdownCities", parameters), "\n");
        for (int index = 0; index < settlementAccessCount; ++index)
        {
          GameUtils.StringBuilder.AppendInNewLine("[bulletpoint]", "\n");
          GameUtils.StringBuilder.Append(this.Localize(ref evaluation.AccessesFromSettlements.Data[index]));
        }
      }
      // The liege line appears only when its value is positive, and it names the liege empire.
      if (evaluation.AccessFromLiege.Value > 0)
      {
        LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[2];
        parameters[0] = new LocalizedStringParameter()
        {
          StringValue = FormatUtils.FormatAmount(evaluation.AccessFromLiege.Value, true)
        };
        parameters[1] = new LocalizedStringParameter()
        {
          StringValue = GameUtils.GetEmpireName(evaluation.AccessFromLiege.EmpireIndex, EmpireColor.Primary, false, false)
        };
        Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
        GameUtils.StringBuilder.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize("%ResourceAccessBreakdownLiege", parameters[0].StringValue + " accesses from Liege, " + parameters[1].StringValue, parameters), "\n");
      }
      // The vassal header and its bullet lines appear only when the total from vassals is
      // positive.
      if (evaluation.NumberOfAccessesFromVassals > 0)
      {
        LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[2];
        parameters[0] = new LocalizedStringParameter()
        {
          StringValue = FormatUtils.FormatAmount(evaluation.NumberOfAccessesFromVassals, true)
        };
        Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
        string msg = parameters[0].StringValue + " accesses from Vassals:";
        GameUtils.StringBuilder.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize("%ResourceAccessBreakdownVassals", msg, parameters), "\n");
        for (int index = 0; index < evaluation.AccessesFromVassals.Length; ++index)
        {
          GameUtils.StringBuilder.AppendInNewLine("[bulletpoint]", "\n");
          GameUtils.StringBuilder.Append(this.Localize(ref evaluation.AccessesFromVassals.Data[index]));
        }
      }
      // Trade with another empire needs both a valid empire index and a positive value, and its
      // detail bullets are listed only in that case.
      if (evaluation.AccessFromTradeWithOtherEmpire.EmpireIndex >= 0 && evaluation.AccessFromTradeWithOtherEmpire.Value > 0)
      {
        string accessText = this.Localize(ref evaluation.AccessFromTradeWithOtherEmpire);
        GameUtils.StringBuilder.AppendInNewLine(accessText, "\n");
        for (int index = 0; index < evaluation.AccessesFromTradeWithOtherEmpireDetails.Length; ++index)
        {
          GameUtils.StringBuilder.AppendInNewLine("[bulletpoint]", "\n");
          GameUtils.StringBuilder.Append(this.Localize(ref evaluation.AccessesFromTradeWithOtherEmpireDetails.Data[index]));
        }
      }
      // Every other trade access gets its own plain line, without a bullet.
      for (int index = 0; index < evaluation.AccessesFromTrade.Length; ++index)
      {
        string accessText = this.Localize(ref evaluation.AccessesFromTrade.Data[index]);
        GameUtils.StringBuilder.AppendInNewLine(accessText, "\n");
      }
      // Accesses from cheats appear only as debug text.
      if (evaluation.NumberOfAccessesFromCheats > 0)
        GameUtils.StringBuilder.AppendInNewLine(TextUtils.DebugInfoText(FormatUtils.FormatAmount(evaluation.NumberOfAccessesFromCheats, true) ?? ""), "\n");
      this.accessBreakdownLabel.Text = GameUtils.StringBuilder.ToString();
      // This is false when no section produced text, for example when the empire has no access of
      // any kind.
      return GameUtils.StringBuilder.Length > 0;
    }

    /// <summary>
    /// Formats one settlement line as an amount and the settlement's name. The settlement is found
    /// by GUID in the presentation data; when it is missing, the GUID is shown as error text so
    /// that the line still appears.
    /// </summary>
    private string Localize(ref ResourceAccessBreakdownEvaluation.SettlementSource settlementSource)
    {
      int index = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((ulong) settlementSource.SettlementGuid);
      string settlementName = index >= 0 ? Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[index].EntityName.ToString() : TextUtils.ErrorText(string.Format("Settlement {0}", (object) settlementSource.SettlementGuid));
      string formatString = FormatUtils.FormatAmount(settlementSource.Value, true);
      LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[2];
      parameters[0] = new LocalizedStringParameter()
      {
        StringValue = formatString
      };
      parameters[1] = new LocalizedStringParameter()
      {
        StringValue = settlementName
      };
      Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
      return UIServiceAccessManager.LocalizationService.Localize("%BreakdownLineNoProperty", formatString + " from " + settlementName, parameters);
    }

    /// <summary>
    /// Formats one trade line as an amount and the trading empire's name, in the same two-parameter
    /// shape as the settlement line.
    /// </summary>
    private string Localize(ref ResourceAccessBreakdownEvaluation.TradeSource tradeSource)
    {
      string empireName = GameUtils.GetEmpireName(tradeSource.EmpireIndex, EmpireColor.Primary, false, false);
      string formatString = FormatUtils.FormatAmount(tradeSource.Value, true);
      LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[2];
      parameters[0] = new LocalizedStringParameter()
      {
        StringValue = formatString
      };
      parameters[1] = new LocalizedStringParameter()
      {
        StringValue = empireName
      };
      Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
      return UIServiceAccessManager.LocalizationService.Localize("%BreakdownLineNoProperty", formatString + " from " + empireName, parameters);
    }
  }
}
