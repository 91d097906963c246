/*
 * Persists two pawn debug flags, show dummies and show lines, in Unity PlayerPrefs under fixed
 * keys, so they are kept between sessions.
 */
using UnityEngine;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.Presentation
{
    public static class PawnsDebug
    {
        private static readonly string ShowDummiesKey = "Cyrotor.Mercury.Pawns.ShowDummies";
        private static readonly string ShowLinesKey = "Cyrotor.Mercury.Pawns.ShowLines";

        public static bool ShowDummies
        {
            get
            {
                // Stored as 1 for true and 0 for false. An unset key defaults to 0, and any value
                // other than 1 reads as false.
                return PlayerPrefs.GetInt(ShowDummiesKey, 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(ShowDummiesKey, (value)?(1):(0));
            }
        }

        public static bool ShowLines
        {
            get
            {
                return PlayerPrefs.GetInt(ShowLinesKey, 0) == 1;
            }
            set
            {
                PlayerPrefs.SetInt(ShowLinesKey, (value) ? (1) : (0));
            }
        }
    }
}
