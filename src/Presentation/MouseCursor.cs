/*
 * Declares a fixed set of cursor keys as static readonly StaticString fields, each built once from
 * a literal that matches its own field name, so every user of a key refers to the same shared
 * instance.
 */
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Simulation;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cyrotor.Mercury.Presentation
{
    public static class MouseCursor
    {
        /// <summary>
        /// Fifteen keys in all; being static readonly, each is created during the class's static
        /// initialization and its field cannot be reassigned afterwards.
        /// </summary>
        public static class Keys
        {
            /// <summary>
            /// The literal text equals the field name, here and in every key below.
            /// </summary>
            public static readonly StaticString GodMode = new StaticString("GodMode");

            public static readonly StaticString SimulationEntityPickingMode = new StaticString("SimulationEntityPickingMode");

            public static readonly StaticString LoadingScreen = new StaticString("LoadingScreen");

            public static readonly StaticString Movie = new StaticString("Movie");

            public static readonly StaticString Overlay = new StaticString("Overlay");

            public static readonly StaticString PopupWindow = new StaticString("PopupWindow");

            public static readonly StaticString EditorCursor = new StaticString("EditorCursor");

            public static readonly StaticString BattleActionInProgress = new StaticString("BattleActionInProgress");

            public static readonly StaticString RequestSent = new StaticString("RequestSent");

            public static readonly StaticString Attack = new StaticString("Attack");

            public static readonly StaticString RangeAttack = new StaticString("RangeAttack");

            public static readonly StaticString Move = new StaticString("Move");

            public static readonly StaticString Forbidden = new StaticString("Forbidden");

            public static readonly StaticString DraggableUIElementHovered = new StaticString("DraggableUIElementHovered");

            public static readonly StaticString DraggingUIElement = new StaticString("DraggingUIElement");
        }
    }
}
