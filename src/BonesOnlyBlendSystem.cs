/*
 * Blend system that does nothing but mark itself ready whenever a variable changes.
 */
using UnityEngine;
using IxlaVio.Lipsync;

public class BonesOnlyBlendSystem : BlendSystem {
    public override void OnVariableChanged() {
        isReady = true;
    }
}
