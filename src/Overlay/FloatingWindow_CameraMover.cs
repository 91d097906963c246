/*
 * A debug window for the scene's camera mover. Its body only reports whether a mover was found and
 * otherwise shows a fixed release-mode notice. The mover is searched for while drawing, cached in
 * a field and dropped when the window hides, so the search runs again each time the window
 * reopens. DrawVectorBox shows a vector rounded to two decimals. UpdateMaxValues keeps per-axis
 * peaks in vectors such as the two max-value fields.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

using AbstractCameraMover = AbstractMercuryCameraMover;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_CameraMover : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        static readonly float CoordinateBoxMinWidth = 30;
        static readonly float PropertyNameMinWidth = 80;

        bool forceReset = false;

        /// <summary>
        /// Kept out of Unity serialization, so the cached reference is not saved with the window.
        /// </summary>
        [System.NonSerialized]
        AbstractCameraMover cameraMover;

        Vector3 maxScrollWheelVelocity = Vector3.zero;
        Vector3 maxScrollWheelTranslationToDo = Vector3.zero;

        protected override void OnBecomeVisible ()
        {
            base.OnBecomeVisible();
        }

        protected override void OnDrawWindowClientArea (int instanceId)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;

            var boxStyle = GUI.skin.box;
            // PresentationCameraMover is tried first, then any AbstractCameraMover. Unity's Object
            // truth test also treats a destroyed mover as missing, which starts a new search.
            cameraMover = cameraMover ? cameraMover : Object.FindObjectOfType<PresentationCameraMover>();
            cameraMover = cameraMover ? cameraMover : Object.FindObjectOfType<AbstractCameraMover>();
            // Returns before BeginVertical, so no layout group is left open.
            if (!cameraMover)
            {
                GUILayout.Label($"{typeof(AbstractCameraMover)} not loaded");
                return;
            }

            GUILayout.BeginVertical(FloatingWindowManager.Styles.FloatingWindowClientArea, GUILayout.ExpandWidth(true));

            using (new GUILayout.VerticalScope("Box"))
            {
                GUILayout.Label("No debug in release mode");
            }

            GUILayout.EndVertical();
        }

        protected override void OnBecomeInvisible ()
        {
            // Clearing the cache forces a new search the next time the window draws.
            cameraMover = null;
            base.OnBecomeInvisible();
        }

        void DrawVectorBox (string propertyName, Vector3 vector)
        {
            using (new GUILayout.HorizontalScope())
            {
                GUIStyle textureBoxStyle = GUI.skin.box;

                GUILayout.Label(propertyName, GUILayout.MinWidth(PropertyNameMinWidth));
                GUILayout.FlexibleSpace();
                GUILayout.Label("X ");
                // Values are rounded to two decimals, so 1.236 shows as 1.24.
                GUILayout.Label((System.Math.Round(vector.x, 2)).ToString(), textureBoxStyle, GUILayout.MinWidth(CoordinateBoxMinWidth));
                GUILayout.FlexibleSpace();
                GUILayout.Label("Y ");
                GUILayout.Label((System.Math.Round(vector.y, 2)).ToString(), textureBoxStyle, GUILayout.MinWidth(CoordinateBoxMinWidth));
                GUILayout.FlexibleSpace();
                GUILayout.Label("Z ");
                GUILayout.Label((System.Math.Round(vector.z, 2)).ToString(), textureBoxStyle, GUILayout.MinWidth(CoordinateBoxMinWidth));
            }
        }

        void UpdateMaxValues (ref Vector3 maxValues, Vector3 newValues, bool forceReset = false)
        {
            // Each axis keeps the largest absolute value seen, or takes the new absolute value
            // when forceReset is set, even if it is smaller. For example, a max of (2,0,0) with
            // new values (-3,1,-1) becomes (3,1,1); with forceReset, new values (0.5,0,0) give
            // (0.5,0,0). The forceReset parameter hides the field of the same name.
            if ((System.Math.Abs(newValues.x) > maxValues.x) | forceReset)
            {
                maxValues.x = System.Math.Abs(newValues.x);
            }

            if ((System.Math.Abs(newValues.y) > maxValues.y) | forceReset)
            {
                maxValues.y = System.Math.Abs(newValues.y);
            }

            if ((System.Math.Abs(newValues.z) > maxValues.z) | forceReset)
            {
                maxValues.z = System.Math.Abs(newValues.z);
            }
        }
    }
}
