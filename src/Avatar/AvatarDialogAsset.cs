/*
 * Holds the dialog lookup for diplomatic avatar reactions: a flat DialogSwitch table indexed by
 * reaction trigger, personality, attitude and gender, whose entries point into DialogContainers.
 * InitializeSwitchOffset must run before any lookup, because the offsets start at -1 and are
 * computed from the enum counts and the number of personality names. TryGetDialogContainer
 * combines the index arithmetic with a range check on the container index. DialogVariation values
 * are ordered by status and compare equal by name.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.Wwise.Audio;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using Cyrotor.Wwise.Event;

namespace Cyrotor.Mercury.Avatar
{
    [CreateAssetMenu(fileName = "AvatarDialogAsset", menuName = "Mercury/Production/Avatar Dialogs", order = 2)]
    public class AvatarDialogAsset : SerializedScriptableObject
    {
        public AudioGameParameterHandleReference AvatarPanoramicAudioHandle;

        /// <summary>
        /// Maps each flat switch index to a position in DialogContainers, so it needs at least
        /// SwitchLength entries for every combination to be readable.
        /// </summary>
        [HideInInspector]
        public int[] DialogSwitch;

        public DialogContainer[] DialogContainers;

        /// <summary>
        /// Stays -1 until InitializeSwitchOffset runs; AreSwitchOffsetInitialized tests for that.
        /// </summary>
        public static int SwitchLength = -1;

        #region EditorOnly

        //index = reactionTrigger + personalityIndex * personalityOffset + attitude * attitudeOffset + isMale * genderOffset
        private static int reactionTriggerCount = DiplomaticDialogId.Count;
        private static int attitudeCount = AvatarAnimationAttitude.Count;
        /// <summary>
        /// Counted with Enum.GetValues, so the gender stride holds only while the Gender values run
        /// from 0 upward without gaps.
        /// </summary>
        private static int genderCount = Enum.GetValues(typeof(Gender)).Length;

        private static int personalityCount = -1;
        private static int personalityOffset = -1;
        private static int attitudeOffset = -1;
        private static int genderOffset = -1;

        private static string noVariationError = "missing DialogMatching csv reference and AudioHandle";
        private static string switchlinkError = "missing SwitchToDialog csv reference";
        private static string nameError = "unknown error";
        private static string animationError = "missing DialogMatching csv reference";
        private static string audioHandleError = "missing AudioHandle";

        //not accessible from scriptableObject, hence "public static"
        public static string AudioHandlePath = "Assets/Data/Audio/Wwise/Events/Diplomacy";

        [HideInInspector]
        public Dictionary<string, AvatarAnimationAttitude.Enum> DialogToAttitude;

        public static bool AreSwitchOffsetInitialized
        {
            get { return personalityCount != -1 && SwitchLength != -1 && personalityOffset != -1 && attitudeOffset != -1 && genderOffset != -1; }
        }

        /// <summary>
        /// A mixed-radix layout in which the trigger varies fastest. With 10 triggers, 3
        /// personalities, 4 attitudes and 2 genders, for example, SwitchLength is 240,
        /// personalityOffset is 10, attitudeOffset is 30 and genderOffset is 120.
        /// </summary>
        public static void InitializeSwitchOffset()
        {
            personalityCount = AvatarPersonalityHelper.PersonalityNames.Length;
            SwitchLength = reactionTriggerCount * personalityCount * attitudeCount * genderCount;
            personalityOffset = reactionTriggerCount;
            attitudeOffset = personalityOffset * personalityCount;
            genderOffset = attitudeOffset * attitudeCount;
        }

        #endregion

        /// <summary>
        /// Returns false with a default container when the switch entry falls outside
        /// DialogContainers. The switch index itself is read from DialogSwitch before that check is
        /// made.
        /// </summary>
        public bool TryGetDialogContainer(out DialogContainer container,
            DiplomaticDialogId.Enum reactionTrigger, int personalityIndex, AvatarAnimationAttitude.Enum attitude, Gender gender)
        {
            container = new DialogContainer();
            int index = EvaluateSwitch(reactionTrigger, personalityIndex, attitude, gender);
            if (DialogContainers == null || DialogContainers.Length <= index || index < 0)
                return false;

            container = DialogContainers[index];

            return true;
        }

        /// <summary>
        /// Turns a failed Result into a one-line message; any Reason not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string FormatErrorMessage(Result result)
        {
            string error;
            switch (result.Reason)
            {
                case Reason.ExtraSegments:
                    error = result.WrongString + " has extra segments (did you put a \"01\" at the end ?).";
                    break;
                case Reason.NotAPersonality:
                    error = result.WrongString + " is not a Personality.";
                    break;
                case Reason.NotAVariation:
                    error = result.WrongString + " is not a variation.";
                    break;
                case Reason.NotAShortGender:
                    error = result.WrongString + " is not a short gender (it has to be M or F)";
                    break;
                case Reason.KeyNotInDialogToAttitude:
                    error = result.WrongString + " is not in the DialogToAttitude CSV.";
                    break;
                case Reason.EmptyName:
                    error = result.WrongString + " is empty";
                    break;
                case Reason.TooFewSegments:
                    error = result.WrongString + " has too few segments.";
                    break;
                case Reason.NotStartingWithPlay:
                    error = result.WrongString + " has to start with \"Play_\".";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return error;
        }

        private enum Reason
        {
            ExtraSegments,
            NotAPersonality,
            NotAVariation,
            NotAShortGender,
            KeyNotInDialogToAttitude,
            EmptyName,
            TooFewSegments,
            NotStartingWithPlay
        }

        private struct Result
        {
            public bool IsValid;
            public string WrongString;
            public Reason Reason;
        }

        //index = reactionTrigger + personality * personalityOffset + attitude * attitudeOffset + gender * genderOffset
        private int EvaluateSwitch(DiplomaticDialogId.Enum reactionTrigger, int personality, AvatarAnimationAttitude.Enum attitude, Gender gender)
        {
            // With the example offsets above, trigger 2, personality 1, attitude 3 and gender 1
            // give 2 + 10 + 90 + 120 = 222, and DialogSwitch[222] holds the container index.
            int index = (int)reactionTrigger
                        + personality * personalityOffset
                        + (int)attitude * attitudeOffset
                        + (int)gender * genderOffset;

            return DialogSwitch[index];
        }
    }

    /// <summary>
    /// One playable line of a dialog, with its animation, gesture, Mecanim value and audio event.
    /// </summary>
    [Serializable]
    public struct DialogVariation : IComparable<DialogVariation>, IEquatable<DialogVariation>
    {
        public string Name;
        public string Animation;
        public AvatarAnimationGesture.Enum Gesture;
        public int MecanimIntValue;
        public AudioEventHandleReference AudioHandle;

        public DialogVariationStatus Status;

        /// <summary>
        /// Orders by Status through enum subtraction, so a lower status sorts first.
        /// </summary>
        public int CompareTo(DialogVariation other)
        {
            return Status - other.Status;
        }

        /// <summary>
        /// Equality uses Name only, so two variations with the same name but different animations
        /// count as equal.
        /// </summary>
        public bool Equals(DialogVariation other)
        {
            return Name == other.Name;
        }
    }
}
