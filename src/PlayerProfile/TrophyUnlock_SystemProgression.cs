/*
 * Unlock pairing a PersonaSystemUnlocks type with an integer value; Initialize has nothing to do.
 */
using UnityEngine;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class TrophyUnlock_SystemProgression : TrophyUnlock
    {
        public PersonaSystemUnlocks SystemType;

        public int Value;

        public override void Initialize()
        {
        }
    }
}
