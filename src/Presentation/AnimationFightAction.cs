/*
 * Carries the outcome of one fight step for animation: which side strikes, an attack type and a
 * defense type, whether the blow is countered, and which side dies. Values are set once through
 * the constructor and then read field by field, and IsInitialized tells whether anything was set.
 */
using Cyrotor;
using Cyrotor.Graphics.Profiling;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public struct AnimationFightAction
    {
        /// <summary>
        /// Both type indices are -1 and every flag is false, so IsInitialized returns false for
        /// this value.
        /// </summary>
        public static readonly AnimationFightAction Unset = new AnimationFightAction(false, false, -1, -1, false, false, false);
        public bool IsAttackerStriker;
        public bool IsDefenderStriker;
        public int AttackType;
        public int DefenseType;
        public bool IsCountered;
        public bool DoesAttackerDie;
        public bool DoesDefenderDie;

        public AnimationFightAction(bool isAttackerStriker, bool isDefenderStriker, int attackType, int defenseType, bool isCountered, bool doesAttackerDie, bool doesDefenderDie)
        {
            this.IsAttackerStriker = isAttackerStriker;
            this.IsDefenderStriker = isDefenderStriker;
            this.AttackType = attackType;
            this.DefenseType = defenseType;
            this.IsCountered = isCountered;
            this.DoesAttackerDie = doesAttackerDie;
            this.DoesDefenderDie = doesDefenderDie;
        }

        public bool IsInitialized()
        {
            // True when at least one side strikes, so any action with both striker flags false
            // counts as uninitialized, whatever its types.
            return this.IsAttackerStriker || this.IsDefenderStriker;
        }
    }
}
