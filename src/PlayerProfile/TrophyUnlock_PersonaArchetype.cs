/*
 * Turns a serialized one-based archetype index into an Archetype flag value when initialized.
 */
using System;
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.AI;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class TrophyUnlock_PersonaArchetype : TrophyUnlock
    {
        public override void Initialize()
        {
            if (this.archetypeIndexToUnlock > 0)
            {
                // Index n sets bit n-1, since subtraction binds tighter than the shift: index 1
                // gives 1, index 3 gives 4; zero or negative indexes give 0.
                this.ArchetypeToUnlock = (Archetype)(uint)(1 << this.archetypeIndexToUnlock - 1);
            }
            else
            {
                this.ArchetypeToUnlock = (Archetype)0;
            }
        }

        [NonSerialized]
        public Archetype ArchetypeToUnlock;

        [SerializeField]
        private int archetypeIndexToUnlock;
    }
}
