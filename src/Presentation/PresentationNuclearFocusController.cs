/*
 * Records the current turn on start and listens for presentation data changes. When the turn
 * changes, it walks the nuclear strikes and stops at the first one that triggers this turn on a
 * visible tile, then stores the turn so each turn is scanned once. It registers itself on
 * Presentation while running and clears that reference on shutdown.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Interop;
using System.Collections;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationNuclearFocusController : PresentationController
    {
        private int lastTurnProcessed = -1;

        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();

            // Seeding with the current turn means the turn already current at start is never
            // scanned.
            this.lastTurnProcessed = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;
            Presentation.PresentationNuclearFocusController = this;

            this.OnPresentationControllerStarted();
            yield break;
        }

        public override IEnumerator DoShutdown()
        {
            // Unsubscribing the same handler that DoStart added stops calls after shutdown.
            Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;
            Presentation.PresentationNuclearFocusController = null;

            this.OnPresentationControllerShutdown();
            yield break;
        }

        private void GameSnapshot_PresentationDataChanged()
        {
            var currentTurnInfo = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            // Data changes within the same turn are ignored.
            if (this.lastTurnProcessed != currentTurnInfo)
            {
                var nuclearStrikesInfoArray = Cyrotor.Mercury.Interop.Snapshots.NuclearStrikeSnapshot.PresentationData.NuclearStrikes;
                var count = nuclearStrikesInfoArray.Length;
                for(int i=0; i < count; i++)
                {
                    var nuclearStrikeInfo = nuclearStrikesInfoArray[i];
                    if (nuclearStrikeInfo.TurnToTrigger == currentTurnInfo && Presentation.PresentationVisibilityController.IsTileVisible(nuclearStrikeInfo.TargetTileIndex))
                    {
                        break;
                    }
                }

                // The turn is read again from the snapshot rather than reusing currentTurnInfo.
                this.lastTurnProcessed = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            }
        }
    }
}
