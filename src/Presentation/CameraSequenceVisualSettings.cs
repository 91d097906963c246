/*
 * A ScriptableObject asset holding the visuals for camera-sequence lines: the curve amount, the
 * line styles, the show and hide animation durations and the curve subdivision. It also keeps a
 * revision counter that OnValidate raises, which Unity calls when the asset loads or is edited.
 */
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class CameraSequenceVisualSettings : ScriptableObject
    {
        public static Guid InstanceGuid = new Guid("fc6a99441a6d91048a147f9a5e5e0e02");

        // Trajectory underline
        [Range(0f, 100f)]
        public float Curve;
        public PresentationCameraSequenceController.CameraSequenceLineStyle[] CameraSequenceLineStyles;

        public float ShowAnimationDuration = 0.5f;
        public float HideAnimationDuration = 0.35f;

        // Curve & mask reveal
        public int CurveSubdivision = 10;

        /// <summary>
        /// NonSerialized keeps the counter out of the saved asset, so it starts at 0 each time the
        /// object is loaded.
        /// </summary>
        [System.NonSerialized]
        private int revisionIndex = 0;
        public int RevisionIndex
        {
            get
            {
                return this.revisionIndex;
            }
        }

        protected void OnValidate()
        {
            // Each validation bumps the counter, so a reader that stored an older RevisionIndex
            // can tell the settings have changed.
            ++revisionIndex;
        }
    }
}
