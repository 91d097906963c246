/*
 * Abstract base for trophy unlocks; TrophyDefinition.Initialize calls Initialize on each unlock in
 * its array.
 */
using UnityEngine;

namespace Cyrotor.Mercury.PlayerProfile
{
    public abstract class TrophyUnlock
    {
        public abstract void Initialize();
    }
}
