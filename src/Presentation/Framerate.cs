/*
 * Singleton component that smooths unscaled frame time with a moving average and exposes its
 * reciprocal as frames per second.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class Framerate : MonoBehaviour {
        public static Framerate Instance;
        private float deltaTime;
        public float FrameRate { get; private set; }

        protected virtual void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            // Each frame moves the average 10% toward the latest delta, so a single spike shifts
            // the reading only slightly.
            deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
            FrameRate = 1.0f / deltaTime;
        }
    }
}
