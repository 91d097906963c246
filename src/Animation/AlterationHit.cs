/*
 * Plays hit sounds and a defender-side effect chosen by the materials of the attacker and the
 * defender. The inspector arrays are copied into dictionaries keyed by material when Load runs,
 * and Unload empties them and unloads the effect assets. StartEvent resolves the two materials
 * from the pawn, collects the matching audio RTPC entries, posts every sound effect with them, and
 * starts the effect for the defender material through the interpreter. StartEvent reads the
 * dictionaries without checking them, so the alteration must be loaded first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
    [CreateAssetMenu(fileName = "new Alteration HIT", menuName = "Cyrotor/Alteration/Alteration Hit", order = 36)]
    public class AlterationHit : Alteration
    {
        #region Fields, Properties

        /// <summary>
        /// Used only for edition, it makes the inspector editable.
        /// </summary>
        public MecanimEvent.SFXEntry[] SoundEffects;
        /// <summary>
        /// Used only for edition, it makes the inspector editable.
        /// </summary>
        public MaterialAudioRTPC[] AttackAudioRTPCPerMaterialForEdition;
        /// <summary>
        /// Used only for edition, it makes the inspector editable.
        /// </summary>
        public MaterialAudioRTPC[] DefendAudioRTPCPerMaterialForEdition;
        /// <summary>
        /// Used only for edition, it makes the inspector editable.
        /// </summary>
        public MaterialVFX[] DefendVFXPerMaterialForEdition;

        /// <summary>
        /// Built from the ForEdition arrays by LoadOrReload. These dictionaries are null before
        /// Load and after Unload.
        /// </summary>
        private Dictionary<string, MaterialAudioRTPC> attackAudioRTPCPerMaterial;
        private Dictionary<string, MaterialAudioRTPC> defendAudioRTPCPerMaterial;
        private Dictionary<string, MaterialVFX> defendVFXPerMaterial;
        /// <summary>
        /// Static, so every AlterationHit instance shares this list. It is cleared at the start of
        /// each StartEvent, so its contents are only valid during one call.
        /// </summary>
        private static List<MaterialAudioRTPC> rtpcList = new List<MaterialAudioRTPC>();

        #endregion Fields, Properties


        #region Public API

        public override void StartEvent(MecanimEvent.ExecutionMode executionMode, AlterationController controller, MecanimEventInterpreter interpreter, MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo)
        {
            // Compute material from the pawn and enemy.
            string attackMaterial;
            string defendMaterial;
            // If the choreography controller cannot resolve materials for this pawn, nothing
            // plays.
            if(!Presentation.Presentation.PresentationChoreographyController.GetMaterialsFromDefender(controller.Pawn, out attackMaterial, out defendMaterial))
            {
                return;
            }

            // Prepare RTPC value list to send to SFXEntry.StartEventWithRTPCs.
            // NOTA BENE: List allocated once to avoid allocs every event.
            rtpcList.Clear();
            MaterialAudioRTPC materialAudioRTPC;
            // A null or empty material skips the lookup, and at most two RTPCs are collected,
            // attacker first. For example, if attack material "A" and defend material "B" are both
            // found, the list holds A's entry followed by B's.
            if (!string.IsNullOrEmpty(attackMaterial) && attackAudioRTPCPerMaterial.TryGetValue(attackMaterial, out materialAudioRTPC))
            {
                rtpcList.Add(materialAudioRTPC);
            }
            if (!string.IsNullOrEmpty(defendMaterial) && defendAudioRTPCPerMaterial.TryGetValue(defendMaterial, out materialAudioRTPC))
            {
                rtpcList.Add(materialAudioRTPC);
            }

            // Execute audioEvents with value of RTPC.
            for (int i = 0; i < SoundEffects.Length; i++)
            {
                // Each sound effect gets the same RTPC list and plays on all audio emitters of the
                // controller.
                SoundEffects[i].StartEventWithRTPCs(executionMode, controller.AudioEmitters, rtpcList);
            }

            // Create particles.
            MaterialVFX vfx;
            // Only the defender material selects an effect, and nothing is spawned when the
            // interpreter is null.
            if (!string.IsNullOrEmpty(defendMaterial) && defendVFXPerMaterial.TryGetValue(defendMaterial, out vfx) && interpreter != null)
            {
                // Bone transforms come from the interpreter's sub-pawn, not the controller's, and
                // the raw offsets and direction vectors of the event are passed for the
                // interpreter to combine.
                interpreter.StartVFXEvent(
                    interpreter.PresentationSubPawn.GetBoneTRS(mecanimEvent.ParentNameToLaunchVFXPosition),
                    mecanimEvent.PositionToLaunchVFX,
                    interpreter.PresentationSubPawn.GetBoneTRS(mecanimEvent.ParentNameToLaunchVFXRotation),
                    mecanimEvent.ForwardToLaunchVFX,
                    mecanimEvent.UpToLaunchVFX,
                    ref vfx.Vfx, 0, false, 0);
            }
        }

        #endregion Public API


        #region Private and Protected Methods

        protected override bool Load()
        {
            // Both steps always run, even when the first one fails, and the result is true only if
            // both succeed.
            bool res1 = base.Load();
            bool res2 = LoadOrReload();
            return res1 && res2;
        }

        protected override void Unload()
        {
            base.Unload();

            // The null checks allow Unload to run before LoadOrReload has created the
            // dictionaries.
            if (attackAudioRTPCPerMaterial != null)
            {
                attackAudioRTPCPerMaterial.Clear();
            }
            if (defendAudioRTPCPerMaterial != null)
            {
                defendAudioRTPCPerMaterial.Clear();
            }
            if (defendVFXPerMaterial != null)
            {
                defendVFXPerMaterial.Clear();
            }

            // Frees every effect asset that LoadOrReload loaded from the same array.
            int length = (DefendVFXPerMaterialForEdition == null) ? 0 : DefendVFXPerMaterialForEdition.Length;
            if (0 < length)
            {
                for (int i = 0; i < length; i++)
                {
                    DefendVFXPerMaterialForEdition[i].Vfx.Unload();
                }
            }

            // Setting these to null makes the next LoadOrReload allocate fresh dictionaries.
            attackAudioRTPCPerMaterial = null;
            defendAudioRTPCPerMaterial = null;
            defendVFXPerMaterial = null;
        }

        /// <summary>
        /// Existing dictionaries are reused after Clear, which makes this callable again. Entries
        /// are stored through the indexer, so a repeated material overwrites the earlier one rather
        /// than throwing: two entries for "X" leave only the second.
        /// </summary>
        private bool LoadOrReload()
        {
            bool success = true;
            if (attackAudioRTPCPerMaterial == null)
            {
                attackAudioRTPCPerMaterial = new Dictionary<string, MaterialAudioRTPC>();
            }
            else
            {
                attackAudioRTPCPerMaterial.Clear();
            }
            for (int i = 0; i < AttackAudioRTPCPerMaterialForEdition.Length; i++)
            {
                var materialAudioRTPC = AttackAudioRTPCPerMaterialForEdition[i];
                string material = materialAudioRTPC.Material;
                attackAudioRTPCPerMaterial[material] = materialAudioRTPC;
            }

            if (defendAudioRTPCPerMaterial == null)
            {
                defendAudioRTPCPerMaterial = new Dictionary<string, MaterialAudioRTPC>();
            }
            else
            {
                defendAudioRTPCPerMaterial.Clear();
            }
            for (int i = 0; i < DefendAudioRTPCPerMaterialForEdition.Length; i++)
            {
                var materialAudioRTPC = DefendAudioRTPCPerMaterialForEdition[i];
                string material = materialAudioRTPC.Material;
                defendAudioRTPCPerMaterial[material] = materialAudioRTPC;
            }

            if (defendVFXPerMaterial == null)
            {
                defendVFXPerMaterial = new Dictionary<string, MaterialVFX>();
            }
            else
            {
                defendVFXPerMaterial.Clear();
            }
            int length = (DefendVFXPerMaterialForEdition == null) ? 0 : DefendVFXPerMaterialForEdition.Length;
            if (0 < length)
            {
                // One effect manager and one doublon-avoidance index are fetched per call and
                // shared by every effect loaded in the loop.
                var fxManager = Graphics.RenderContextAccess.GetInstance<Cyrotor.Graphics.Fx.IFxManager>();
                uint doublonAvoidanceIndex = Cyrotor.Graphics.Fx.FxEvolverMaterial.NextDoublonAvoidanceIndex();
                for (int i = 0; i < length; i++)
                {
                    // A failed effect load does not stop the loop. It makes the overall result
                    // false, but the material is still registered.
                    bool res = DefendVFXPerMaterialForEdition[i].Vfx.Load(name, fxManager, doublonAvoidanceIndex, true);
                    success &= res;

                    string material = DefendVFXPerMaterialForEdition[i].Material;
                    defendVFXPerMaterial[material] = DefendVFXPerMaterialForEdition[i];
                }
            }

            return success;
        }

        #endregion Private and Protected Methods
    }
}
