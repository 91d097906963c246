/*
 * Breaks down the yields a district would produce on a tile, using data fetched asynchronously.
 * Bind collects the settlement GUID, tile index and constructible definition name from whichever
 * provider interfaces the target implements. It rejects the target if any is missing, and
 * otherwise requests the evaluation from the effect mapper service. BindRequestedData builds four
 * labels in the shared GameUtils string builder, clearing it before each: exploitation gains from
 * three sources, then district, settlement and empire gains. Each source adds a gains line and a
 * negatively colored remainder line. A label with empty text is hidden, and the brick is visible
 * if any label is.
 */
using System.Text;

using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

using UnityEngine;


namespace Cyrotor.Mercury.UI.Tooltips
{
    public class DistrictPlacementBreakdownTooltipBrick : AsyncTooltipBrick<Mercury.Presentation.DistrictPlacementBreakdownAsyncOperation>
    {
        [SerializeField] UILabel exploitationsBonuses = null;
        [SerializeField] UILabel districtBonuses = null;
        [SerializeField] UILabel settlementBonuses = null;
        [SerializeField] UILabel empireBonuses = null;

        protected override bool Bind(string message, object target, object context)
        {
            if (base.Bind(message, target, context) == false)
                return false;

            // The defaults are invalid values, so a target that lacks one of the interfaces fails
            // the check below.
            SimulationEntityGUID settlementGuid = SimulationEntityGUID.Zero;
            int tileIndex = -1;
            StaticString definitionName = StaticString.Empty;

            if (target is ISettlementGUIDProvider settlementGuidProvider)
                settlementGuid = settlementGuidProvider.SettlementGUID;

            if (target is ITileIndexProvider tileIndexProvider)
                tileIndex = tileIndexProvider.TileIndex;

            if (target is IConstructibleDefinitionNameProvider definitionNameProvider)
                definitionName = definitionNameProvider.ConstructibleDefinitionName;

            // All three values are required; otherwise a warning names the values found and the
            // brick is hidden.
            if (settlementGuid.IsValid == false || tileIndex < 0 || StaticString.IsNullOrEmpty(definitionName))
            {
                Diagnostics.LogWarning($"Invalid Target ({settlementGuid}, {tileIndex}, {definitionName})");
                return false;
            }

            var effectMapperService = Services.GetService<IEffectMapperService>();
            this.TrackAsyncOperation(effectMapperService.GetDistrictPlacementBreakdownEvaluation(settlementGuid, tileIndex, definitionName)
                .UponCompletion(OnAsyncOperationCompleted)
                .UponException(OnAsyncOperationFailed));

            return true;
        }

        protected override bool BindRequestedData(Mercury.Presentation.DistrictPlacementBreakdownAsyncOperation asyncOperation)
        {
            var request = asyncOperation.DistrictPlacementBreakdownRequest;
            bool isVisible = false;
            // The builder is shared, so it is cleared before each label. RefreshLabel copies its
            // text out before the next clear.
            Utils.GameUtils.StringBuilder.Clear();
            AppendBonusMalusLines(Utils.GameUtils.StringBuilder, ref request.ExploitationGain, "%DistrictPlacementBreakdownTooltipBrickExploitationGains", "from exploitations");
            AppendBonusMalusLines(Utils.GameUtils.StringBuilder, ref request.SynergieOnDistrictGain, "%DistrictPlacementBreakdownTooltipBrickSynergyOnDistrictGains", "from synergies on District");
            AppendBonusMalusLines(Utils.GameUtils.StringBuilder, ref request.SynergieOnNeighbourGain, "%DistrictPlacementBreakdownTooltipBrickSynergyOnNeighboursGains", "from synergies on adjacent exploitations");
            isVisible |= RefreshLabel(Utils.GameUtils.StringBuilder, this.exploitationsBonuses);

            Utils.GameUtils.StringBuilder.Clear();
            AppendBonusMalusLines(Utils.GameUtils.StringBuilder, ref request.DistrictGain, "%DistrictPlacementBreakdownTooltipBrickDistrictGains", "from District");
            isVisible |= RefreshLabel(Utils.GameUtils.StringBuilder, this.districtBonuses);

            Utils.GameUtils.StringBuilder.Clear();
            AppendBonusMalusLines(Utils.GameUtils.StringBuilder, ref request.SettlementGain, "%DistrictPlacementBreakdownTooltipBrickSettlementGains", "from Infrastructures");
            isVisible |= RefreshLabel(Utils.GameUtils.StringBuilder, this.settlementBonuses);

            Utils.GameUtils.StringBuilder.Clear();
            AppendBonusMalusLines(Utils.GameUtils.StringBuilder, ref request.EmpireGain, "%DistrictPlacementBreakdownTooltipBrickEmpireGains", "from Empire");
            isVisible |= RefreshLabel(Utils.GameUtils.StringBuilder, this.empireBonuses);

            return isVisible;
        }

