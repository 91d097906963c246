/*
 * Unlock referencing a persona preset definition; Initialize only prepares that reference's static
 * strings, the same step the definitions take for their own references.
 */
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.PlayerProfile
{
    public class TrophyUnlock_PersonaPreset : TrophyUnlock
    {
        [SerializeField]
        [DatatableElementReference(typeof(PersonaPresetDefinition))]
        public Cyrotor.Framework.DatatableElementReference PersonaPresetToUnlock;

        public override void Initialize()
        {
            this.PersonaPresetToUnlock.InitializeStaticStrings();
        }
    }
}
