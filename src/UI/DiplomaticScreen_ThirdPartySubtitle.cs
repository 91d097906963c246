/*
 * Turns one diplomatic transaction into a single localized subtitle line and shows it sized to its
 * text. Bind sends the transaction, by its type, to one translate method. That method reads
 * PrimaryTransactionInfo, and for some types SecondaryTransactionInfo, as the enum the type
 * implies. It then looks up that enum's UI mapper and fills a localization key. A missing mapper
 * gives visible error text instead of throwing. An empty result leaves the subtitle as it was, and
 * the label is emptied whenever a hide finishes.
 */
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class DiplomaticScreen_ThirdPartySubtitle : UIShowable
    {
        // Methods
        public void Bind(ref DiplomaticTransaction diplomaticTransaction)
        {
            string text = DiplomaticScreen_ThirdPartySubtitle.TranslateTransaction(ref diplomaticTransaction);
            // An empty string comes from an unhandled transaction type or a rejected mood message.
            // Returning here keeps whatever subtitle is already displayed.
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            // A subtitle already on screen is hidden first, so the new text appears through a
            // fresh show instead of replacing the text in place.
            if (base.Shown)
            {
                base.Hide(true);
            }
            this.label.Text = text;
            // The transform is sized after the text is set, because the label's measured width and
            // height with margins depend on the new text.
            base.UITransform.WidthHeight = new Vector2(this.label.TextWidthWithMargins, this.label.TextHeightWithMargins);
            base.Show(false);
        }

        public void Unbind()
        {
            // Shows first only when already shown, then always calls Hide(false), so Unbind ends
            // in a hide whichever state it started from.
            if (base.Shown)
            {
                base.Show(true);
            }
            base.Hide(false);
        }

        protected override void OnEndHide(bool instant)
        {
            // Clearing the text when the hide ends keeps the label empty until the next Bind sets
            // it.
            this.label.Text = string.Empty;
            base.OnEndHide(instant);
        }

        private static string TranslateTransaction(ref DiplomaticTransaction diplomaticTransaction)
        {
            switch (diplomaticTransaction.Transaction)
            {
                // Accepted and received executions share one message format; both read the action
                // from PrimaryTransactionInfo.
                case DiplomaticTransactionType.DiplomaticAction_ExecuteAccepted:
                case DiplomaticTransactionType.DiplomaticAction_ExecuteReceived:
                    return DiplomaticScreen_ThirdPartySubtitle.TranslateDiplomaticAction(ref diplomaticTransaction);
                case DiplomaticTransactionType.DiplomaticAction_GrievanceExecution:
                    return DiplomaticScreen_ThirdPartySubtitle.TranslateGrievanceAction(ref diplomaticTransaction);
                case DiplomaticTransactionType.ChangeDiplomaticState:
                    return DiplomaticScreen_ThirdPartySubtitle.TranslateChangeDiplomaticState(ref diplomaticTransaction);
                case DiplomaticTransactionType.MoodChange:
                    return DiplomaticScreen_ThirdPartySubtitle.TranslateMoodChange(ref diplomaticTransaction);
                case DiplomaticTransactionType.Greetings:
                    return DiplomaticScreen_ThirdPartySubtitle.TranslateGreetings(ref diplomaticTransaction);
                case DiplomaticTransactionType.BadgeEarned:
                    return DiplomaticScreen_ThirdPartySubtitle.TranslateBadgeEarned(ref diplomaticTransaction);
                case DiplomaticTransactionType.Trade:
                    return DiplomaticScreen_ThirdPartySubtitle.TranslateTrade(ref diplomaticTransaction);
                // Any other transaction type is logged and gives an empty string, which Bind
                // treats as nothing to show.
                default:
                    Diagnostics.LogError(string.Format("[DiplomaticScreen] Records : Unhandled DiplomaticTransactionType '{0}'", diplomaticTransaction.Transaction));
                    return string.Empty;
            }
        }

        private static string TranslateDiplomaticAction(ref DiplomaticTransaction diplomaticTransaction)
        {
            // For action transactions, PrimaryTransactionInfo holds the DiplomaticAction value.
            DiplomaticAction diplomaticAction = (DiplomaticAction)diplomaticTransaction.PrimaryTransactionInfo;
            DiplomaticActionUIMapper diplomaticActionUIMapper;
            if (!Utils.DataUtils.EnumUIMappers.TryGetEnumUIMapper<DiplomaticActionUIMapper>(diplomaticAction, out diplomaticActionUIMapper))
            {
                // Without a mapper, the error text names the mapper type and the action, so the
                // missing entry can be found.
                return Utils.TextUtils.ErrorText(string.Format("Missing {0} '{1}'", typeof(DiplomaticActionUIMapper).Name, diplomaticAction));
            }
            string otherEmpireName = Utils.GameUtils.GetEmpireName(diplomaticTransaction.OtherEmpire, EmpireColor.All, false, false);
            string myEmpireName = Utils.GameUtils.GetEmpireName(diplomaticTransaction.MyEmpire, EmpireColor.All, false, false);
            // The other empire's name is the first parameter and this empire's name the second.
            // The debug text passed to Translate is the fallback and lists transaction type,
            // action and other empire.
            return Utils.TextUtils.StartLocalize(diplomaticActionUIMapper.RecordMessageTitle).AddParam(otherEmpireName, false).AddParam(myEmpireName, false).Translate(Utils.TextUtils.DebugInfoText(string.Format("{0} : {1} / {2}", diplomaticTransaction.Transaction, diplomaticAction, otherEmpireName)));
        }

        private static string TranslateGrievanceAction(ref DiplomaticTransaction diplomaticTransaction)
        {
            // Grievance transactions carry the action in the primary slot and the grievance
            // category in the secondary slot.
            DiplomaticGrievanceAction diplomaticGrievanceAction = (DiplomaticGrievanceAction)diplomaticTransaction.PrimaryTransactionInfo;
            DiplomaticGrievanceCategory diplomaticGrievanceCategory = (DiplomaticGrievanceCategory)diplomaticTransaction.SecondaryTransactionInfo;
            DiplomaticActionUIMapper diplomaticActionUIMapper;
            if (!Utils.DataUtils.EnumUIMappers.TryGetEnumUIMapper<DiplomaticActionUIMapper>(diplomaticGrievanceAction, out diplomaticActionUIMapper))
            {
                return Utils.TextUtils.ErrorText(string.Format("Missing {0} '{1}'", typeof(DiplomaticActionUIMapper).Name, diplomaticGrievanceAction));
            }
            string empireName = Utils.GameUtils.GetEmpireName(diplomaticTransaction.OtherEmpire, EmpireColor.All, false, false);
            // A mapper without a RecordMessageTitle is logged as a warning. The subtitle then
            // shows debug text with transaction, action, category and empire name, not a localized
            // line.
            if (string.IsNullOrEmpty(diplomaticActionUIMapper.RecordMessageTitle))
            {
                Diagnostics.LogWarning(string.Format("[DiplomaticScreen] Records : no RecordMessageTitle found for grievanceAction '{0}'.", diplomaticGrievanceAction));
                return Utils.TextUtils.DebugInfoText(string.Format("{0} : {1} / {2} / {3}", new object[]
                {
                    diplomaticTransaction.Transaction,
                    diplomaticGrievanceAction,
                    diplomaticGrievanceCategory,
                    empireName
                }));
            }
            string text = string.Empty;
            // All_No_Indices adds no category name, so the message is localized with an empty
            // parameter.
            if (diplomaticGrievanceCategory != DiplomaticGrievanceCategory.All_No_Indices)
            {
                UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(diplomaticGrievanceCategory);
                text = ((enumUIMapper != null) ? Utils.TextUtils.Localize(enumUIMapper.Title, false) : Utils.TextUtils.ErrorText(diplomaticGrievanceCategory.ToString()));
            }
            return Utils.TextUtils.Localize(diplomaticActionUIMapper.RecordMessageTitle, text, false);
        }
        private static string TranslateMoodChange(ref DiplomaticTransaction diplomaticTransaction)
        {
            // PrimaryTransactionInfo is read as a mood message and mapped to the behaviour state
            // it leads to.
            AIBehaviourState moodDestinationState = Utils.GameUtils.Diplomacy.GetMoodDestinationState(diplomaticTransaction.PrimaryTransactionInfo);
            // None, DiplomaticState_Default and Skirmish_Signal are not shown. They return an
            // empty string, which makes Bind keep the current subtitle.
            if (moodDestinationState == AIBehaviourState.None || moodDestinationState == AIBehaviourState.DiplomaticState_Default || moodDestinationState == AIBehaviourState.Skirmish_Signal)
            {
                Diagnostics.LogWarning(string.Format("[DiplomaticScreen] Records : Invalid MoodMessage '{0}'.", (AIMoodMessage)diplomaticTransaction.PrimaryTransactionInfo));
                return string.Empty;
            }
            string empireName = Utils.GameUtils.GetEmpireName(diplomaticTransaction.OtherEmpire, EmpireColor.All, false, false);
            UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(moodDestinationState);
            if (!(enumUIMapper != null))
            {
                return Utils.TextUtils.ErrorText(string.Format("Missing UIMapper for enum '{0}' value: '{1}'.", moodDestinationState.GetType().Name, moodDestinationState));
            }
            // The empire name and the destination state's mapper Title fill the mood message key.
            return Utils.TextUtils.Localize("%DiplomaticHistoryMoodMessageTitle", empireName, enumUIMapper.Title, false, false);
        }

        private static string TranslateGreetings(ref DiplomaticTransaction diplomaticTransaction)
        {
            // Greetings read only SecondaryTransactionInfo; the primary slot is not used here.
            DiplomaticGreetingsType diplomaticGreetingsType = (DiplomaticGreetingsType)diplomaticTransaction.SecondaryTransactionInfo;
            string empireName = Utils.GameUtils.GetEmpireName(diplomaticTransaction.OtherEmpire, EmpireColor.All, false, false);
            // The key is built from the enum name. For example, a greeting type named X gives
            // "%DiplomaticRecord_GreetingType_X", so each greeting type needs a matching
            // localization entry.
            return Utils.TextUtils.Localize(string.Format("%DiplomaticRecord_GreetingType_{0}", diplomaticGreetingsType), empireName, false);
        }

        private static string TranslateChangeDiplomaticState(ref DiplomaticTransaction diplomaticTransaction)
        {
            // The state before the change is in the primary slot and the state after it in the
            // secondary slot.
            DiplomaticState fromState = (DiplomaticState)diplomaticTransaction.PrimaryTransactionInfo;
            DiplomaticState toState = (DiplomaticState)diplomaticTransaction.SecondaryTransactionInfo;
            UIMapper fromStateMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(fromState);
            string fromStateName = (fromStateMapper != null) ? Utils.TextUtils.Localize(fromStateMapper.Title, false) : Utils.TextUtils.ErrorText(fromState.ToString());
            UIMapper toStateMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(toState);
            string toStateName = (toStateMapper != null) ? Utils.TextUtils.Localize(toStateMapper.Title, false) : Utils.TextUtils.ErrorText(toState.ToString());
            // The 2 matches the two AddParam calls. The English sentence is the fallback, with {0}
            // for the old state and {1} for the new one.
            return Utils.TextUtils.StartLocalize("%DiplomaticScreenThirdPersonSubtitleChangeDiplomaticState", 2).AddParam(fromStateName, true).AddParam(toStateName, true).Translate("Your Diplomatic State has changed from {0} to {1}.");
        }

        private static string TranslateBadgeEarned(ref DiplomaticTransaction diplomaticTransaction)
        {
            DiplomaticBadge diplomaticBadge = (DiplomaticBadge)diplomaticTransaction.PrimaryTransactionInfo;
            UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(diplomaticBadge);
            // A badge with no mapper shows its enum name as error text in place of a localized
            // title.
            string arg = (enumUIMapper != null) ? Utils.TextUtils.Localize(enumUIMapper.Title, false) : Utils.TextUtils.ErrorText(diplomaticBadge.ToString());
            return Utils.TextUtils.StartLocalize("%DiplomaticScreenThirdPersonSubtitleBadgeEarned", 1).AddParam(arg, true).Translate("This Empire earned the badge {0}.");
        }

        private static string TranslateTrade(ref DiplomaticTransaction diplomaticTransaction)
        {
            // For trades, PrimaryTransactionInfo holds the traded ResourceType.
            ResourceType resourceType = (ResourceType)diplomaticTransaction.PrimaryTransactionInfo;
            UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(resourceType);
            string arg = (enumUIMapper != null) ? Utils.TextUtils.Localize(enumUIMapper.Title, false) : Utils.TextUtils.ErrorText(resourceType.ToString());
            // Takes one parameter, the resource's localized title, with the English sentence as
            // the fallback.
            return Utils.TextUtils.StartLocalize("%DiplomaticScreenThirdPersonSubtitleTrade", 1).AddParam(arg, true).Translate("This Empire traded {0}.");
        }

        // Fields
        [SerializeField]
        private UILabel label;
    }
}
