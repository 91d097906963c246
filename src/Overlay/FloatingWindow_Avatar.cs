/*
 * Draws a debug overlay window for the presentation avatar controller. The window offers an
 * attitude adjustment button, shows the controller's diplomatic state and queue count, and lists
 * the diplomatic transactions with the other empire from the diplomatic cursor snapshot. Each
 * transaction's primary info is cast to a type chosen by its transaction type before it is shown.
 * Nothing is drawn while the controller is null, and only the button is drawn while there is no
 * cursor snapshot.
 */
#region Using Directives

using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.UI;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using UnityEngine;

#endregion

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_Avatar : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        protected override void OnDrawWindowClientArea(Int32 instanceId)
        {
            // This return happens before BeginVertical, so no layout group is left open.
            if (Presentation.Presentation.PresentationAvatarController == null)
                return;

            #region Toggle Avatars

            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
            {
                if (GUILayout.Button("Adjust Attitude", GUILayout.Width(90)))
                {
                    Presentation.Presentation.PresentationAvatarController.AdjustAttitudeIfNecessary();
                }

                #region transactions

                // The vertical group opened above is closed before returning, which keeps Begin
                // and End calls balanced.
                if (Snapshots.DiplomaticCursorSnapshot == null)
                {
                    GUILayout.EndVertical();
                    return;
                }

                // Used only in the heading label below.
                var otherEmpire = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;


                GUILayout.Label("Current Dialog State : " + Presentation.Presentation.PresentationAvatarController.CurrentDipomaticState.ToString());
                GUILayout.Label($"Transaction To Play Count : {Presentation.Presentation.PresentationAvatarController.QueueCount}");

                var transactions = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.Transactions;
                var count = transactions.Count;
                GUILayout.Label($"Transactions in queue with empire {otherEmpire}");

                for (var i = 0; i < count; i++)
                {
                    var transaction = transactions[i];

                    GUILayout.Label(transaction.Transaction.ToString() ?? "");
 
                        // The primary info is cast to the type its transaction type names. For
                        // example, StateUpdate is read as a DiplomaticState and MoodMessage as an
                        // AIMoodMessage.
                        switch (transaction.Transaction)
                        {
                            case DiplomaticTransactionType.FirstAction:
                                GUILayout.Label(((Data.Simulation.DiplomaticAction)transaction.PrimaryTransactionInfo).ToString() ?? "");
                                break;
                            case DiplomaticTransactionType.ExternalReportAction:
                                GUILayout.Label(((Data.Simulation.DiplomaticAction)transaction.PrimaryTransactionInfo).ToString() ?? "");
                                break;
                            case DiplomaticTransactionType.ExternalReportReceived:
                                GUILayout.Label(((Data.Simulation.DiplomaticAction)transaction.PrimaryTransactionInfo).ToString() ?? "");
                                break;
                            case DiplomaticTransactionType.StateUpdate:
                                GUILayout.Label(((Data.Simulation.DiplomaticState)transaction.PrimaryTransactionInfo).ToString() ?? "");
                                break;
                            case DiplomaticTransactionType.MoodMessage:
                                GUILayout.Label(((Data.AI.AIMoodMessage)transaction.PrimaryTransactionInfo).ToString() ?? "");
                                break;
                            case DiplomaticTransactionType.DirectAction:
                                GUILayout.Label(((Data.Simulation.DiplomaticAction)transaction.PrimaryTransactionInfo).ToString() ?? "");
                                break;
                            case DiplomaticTransactionType.Badge:
                                GUILayout.Label(((Data.Simulation.DiplomaticBadge)transaction.PrimaryTransactionInfo).ToString() ?? "");
                                break;
                            case DiplomaticTransactionType.ResourceReceived:
                                GUILayout.Label(((Data.Simulation.ResourceType)transaction.PrimaryTransactionInfo).ToString() ?? "");
                                break;
                            // A transaction type not listed here throws out of the draw call, so
                            // the window stops drawing its remaining rows.
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                }

                #endregion
            }
            GUILayout.EndVertical();

            #endregion
        }
    }
}
