/*
 * Value type for one intrusive window entry, built either from a notification (Immersive) or from
 * a mandatory (Extraordinary). It carries the window to bind, an optional audio profile and a sort
 * priority. CompareRef orders entries by ascending priority, puts Extraordinary first when types
 * differ, and falls back to Id when types match. Identity is the pair of type and Id, which both
 * Equals overloads compare.
 */
using System;

using static Cyrotor.AllocFreeSorter;
using Cyrotor.UI.Audio;




namespace Cyrotor.Mercury.UI
{
    public struct IntrusiveData
    {
        public enum Type
        {
            Invalid = 0,
            Immersive = 1,
            Extraordinary = 2,
        }

        /// <summary>
        /// The default value has type Invalid (0), so IsValid is false.
        /// </summary>
        public static readonly IntrusiveData Invalid = default(IntrusiveData);

        public static readonly CompareRef<IntrusiveData> CompareRefFunc = CompareRef;

        public readonly Type IntrusiveType;

        public readonly int Id;

        public readonly IIntrusiveWindow IntrusiveWindow;

        public readonly AudioProfile IntrusiveAudioProfile;

        public readonly int Priority;

        public bool IsDisplayAutomatic;

        public bool HasBeenShown;

        public bool IsValid => this.IntrusiveType != Type.Invalid;

        /// <summary>
        /// Example: two entries with Priority 150, one Extraordinary and one Immersive, return -1
        /// when the Extraordinary one is lhs, so it sorts first. Two Immersive entries with equal
        /// priority sort by Id.
        /// </summary>
        public static int CompareRef(ref IntrusiveData lhs, ref IntrusiveData rhs)
        {
            int result = lhs.Priority.CompareTo(rhs.Priority);

            if (result == 0)
            {
                if (lhs.IntrusiveType == rhs.IntrusiveType)
                {
                    result = lhs.Id.CompareTo(rhs.Id);
                }
                else
                {
                    result = (lhs.IntrusiveType == Type.Extraordinary) ? -1 : 1;
                }
            }

            return result;
        }

        public bool Equals(ref IntrusiveData other)
        {
            return IntrusiveType == other.IntrusiveType && Id == other.Id;
        }

        public bool Equals(Type type, int id)
        {
            return IntrusiveType == type && Id == id;
        }


        public IntrusiveData(NotificationDataWrapper notificationDataWrapper)
        {
            this.IntrusiveType = Type.Immersive;
            this.Id = notificationDataWrapper.Id;
            this.IntrusiveWindow = notificationDataWrapper.GetIntrusiveWindow();
            // Null when the mapper or its immersive data is missing; IntrusiveWindow then falls
            // back to its own initial profile.
            this.IntrusiveAudioProfile = notificationDataWrapper.NotificationUIMapper?.ImmersiveData?.AudioController.Profile;

            this.IsDisplayAutomatic = true;
            this.HasBeenShown = false;
            this.Priority = notificationDataWrapper.IntrusivePriority;
        }

        public IntrusiveData(Mandatory mandatory)
        {
            this.IntrusiveType = Type.Extraordinary;
            this.Id = mandatory.Id;
            this.IntrusiveWindow = mandatory.GetIntrusiveWindow();
            this.IntrusiveAudioProfile = mandatory.MandatoryUIMapper?.ExtraordinaryData?.AudioController.Profile;

            this.IsDisplayAutomatic = mandatory.IsHighestPriority && mandatory.AutoDisplayExtraordinary;
            this.HasBeenShown = false;
            // Mandatory priorities map to 100..199. For example, 250 clamps to 99 and gives 199,
            // and -5 clamps to 0 and gives 100.
            this.Priority = 100 + UnityEngine.Mathf.Clamp(mandatory.Priority, 0, 99);
        }

        public void Refresh(NotificationDataWrapper notificationDataWrapper)
        {
        }

        /// <summary>
        /// Recomputes only the automatic-display flag; identity and priority stay as built.
        /// </summary>
        public void Refresh(Mandatory mandatory)
        {
            this.IsDisplayAutomatic = mandatory.IsHighestPriority && mandatory.AutoDisplayExtraordinary;
        }

    }
}
