/*
 * Turns a 2D input axis into discrete steps of -1, 0 or 1 per axis, and paces repeated scrolls
 * against an interval derived from a scrolls-per-second rate.
 */
using System;
using Cyrotor;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
    public static class DiscreteScrollUtils
    {
        /// <summary>
        /// A value of axis update that triggers a discrete scroll if it is above this value
        /// </summary>
        public const float DiscreteScrollThreshold = 0.5f;

        public static bool ShouldDiscreteScroll (DateTime lastScrollTime, float scrollsPerSecond)
        {
            var now = DateTime.Now;
            // For example, 4 scrolls per second gives a 0.25 s interval, so a call 0.3 s after the
            // last scroll returns true.
            TimeSpan scrollRate = CalculateScrollRate (scrollsPerSecond);
            if (now - lastScrollTime >= scrollRate)
                return true;

            return false;
        }

        public static int GetScrollHorizontalStep (Vector2 axisUpdate2D)
        {
            // An axis value of exactly ±0.5 counts as a step, and anything strictly between gives
            // 0.
            if (axisUpdate2D.x >= DiscreteScrollThreshold)
                return 1;

            if (axisUpdate2D.x <= -DiscreteScrollThreshold)
                return -1;

            return 0;
        }

        public static int GetScrollVerticalStep (Vector2 axisUpdate2D)
        {
            if (axisUpdate2D.y >= DiscreteScrollThreshold)
                return 1;

            if (axisUpdate2D.y <= -DiscreteScrollThreshold)
                return -1;

            return 0;
        }

        private static TimeSpan CalculateScrollRate (float scrollsPerSecond)
        {
            // A zero or negative rate yields TimeSpan.MaxValue, so ShouldDiscreteScroll then never
            // allows a scroll.
            if (scrollsPerSecond <= float.Epsilon)
            {
                Diagnostics.LogError (
                        string.Format ("Provided scrolls per second is invalid: {0}", scrollsPerSecond));
                return TimeSpan.MaxValue;
            }

            double scrollRateSecondsStep = 1.0 / scrollsPerSecond;
            return TimeSpan.FromSeconds (scrollRateSecondsStep);
        }
    }
}
