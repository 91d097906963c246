/*
 * Builds the localized title and description strings for diplomacy notifications, plus handlers
 * that switch the cursor to diplomatic mode and getters that pick the window for war-end
 * notifications. Most text methods follow one pattern: look up the UI mapper registered for the
 * notification's data type, take its Title or Description template, turn the data's empire indices
 * into names and its enum values into their own mapper titles, and pass these as arguments to
 * Utils.TextUtils.Localize. Where a method checks for a missing mapper, it logs an error and
 * returns error text in place of the localized content. The Show handlers pass the data's
 * OtherEmpireIndex to the presentation cursor controller and return true. None of the methods
 * shown reads or writes a field of the class; each works only from the notification's Data and
 * global utilities.
 */
using System.Runtime.CompilerServices;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Intui.Core;
using Cyrotor.Graphics.Journal;
using Cyrotor.Graphics.Presentation;
using Cyrotor.Graphics.Presentation.Commands;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Interop.AI;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.StateShare;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Platforms.PC;
using Cyrotor.UI;
using Cyrotor.UI.Core;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
    public partial class NotificationsController : INotificationsController
    {
        private sealed partial class NotificationCallbacks
        {
            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetMoodMessageDescription(Notification<MoodMessageNotificationData> notif, NotificationContext context)
            {
                // The mapper is looked up by the data type parameter. It supplies the Description
                // template, so nothing below can run without it.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<MoodMessageNotificationData>();
                // A null mapper means no UI data is registered for this notification type. The
                // method stops here, before reading Description, which would otherwise throw a
                // NullReferenceException.
                if (notificationUIMapper == null)
                {
                    // The error is logged for developers, and the returned error text takes the
                    // description's place, so the notification still gets a string to render.
                    Diagnostics.LogError("Invalid UIMapper for 'MoodMessageNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'MoodMessageNotificationData'");
                }
                // Description is handed to Localize together with arguments, so it serves as the
                // template of the final text rather than being shown as is.
                string title = notificationUIMapper.Description;
                // The default GetEmpireName overload is used here, without the color and
                // immersive-context options that the war-ended descriptions pass.
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The empire name is the template's only argument. For example, with
                // OtherEmpireIndex 3 and a template holding one placeholder, empire 3's name is
                // inserted at that placeholder.
                return Utils.TextUtils.Localize(title, empireName);
            }

            internal bool ShowMoodMessageDiplomacy(Notification<MoodMessageNotificationData> n, NotificationContext c)
            {
                // Switches the presentation cursor to its diplomatic mode for the empire whose
                // index is stored in the notification data. The context parameter is not read.
                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(n.Data.OtherEmpireIndex);
                // True is returned on every call whatever the cursor controller did, so the result
                // does not report whether the switch took effect.
                return true;
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetEventCompleteDescription(Notification<EventCompleteNotificationData> notif, NotificationContext context)
            {
                // This is the same lookup and null guard as the mood-message text, keyed by the
                // event-complete data type.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<EventCompleteNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'EventCompleteNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'EventCompleteNotificationData'");
                }
                string title = notificationUIMapper.Description;
                // Localization runs in two stages. The event definition's Title is localized on
                // its own first, with false as the second argument, and that finished text becomes
                // the argument of the mapper's Description template.
                return Utils.TextUtils.Localize(title, Utils.TextUtils.Localize(notif.Data.SharedStateEventDefinition.Title, false));
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetEventPublishDescription(Notification<EventPublishNotificationData> notif, NotificationContext context)
            {
                // The lookup is keyed by the publish data type, so this notification can carry a
                // different template from the event-complete one while sharing its structure.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<EventPublishNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'EventPublishNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'EventPublishNotificationData'");
                }
                string title = notificationUIMapper.Description;
                // This uses the same nested localization as the event-complete text. Only the
                // mapper, and therefore the outer template, differs.
                return Utils.TextUtils.Localize(title, Utils.TextUtils.Localize(notif.Data.SharedStateEventDefinition.Title, false));
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetDemandsReceivedDescription(Notification<DemandsReceivedNotificationData> notif, NotificationContext context)
            {
                // The mapper is checked before the demand title is built, so a missing mapper
                // returns before any demand data is read.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<DemandsReceivedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'DemandsReceivedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'DemandsReceivedNotificationData'");
                }
                // DemandGain is passed by ref, so the helper works on the value stored in the
                // notification data rather than on a local copy, and any change it makes remains
                // in that data. The gain type and the other empire's index are passed along with
                // it.
                string demandTitle = Utils.GameUtils.Diplomacy.LocalizeDemandGainTitle(notif.Data.DemandGainType, ref notif.Data.DemandGain, notif.Data.OtherEmpireIndex);
                // Both this name and the demand title come from the same OtherEmpireIndex, so they
                // refer to one empire.
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The empire name fills the first argument and the demand title the second;
                // swapping them would swap their places in the localized sentence.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, demandTitle);
            }

            internal bool ShowDemandsReceivedDiplomacy(Notification<DemandsReceivedNotificationData> n, NotificationContext c)
            {
                // This is the same diplomatic cursor switch as the mood-message handler, aimed at
                // this notification's other empire, and it also returns true unconditionally.
                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(n.Data.OtherEmpireIndex);
                return true;
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetVassalageBrokenBetweenThirdPartiesDescription(Notification<VassalageBrokenBetweenThirdPartiesNotificationData> notif, NotificationContext context)
            {
                // The lookup comes before either index is read, so a missing mapper returns early
                // without resolving any names.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<VassalageBrokenBetweenThirdPartiesNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'VassalageBrokenBetweenThirdPartiesNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'VassalageBrokenBetweenThirdPartiesNotificationData'");
                }
                // Instead of OtherEmpireIndex, this data names both parties through
                // LiegeEmpireIndex and VassalEmpireIndex, each resolved with the default name
                // overload.
                string liegeName = Utils.GameUtils.GetEmpireName(notif.Data.LiegeEmpireIndex);
                string vassalName = Utils.GameUtils.GetEmpireName(notif.Data.VassalEmpireIndex);
                // The liege name is the first argument and the vassal name the second, matching
                // the template's placeholder order.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, liegeName, vassalName);
            }

            internal bool ShowWarEndedByWhitePeaceDiplomacy(Notification<WarEndedByWhitePeaceNotificationData> n, NotificationContext c)
            {
                // Aims the diplomatic cursor at the other empire in the white-peace data and
                // reports true on every call.
                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(n.Data.OtherEmpireIndex);
                return true;
            }

            internal IIntrusiveWindow GetWarEndedByWhitePeaceWindow()
            {
                // Provides the window used for this notification type: the
                // NotificationImmersiveWindow instance returned by WindowsUtils.GetWindow.
                return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetWarEndedByWhitePeaceTitle(Notification<WarEndedByWhitePeaceNotificationData> notif, NotificationContext context)
            {
                // The title uses the plain empire name from the default overload, unlike the
                // description below, which can vary by context.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarEndedByWhitePeaceNotificationData>();
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The mapper's Title template takes the other empire's name as its single
                // argument.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetWarEndedByWhitePeaceDescription(Notification<WarEndedByWhitePeaceNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarEndedByWhitePeaceNotificationData>();
                // The third argument is true only when the text is requested for the Immersive
                // context and false for any other context, so the same template can get a
                // differently formatted empire name depending on where it is shown.
                // EmpireColor.Default fixes the color option.
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Default, context == NotificationContext.Immersive);
                // The template has the same single empire-name argument as the title; only the
                // name's formatting can differ.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName);
            }

            internal bool ShowWarEndedBySurrenderDiplomacy(Notification<WarEndedBySurrenderNotificationData> n, NotificationContext c)
            {
                // Mirrors the white-peace handler for surrender data: the cursor switches to
                // diplomatic mode for the other empire, and the result is true.
                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(n.Data.OtherEmpireIndex);
                return true;
            }

            internal IIntrusiveWindow GetWarEndedBySurrenderWindow()
            {
                // Surrender notifications use the same NotificationImmersiveWindow as white-peace
                // ones.
                return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetWarEndedBySurrenderTitle(Notification<WarEndedBySurrenderNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarEndedBySurrenderNotificationData>();
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // Title filling matches the white-peace title: one argument, the other empire's
                // default-formatted name.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetWarEndedBySurrenderDescription(Notification<WarEndedBySurrenderNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarEndedBySurrenderNotificationData>();
                // As with white peace, the name's formatting follows the context. For example, a
                // request with NotificationContext.Immersive passes true, and any other context
                // passes false.
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Default, context == NotificationContext.Immersive);
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName);
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetWarEndedBySubmissionDescription(Notification<WarEndedBySubmissionNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarEndedBySubmissionNotificationData>();
                // The liege name is resolved from LiegeIndex, which this data uses in place of the
                // LiegeEmpireIndex field of the vassalage-broken data.
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.LiegeIndex);
                string empireName2 = Utils.GameUtils.GetEmpireName(notif.Data.VassalIndex);
                string empireName3 = Utils.GameUtils.GetEmpireName(notif.Data.VassalIndex);
                // The template receives three arguments in order: the liege name, then the name
                // resolved from VassalIndex twice, so the second and third placeholders resolve to
                // the same empire.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, empireName2, empireName3);
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetWarDeclaredBetweenThirdPartiesDescription(Notification<WarDeclaredBetweenThirdPartiesNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarDeclaredBetweenThirdPartiesNotificationData>();
                // The initiator and the other empire are both third parties here, each resolved
                // through its own index field.
                string initiatorName = Utils.GameUtils.GetEmpireName(notif.Data.InitiatorEmpireIndex);
                string otherEmpireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The initiator name fills the first argument and the other empire's name the
                // second.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, initiatorName, otherEmpireName);
            }

            /// <summary>
            /// <paramref name="context" /> is the notification context for which the content is requested.
            /// </summary>
            internal string GetWarEndedBetweenThirdPartiesDescription(Notification<WarEndedBetweenThirdPartiesNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarEndedBetweenThirdPartiesNotificationData>();
                // This builds the same two-name text as the war-declared case, from the same pair
                // of index fields, but with the war-ended data type's template.
                string initiatorName = Utils.GameUtils.GetEmpireName(notif.Data.InitiatorEmpireIndex);
                string otherEmpireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                return Utils.TextUtils.Localize(notificationUIMapper.Description, initiatorName, otherEmpireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetAllianceBrokenTitle(Notification<AllianceBrokenNotificationData> notif, NotificationContext context)
            {
                // This null guard also covers the Title path, so a missing mapper yields error
                // text for the title as well as the description.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<AllianceBrokenNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'AllianceBrokenNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'AllianceBrokenNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The mapper's Title template gets the other empire's name as its only argument.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetAllianceBrokenDescription(Notification<AllianceBrokenNotificationData> notif, NotificationContext context)
            {
                // The description repeats the title's lookup and guard independently, so each text
                // can fail or succeed on its own call.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<AllianceBrokenNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'AllianceBrokenNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'AllianceBrokenNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The Description template is filled with the same single empire name as the
                // alliance-broken title.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetAllianceEndedBetweenThirdPartiesDescription(Notification<AllianceEndedBetweenThirdPartiesNotificationData> notif, NotificationContext context)
            {
                // This is the same guard pattern, keyed by the type of the alliance ended between
                // third parties.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<AllianceEndedBetweenThirdPartiesNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'AllianceEndedBetweenThirdPartiesNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'AllianceEndedBetweenThirdPartiesNotificationData'");
                }
                string initiatorName = Utils.GameUtils.GetEmpireName(notif.Data.InitiatorEmpireIndex);
                string otherEmpireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The two third-party names go in the order initiator first, then other empire.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, initiatorName, otherEmpireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetAllianceStartedDescription(Notification<AllianceStartedNotificationData> notif, NotificationContext context)
            {
                // This is the same guard pattern, keyed by the alliance-started data type.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<AllianceStartedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'AllianceStartedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'AllianceStartedNotificationData'");
                }
                string initiatorName = Utils.GameUtils.GetEmpireName(notif.Data.InitiatorEmpireIndex);
                string otherEmpireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The initiator name is the first argument and the other empire's name the second,
                // as in the other two-party texts.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, initiatorName, otherEmpireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetOpponentBadgeUpdatedDescription(Notification<OpponentBadgeUpdatedNotificationData> notif, NotificationContext context)
            {
                // The notification mapper is checked before the badge's own mapper is looked up,
                // so only the notification mapper is required.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<OpponentBadgeUpdatedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'OpponentBadgeUpdatedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'OpponentBadgeUpdatedNotificationData'");
                }
                // A second mapper is looked up from the badge enum value itself, to give the badge
                // a display title.
                UIMapper badgeMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.Badge);
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // If the badge has no mapper, its enum member name is used instead, so the text
                // still names the badge rather than failing.
                string badgeTitle = badgeMapper?.Title ?? notif.Data.Badge.ToString();
                // There are three arguments in order: empire name, badge title and BadgeLevel. For
                // example, a badge at level 2 passes 2 as the third argument.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, badgeTitle, notif.Data.BadgeLevel);
            }

            internal bool ShowOpponentBadgeUpdatedDiplomacy(Notification<OpponentBadgeUpdatedNotificationData> notif, NotificationContext context)
            {
                // Aims the diplomatic cursor at the empire whose badge changed and returns true
                // whatever the outcome.
                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OtherEmpireIndex);
                return true;
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetDemandsAcceptedTitle(Notification<DemandsAcceptedNotificationData> notif, NotificationContext context)
            {
                // This is the same guard, keyed by the demands-accepted data type, for the title
                // text.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<DemandsAcceptedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'DemandsAcceptedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'DemandsAcceptedNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The Title template gets only the other empire's name; the demand count is used
                // in the description.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetDemandsAcceptedDescription(Notification<DemandsAcceptedNotificationData> notif, NotificationContext context)
            {
                // The description keeps its own lookup and guard, separate from the title's.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<DemandsAcceptedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'DemandsAcceptedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'DemandsAcceptedNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // DemandsCount follows the empire name as the second argument. For example, 3
                // accepted demands pass 3 into the template.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, notif.Data.DemandsCount);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetMilitaryAgreementsDowngradedTitle(Notification<MilitaryAgreementsDowngradedNotificationData> notif, NotificationContext context)
            {
                // This guard covers the military downgrade title.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<MilitaryAgreementsDowngradedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'MilitaryAgreementsDowngradedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'MilitaryAgreementsDowngradedNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The title names only the other empire; the two agreement levels appear in the
                // description.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetMilitaryAgreementsDowngradedDescription(Notification<MilitaryAgreementsDowngradedNotificationData> notif, NotificationContext context)
            {
                // The mapper is checked before either level mapper is looked up.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<MilitaryAgreementsDowngradedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'MilitaryAgreementsDowngradedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'MilitaryAgreementsDowngradedNotificationData'");
                }
                // Each level enum value has its own mapper, looked up separately for the old and
                // new levels.
                UIMapper oldLevelMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.OldMilitaryAgreementsLevel);
                UIMapper newLevelMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.NewMilitaryAgreementsLevel);
                // A missing level mapper falls back to the enum member name, so each level still
                // gets a label. The old and new levels are handled independently, and either can
                // fall back without affecting the other.
                string oldLevelTitle = oldLevelMapper?.Title ?? notif.Data.OldMilitaryAgreementsLevel.ToString();
                string newLevelTitle = newLevelMapper?.Title ?? notif.Data.NewMilitaryAgreementsLevel.ToString();
                // The old level is the first argument and the new level the second; the empire
                // name is not passed here.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, oldLevelTitle, newLevelTitle);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetEconomicalAgreementsDowngradedTitle(Notification<EconomicalAgreementsDowngradedNotificationData> notif, NotificationContext context)
            {
                // This is the same title guard as the military downgrade, keyed by the economical
                // data type.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<EconomicalAgreementsDowngradedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'EconomicalAgreementsDowngradedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'EconomicalAgreementsDowngradedNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The Title template gets the other empire's name as its sole argument.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetEconomicalAgreementsDowngradedDescription(Notification<EconomicalAgreementsDowngradedNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<EconomicalAgreementsDowngradedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'EconomicalAgreementsDowngradedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'EconomicalAgreementsDowngradedNotificationData'");
                }
                // The old and new economical levels are each mapped through their own enum mapper.
                UIMapper oldLevelMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.OldEconomicalAgreementsLevel);
                UIMapper newLevelMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.NewEconomicalAgreementsLevel);
                // Each fallback is the member name, the same pattern used for the military levels.
                string oldLevelTitle = oldLevelMapper?.Title ?? notif.Data.OldEconomicalAgreementsLevel.ToString();
                string newLevelTitle = newLevelMapper?.Title ?? notif.Data.NewEconomicalAgreementsLevel.ToString();
                // The argument order is old level, then new level.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, oldLevelTitle, newLevelTitle);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetCulturalAgreementsDowngradedTitle(Notification<CulturalAgreementsDowngradedNotificationData> notif, NotificationContext context)
            {
                // This is the same title guard, keyed by the cultural data type.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<CulturalAgreementsDowngradedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'CulturalAgreementsDowngradedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'CulturalAgreementsDowngradedNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The Title template gets the other empire's name as its sole argument.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetCulturalAgreementsDowngradedDescription(Notification<CulturalAgreementsDowngradedNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<CulturalAgreementsDowngradedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'CulturalAgreementsDowngradedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'CulturalAgreementsDowngradedNotificationData'");
                }
                // The old and new cultural levels each get their own enum mapper lookup.
                UIMapper oldLevelMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.OldCulturalAgreementsLevel);
                UIMapper newLevelMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.NewCulturalAgreementsLevel);
                // Each level falls back to its member name when no mapper exists for it.
                string oldLevelTitle = oldLevelMapper?.Title ?? notif.Data.OldCulturalAgreementsLevel.ToString();
                string newLevelTitle = newLevelMapper?.Title ?? notif.Data.NewCulturalAgreementsLevel.ToString();
                // The argument order is old level, then new level, as in the other downgrade
                // descriptions.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, oldLevelTitle, newLevelTitle);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetInformationAgreementsDowngradedTitle(Notification<InformationAgreementsDowngradedNotificationData> notif, NotificationContext context)
            {
                // This is the same title guard, keyed by the information data type.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<InformationAgreementsDowngradedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'InformationAgreementsDowngradedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'InformationAgreementsDowngradedNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The Title template gets the other empire's name as its sole argument.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetInformationAgreementsDowngradedDescription(Notification<InformationAgreementsDowngradedNotificationData> notif, NotificationContext context)
            {
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<InformationAgreementsDowngradedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'InformationAgreementsDowngradedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'InformationAgreementsDowngradedNotificationData'");
                }
                // The old and new information levels each get their own enum mapper lookup.
                UIMapper oldLevelMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.OldInformationAgreementsLevel);
                UIMapper newLevelMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.NewInformationAgreementsLevel);
                // Each level falls back to its member name when no mapper exists for it.
                string oldLevelTitle = oldLevelMapper?.Title ?? notif.Data.OldInformationAgreementsLevel.ToString();
                string newLevelTitle = newLevelMapper?.Title ?? notif.Data.NewInformationAgreementsLevel.ToString();
                // The argument order is old level, then new level.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, oldLevelTitle, newLevelTitle);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetDemandsWithdrawnTitle(Notification<DemandsWithdrawnNotificationData> notif, NotificationContext context)
            {
                // This is the same title guard, keyed by the demands-withdrawn data type.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<DemandsWithdrawnNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'DemandsWithdrawnNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'DemandsWithdrawnNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // The title names only the other empire; the count is used in the description.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetDemandsWithdrawnDescription(Notification<DemandsWithdrawnNotificationData> notif, NotificationContext context)
            {
                // The description repeats the lookup and guard on its own.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<DemandsWithdrawnNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'DemandsWithdrawnNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'DemandsWithdrawnNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // DemandsCount is the second argument after the empire name, as in the
                // demands-accepted description.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, notif.Data.DemandsCount);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetGrievanceRenouncedTitle(Notification<GrievanceRenouncedNotificationData> notif, NotificationContext context)
            {
                // This is the same title guard, keyed by the grievance-renounced data type.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<GrievanceRenouncedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'GrievanceRenouncedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'GrievanceRenouncedNotificationData'");
                }
                string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex);
                // Unlike the other titles, this one passes a count: GrievanceCount follows the
                // empire name. For example, 2 grievances pass 2 as the second argument.
                return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName, notif.Data.GrievanceCount);
            }

            /// <summary>
            /// <paramref name="context" />
            /// is the notification context for which the content is requested.
            /// </summary>
            internal string GetGrievanceRenouncedDescription(Notification<GrievanceRenouncedNotificationData> notif, NotificationContext context)
            {
                // The description's guard covers only the notification mapper; the grievance-type
                // mapper is read on the next line.
                UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<GrievanceRenouncedNotificationData>();
                if (notificationUIMapper == null)
                {
                    Diagnostics.LogError("Invalid UIMapper for 'GrievanceRenouncedNotificationData'.");
                    return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'GrievanceRenouncedNotificationData'");
                }
                // The title comes from the mapper of the grievance type enum value, read through
                // its Title directly with no fallback to the member name.
                string title = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(notif.Data.GrievanceType).Title;
                // The grievance type's title is the template's only argument; the empire is not
                // named in the description.
                return Utils.TextUtils.Localize(notificationUIMapper.Description, title);
            }
        }
    }
}
