/*
 * Serializable record that pairs a gesture name with an animation clip and the name and type of an
 * Animator parameter. IsValid checks whether a given animator declares a parameter with that name.
 */
using IxlaVio.Lipsync;
using UnityEngine;

[System.Serializable]
public class GestureInstance {
    [SerializeField]
    public string gesture;
    [SerializeField]
    public AnimationClip clip;
    [SerializeField]
    public string triggerName;
    [SerializeField]
    public AnimatorControllerParameterType eventType = AnimatorControllerParameterType.Trigger;

    public GestureInstance(string gesture, AnimationClip clip, string triggerName, AnimatorControllerParameterType eventType) {
        this.gesture = gesture;
        this.clip = clip;
        this.triggerName = triggerName;
        this.eventType = eventType;
    }

    public bool IsValid(Animator animator) {
        // Matches by name only and ignores eventType; an animator with no parameters returns
        // false.
        for (int i = 0; i < animator.parameters.Length; i++) {
            if (animator.parameters[i].name == triggerName) {
                return true;
            }
        }

        return false;
    }
}
