/*
 * Cursor for placing a ping on the map. Each time the hovered tile changes, it computes failure
 * flags for the current target filter, stores them in PingPlacementFailureFlags, and raises
 * HoveredTileChanged with them. A left click with no failure flags posts an OrderCreatePingAt for
 * the highlighted tile and returns to the default cursor. A left click with any failure flag is
 * passed to the base cursor instead.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using static Cyrotor.Mercury.UI.Utils;

namespace Cyrotor.Mercury.Presentation
{
    public class PingCursor : Cursor
    {
        /// <summary>
        /// Raised after every position change with the flags just computed, including None.
        /// </summary>
        public event System.Action<PingFailureFlags> HoveredTileChanged;

        public PingContent PingContent;

        public PingTargetFilter PingTargetFilter;

        /// <summary>
        /// Holds the flags from the last position change. OnClick reads them, so it relies on
        /// OnPositionChanged having run for the current tile.
        /// </summary>
        public PingFailureFlags PingPlacementFailureFlags;

        public override void Back()
        {
            Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
        }

        public override void OnClick(MouseButton mouseButton)
        {
            if (mouseButton != MouseButton.Left)
            {
                base.OnClick(mouseButton);
                return;
            }

            // Any failure flag blocks the ping, and the click falls through to the base handling.
            if (this.PingPlacementFailureFlags != PingFailureFlags.None)
            {
                base.OnClick(mouseButton);
                return;
            }

            var order = new OrderCreatePingAt
            {
                Content = this.PingContent,
                TargetFilter = this.PingTargetFilter,
                TileIndex = Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex()
            };

            SandboxManager.PostOrder(order);

            // A successful ping ends the cursor right after posting its order.
            this.Back();
        }

        public override void OnPositionChanged(WorldPosition newPosition, WorldPosition lastPosition)
        {
            base.OnPositionChanged(newPosition, lastPosition);
            
            this.PingPlacementFailureFlags = GetPingFailureFlags(newPosition);

            this.HoveredTileChanged?.Invoke(this.PingPlacementFailureFlags);
        }

        protected override void ActivateTutorialDomain()
        {
            Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.Camera, SimulationEntityGUID.Zero);
        }

        private PingFailureFlags GetPingFailureFlags(WorldPosition cursorPosition)
        {
            // Pings aimed at the owning empire check, in order: the tile is explored, the owner is
            // not the local empire, and the owner is a known major empire. The first failing check
            // decides the flag.
            if (this.PingTargetFilter == PingTargetFilter.OwningEmpire)
            {
                GameSnapshot.Data gameSnapshotData = Snapshots.GameSnapshot.PresentationData;
                int tileIndex = cursorPosition.ToTileIndex();
                // Exploration is checked first; an unexplored tile returns before its territory
                // data is read.
                if (!Presentation.PresentationVisibilityController.IsTileExplored(tileIndex))
                {
                    return PingFailureFlags.TargetIsNotKnown;
                }

                int territoryIndex = gameSnapshotData.LocalEmpireInfo.TileInfo[tileIndex].TerritoryIndex;
                int ownerEmpireIndex = gameSnapshotData.TerritoryInfo[territoryIndex].EmpireIndex;
                if (ownerEmpireIndex == gameSnapshotData.LocalEmpireInfo.EmpireIndex)
                {
                    return PingFailureFlags.TargetIsSelf;
                }

                // An owner index below zero, at or above the major-empire count, or not known to
                // the local empire counts as an unknown target.
                if (ownerEmpireIndex < 0 || ownerEmpireIndex >= gameSnapshotData.NumberOfMajorEmpires || !GameUtils.IsMajorEmpireKnownByLocalEmpire(ownerEmpireIndex))
                {
                    return PingFailureFlags.TargetIsNotKnown;
                }
            }
            else if(this.PingTargetFilter == PingTargetFilter.Allies)
            {
                // Ally pings need at least one major empire allied with the local empire. Any
                // other filter always yields None.
                if(!GameUtils.IsAnyMajorEmpireAlliedWithLocalEmpire(true))
                {
                    return PingFailureFlags.TargetHasNoValidContentForRecipients;
                }
            }

            return PingFailureFlags.None;
        }
    }
}