        /// <summary>
        /// Scratch builder for one resource summary. FormatFimsInfo clears it on each call and
        /// returns its contents as a string.
        /// </summary>
        static private StringBuilder fimsInfoFormatStringBuilder = new StringBuilder();

        /// <summary>
        /// Appends up to two localized lines: the filtered copy of the info, and whatever the
        /// filter removed, colored as negative. Example: if the info holds Food 3 and Money -2 and
        /// the filter keeps only Food 3, subtracting it leaves Money -2 for the second line. Empty
        /// info appends nothing.
        /// </summary>
        static void AppendBonusMalusLines(StringBuilder stringBuilder, ref FimsInfo fimsInfo, string localizationKey, string defaultSuffix)
        {
            if (fimsInfo.IsEmpty)
                return;

            // Reuses a one-element parameter array, whose string slot is overwritten for each line
            // before localization.
            var parameters = Utils.TextUtils.LocalizationParametersByLength[1];
            Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);

            var bonuses = fimsInfo;
            bonuses.FilterGains();
            if (bonuses.IsEmpty == false)
            {
                parameters[0].StringValue = FormatFimsInfo(ref bonuses);
                // The second argument joins the formatted amounts with defaultSuffix.
                stringBuilder.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize(localizationKey,
                                              (parameters[0].StringValue + " " + defaultSuffix), parameters), "\n");
            }

            var malus = fimsInfo;
            malus.Subtract(ref bonuses);
            if (malus.IsEmpty == false)
            {
                parameters[0].StringValue = Utils.TextUtils.ColorizeText(FormatFimsInfo(ref malus), Mercury.UI.Helpers.TextUtils.NegativeBColorHexa);
                stringBuilder.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize(localizationKey,
                                              (parameters[0].StringValue + " " + defaultSuffix), parameters), "\n");
            }
        }

        /// <summary>
        /// Lists the nonzero resources in a fixed order: Food, Industry, Money, Science,
        /// PublicOrder, Influence, Faith. Each appears as a signed amount followed by its colored
        /// symbol, separated by spaces.
        /// </summary>
        static string FormatFimsInfo(ref FimsInfo fimsInfo)
        {
            fimsInfoFormatStringBuilder.Clear();
            Append(fimsInfoFormatStringBuilder, UIResourceType.Food, fimsInfo.Food);
            Append(fimsInfoFormatStringBuilder, UIResourceType.Industry, fimsInfo.Industry);
            Append(fimsInfoFormatStringBuilder, UIResourceType.Money, fimsInfo.Money);
            Append(fimsInfoFormatStringBuilder, UIResourceType.Science, fimsInfo.Science);
            Append(fimsInfoFormatStringBuilder, UIResourceType.PublicOrder, fimsInfo.PublicOrder);
            Append(fimsInfoFormatStringBuilder, UIResourceType.Influence, fimsInfo.Influence);
            Append(fimsInfoFormatStringBuilder, UIResourceType.Faith, fimsInfo.Faith);

            return fimsInfoFormatStringBuilder.ToString();
        }

        static void Append(StringBuilder stringBuilder, UIResourceType resourceType, FixedPoint value)
        {
            // Zero amounts are skipped. A space goes before an entry only when one was already
            // written.
            if (value != FixedPoint.Zero)
            {
                if (stringBuilder.Length > 0)
                    stringBuilder.Append(" ");
                stringBuilder.Append(Utils.FormatUtils.FormatAmount(value, addsSignForPositiveValues: true));
                stringBuilder.Append(" ");
                var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(resourceType);
                // A resource without a mapper shows error text with its enum name instead of a
                // symbol.
                if (uiMapper != null)
                    stringBuilder.Append(Utils.TextUtils.ColorizeText(uiMapper.Symbol, uiMapper.Color));
                else
                    stringBuilder.Append(Utils.TextUtils.ErrorText(resourceType.ToString()));
            }
        }

        /// <summary>
        /// Copies the builder text into the label, shows the label only when the text is non-empty,
        /// and returns that visibility.
        /// </summary>
        static bool RefreshLabel(StringBuilder stringBuilder, UILabel label)
        {
            bool isVisible = (stringBuilder.Length > 0);
            label.Text = stringBuilder.ToString();
            label.UITransform.VisibleSelf = isVisible;
            return isVisible;
        }
    }
}
