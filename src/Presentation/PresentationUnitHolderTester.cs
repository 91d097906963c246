/*
 * Provides a minimal concrete holder that returns fixed answers and runs without audio. It
 * disables audio setup, reports no enemy neighbours, full health and an unsafe state, prefers
 * ranged fight animations, and uses its own transform as the pawn container.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationUnitHolderTester : PresentationUnitHolder
    {
        /// <summary>
        /// Clearing the flag in the constructor takes effect before Awake runs, so no emitter or
        /// audio service is fetched.
        /// </summary>
        public PresentationUnitHolderTester()
        {
            initializeAudio = false;
        }
        public override void CreatePresentationUnit()
        {
        }

        public override void GetCursorInfo(out int priority, out bool hoverable)
        {
            priority = default(int);
            hoverable = false;
        }

        public override List<PresentationUnit> GetEnemyNeighbours(WorldPosition fromTile)
        {
            return new List<PresentationUnit>();
        }

        public override float GetHealthRatio()
        {
            return 1f;
        }

        /// <summary>
        /// Pawns are parented directly under this holder's transform, so a swap moves them into and
        /// out of that transform.
        /// </summary>
        public override Transform GetPawnsContainer()
        {
            return Transform;
        }

        public override bool IsSafe()
        {
            return false;
        }

        public override AnimationMetaState GetPreferredFightAnimationMetaState()
        {
            return AnimationMetaState.Ranged;
        }
    }
}
