/*
 * Plays impact sound effects whose audio switches depend on the defender's outfit and the
 * attacker's weapon. The switch values come from the sub-pawn's impact info provider, and all
 * sounds are skipped unless both switches are usable. Load prepares the assets of each sound
 * effect before the base load sets the loaded flag. AlterationImpactInfo carries the two switches
 * and checks their validity.
 */
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
    [CreateAssetMenu(fileName = "new AlterationImpact", menuName = "Cyrotor/Alteration/Alteration Impact", order = 37)]
    public class AlterationImpact : Alteration
    {
        #region Fields, Properties

        [SerializeField]
        private MecanimEvent.SFXEntry[] soundEffects = null;

        /// <summary>
        /// A static two-slot buffer shared by every instance and reused for each call to avoid
        /// allocation. Slot 0 holds the defender outfit switch and slot 1 the attacker weapon
        /// switch, and each call overwrites both.
        /// </summary>
        private static readonly AudioSwitchHandle[] StaticAudioSwitchArray = new AudioSwitchHandle[2];

        #endregion Fields, Properties


        #region Public API

        public override void StartEvent(MecanimEvent.ExecutionMode executionMode, AlterationController controller, MecanimEventInterpreter interpreter, MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo)
        {
            // When the provider has no info, the event ends silently without logging.
            if (!controller.SubPawn.AlterationImpactInfoProvider.TryGetAlterationImpactInfo(out var info) )
                return;
            if(!info.IsValid)
            {
                // Warnings are written only when Verbose is set, and only for switches that are
                // null; a non-null handle that is invalid produces no message.
                if (Verbose)
                {
                    if (info.DefenderOutfitAudioSwitch == null)
                    {
                        Diagnostics.LogWarning($"[ALT] AlterationImpact: defenderOutfitAudioSwitch is unset on {controller.SubPawn.PresentationPawnDefinition.Name}.");
                    }
                    if (info.AttackerWeaponAudioSwitch == null)
                    {
                        Diagnostics.LogWarning($"[ALT] AlterationImpact: attackerWeaponAudioSwitch is unset on {controller.SubPawn.PresentationPawnDefinition.Name}.");
                    }
                }

                return;
            }

            var audioSwitchArray = StaticAudioSwitchArray;
            audioSwitchArray[0] = info.DefenderOutfitAudioSwitch;
            audioSwitchArray[1] = info.AttackerWeaponAudioSwitch;

            // A null array counts as zero sound effects.
            int sfxCount = (soundEffects == null) ? 0 : soundEffects.Length;
            for (int i = 0; i < sfxCount; i++)
            {
                soundEffects[i].StartEventWithSwitches(executionMode, controller.AudioEmitters, audioSwitchArray);
            }
        }

        #endregion Public AP

        #region Private and Protected Methods

        protected override bool Load()
        {
            int sfxCount = (soundEffects == null) ? 0 : soundEffects.Length;
            for (int i = 0; i < sfxCount; i++)
            {
                // Assets are loaded before base.Load sets the flag. Only the base result is
                // returned, so asset loading cannot report failure.
                soundEffects[i].LoadAssets(name);
            }

            return base.Load();
        }

        #endregion Private and Protected Methods
    }

    public struct AlterationImpactInfo
    {
        public AudioSwitchHandle DefenderOutfitAudioSwitch;
        public AudioSwitchHandle AttackerWeaponAudioSwitch;

        public bool IsValid
        {
            get
            {
                // Each null check comes before the IsValid read on the same handle, so
                // short-circuiting prevents dereferencing null; both handles must pass.
                return (DefenderOutfitAudioSwitch != null)
                    && (DefenderOutfitAudioSwitch.IsValid)
                    && (AttackerWeaponAudioSwitch != null)
                    && (AttackerWeaponAudioSwitch.IsValid)
                    ;
            }
        }
    }
}
