/*
 * Squircle-shaped highlight whose single serialized minSize is both the minimum width and the
 * minimum height.
 */
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class HelpLayer_SquircleHighlight : HelpLayer_AbstractHighlight
    {
        [SerializeField, Min(0)]
        private float minSize = 1;

        protected override float MinHeight => minSize;
        protected override float MinWidth => minSize;
    }
}
