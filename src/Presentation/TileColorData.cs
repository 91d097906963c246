/*
 * A ScriptableObject asset, created from the Mercury/Production menu, holding tile colour and
 * hatching settings; its Range attributes bound the inspector sliders.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    [CreateAssetMenu(fileName = "TileColorData", menuName = "Mercury/Production/TileColorData")]
    public class TileColorData : ScriptableObject
    {
        [Range(0.0f, 1.0f)]
        public float Alpha;

        [Range(0.0f, 16.0f)]
        public float HatchingScale;

        [Range(0.0f, 1.0f)]
        public float HatchingWidth;

        [Range(0, 3)]
        public int HatchingPattern;

        /// <summary>
        /// Has no Range attribute, so any integer can be entered.
        /// </summary>
        public int HatchingOrientation;

        [Range(0.0f, 1.0f)]
        public float InnerBorderWidth;
    }
}
