/*
 * Unlock naming a persona element by slot prefix and byte key; it needs no setup, so Initialize is
 * empty.
 */
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class TrophyUnlock_PersonaElement : TrophyUnlock
    {
        public PersonaManager.PersonaSlotPrefix ElementPrefix;

        public byte ElementKey;

        public override void Initialize()
        {
        }
    }
}
