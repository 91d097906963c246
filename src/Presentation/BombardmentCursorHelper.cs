/*
 * Shows and clears hexagon tile feedback for bombardment-style cursors, and keeps the on-screen
 * instruction window in step with the active strike cursor. StartOrUpdateTileFeedback and
 * StopTileFeedback work on an array of feedback ids and an enabled flag that the caller owns and
 * passes by reference. Start always stops the previous set before drawing the new one. Stop resets
 * each started slot to -1, so the same array can be reused for the next position.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;

namespace Cyrotor.Mercury.Presentation
{
    internal static class BombardmentCursorHelper
    {
        /// <summary>
        /// Shared static builder, created with an initial capacity of 4096 characters.
        /// </summary>
        public static IO.StringBuilder WorkingStringBuilder = new IO.StringBuilder(4096);

        internal static void StartOrUpdateTileFeedback(ref int[] feedbackIds, ref bool feedbackEnabled, WorldPosition worldPosition, WorldPosition lastWorldPosition)
        {
            // Nothing is redrawn while the hovered tile stays the same, so calling this every
            // frame does not restart the feedbacks.
            if(worldPosition == lastWorldPosition)
            {
                return;
            }

            if(feedbackEnabled)
            {
                StopTileFeedback(ref feedbackIds, ref feedbackEnabled);
            }

            // The battle at the centre tile decides which neighbours belong to the same area. A
            // null battle only matches neighbours that also have no battle.
            PresentationBattle battle = Presentation.PresentationBattleReportController.GetBattleAt(worldPosition);
            // Each slot maps to its own feedback enum value: slot 0 uses value 32, slot 1 uses 33,
            // and so on. The array length therefore fixes how many consecutive feedback values are
            // used.
            int firstPresentationEntityLevelBuildEnums = 32;
            int numFeedbacks = feedbackIds.Length;
            for(int i = 0; i < numFeedbacks; ++i)
            {
                PresentationEntityLevelBuildEnums.TileFeedback feedback = (PresentationEntityLevelBuildEnums.TileFeedback)(firstPresentationEntityLevelBuildEnums + i);

                WorldPosition feedbackPosition = WorldPosition.Invalid;
                if(i == 0)
                {
                    feedbackPosition = worldPosition;
                }
                else
                {
                    // Slot i from 1 upward takes hexagon direction i-1, so an array of seven
                    // covers the centre plus six neighbours.
                    Hexagon.Direction direction = (Hexagon.Direction)(i - 1);
                    feedbackPosition = worldPosition.GetNeighbour(direction);
                    // Exclude other battles from feedbacks
                    if(feedbackPosition.IsWorldPositionValid())
                    {
                        PresentationBattle neighbourBattle = Presentation.PresentationBattleReportController.GetBattleAt(feedbackPosition);
                        if(battle != neighbourBattle)
                        {
                            feedbackPosition = WorldPosition.Invalid;
                        }
                    }
                }

                // Slots whose tile is invalid or belongs to another battle start no feedback, and
                // their id is left as it was.
                if(feedbackPosition.IsWorldPositionValid())
                {
                    feedbackIds[i] = Presentation.PresentationTileFeedbackController.StartFeedback(feedbackPosition.ToTileIndex(), 0f, ref feedbackGroupName, feedback);
                }
            }

            // The flag is set even if no slot started a feedback. This lets the next Stop walk the
            // array and skip the -1 entries.
            feedbackEnabled = true;
        }

        internal static void StopTileFeedback(ref int[] feedbackIds, ref bool feedbackEnabled)
        {
            if(!feedbackEnabled)
            {
                return;
            }

            int numFeedbacks = feedbackIds.Length;
            for(int i = 0; i < numFeedbacks; ++i)
            {
                int feedbackId = feedbackIds[i];
                // Only ids of zero or more are stopped. A value of -1 marks a slot with no running
                // feedback.
                if(feedbackId >= 0)
                {
                    Presentation.PresentationTileFeedbackController.StopFeedback(ref feedbackId);
                    // StopFeedback receives a local copy, so the array slot is reset here
                    // explicitly.
                    feedbackIds[i] = -1;
                }
            }

            feedbackEnabled = false;
        }

        internal static void ArmyBombardCursor_NextAvailableUnitChanged(int remainingUnits)
        {
            // The window shows the remaining unit count only while an ArmyBombardCursor is
            // current, and is hidden for any other cursor.
            if(Presentation.PresentationCursorController.CurrentCursor is ArmyBombardCursor)
            {
                UserInstructionWindow.ShowForCursor(TextUtils.Localize("%UserInstructionWindowBombardmentCursorTitle", remainingUnits));
            }
            else
            {
                UserInstructionWindow.Hide();
            }
        }

        internal static void SquadronMissileStrikeCursor_NextAvailableUnitChanged(int remainingUnits)
        {
            if(Presentation.PresentationCursorController.CurrentCursor is SquadronMissileStrikeCursor)
            {
                UserInstructionWindow.ShowForCursor(TextUtils.Localize("%UserInstructionWindowMissileStrikeCursorTitle", remainingUnits));
            }
            else
            {
                UserInstructionWindow.Hide();
            }
        }

        internal static void SquadronNuclearStrikeCursor_NextAvailableUnitChanged(int remainingUnits)
        {
            // Same pattern as the handlers above: the count-bearing title is shown only while the
            // tested cursor type is current.
            if (Presentation.PresentationCursorController.CurrentCursor is SquadronMissileStrikeCursor)
            {
                UserInstructionWindow.ShowForCursor(TextUtils.Localize("%UserInstructionWindowNuclearStrikeCursorTitle", remainingUnits));
            }
            else
            {
                UserInstructionWindow.Hide();
            }
        }

        /// <summary>
        /// One group name is passed by reference to every StartFeedback call in this class, placing
        /// all bombardment feedbacks under it.
        /// </summary>
        private static StaticString feedbackGroupName = new StaticString("BombardmentFeedbacks");
    }
}
