/*
 * Draws a floating-window preview of the screen at the screen's aspect ratio, with an overlay
 * marking the zoomed region of the virtual screen. The left mouse button pans that region and the
 * scroll wheel zooms it. Both rectangles fade by a multiplier while the pointer is outside the
 * preview. The resulting zoom and translation are written back to the virtual screen every time
 * the title is drawn.
 */
namespace Cyrotor.Mercury.UI
{
    using System;
    using Cyrotor.Framework.Overlay;
    using Cyrotor.Graphics;
    using UnityEngine;

    public class UIVirtualScreenTester : FloatingWindow
    {
        public Color Background = new Color(1, 1, 1, 0.2f);
        public Color Foreground = new Color(0, 0, 0, 0.3f);
        public float NotHoveredAlphaMultiplier = 0.3f;

        public float MinZoom = 0.25f;
        public float ZoomStep = 0.05f;

        protected override void OnDrawWindowTitle(int instanceId)
        {
            base.OnDrawWindowTitle(instanceId);

            float zoom = VirtualScreen.MagnifyingFactor;
            float x = VirtualScreen.ViewportTranslation.x;
            float y = VirtualScreen.ViewportTranslation.y;

            float aspectRatio = (float)Screen.width / (float)Screen.height;

            Color color = GUI.color;

            float viewportHeightInPixel = base.MinHeight;
            // Preview height is the window's minimum height and width follows the screen aspect;
            // at 1920x1080 with a minimum height of 90 the preview is 160 by 90.
            float viewportWidthInPixel = aspectRatio * viewportHeightInPixel;

            Rect viewportRect = GUILayoutUtility.GetRect(viewportWidthInPixel, viewportWidthInPixel, viewportHeightInPixel, viewportHeightInPixel);

            // Pointer position normalized to the preview, so values from 0 to 1 on both axes mean
            // the pointer is inside it.
            float mouseX = (Event.current.mousePosition.x - viewportRect.xMin) / viewportRect.width;
            float mouseY = (Event.current.mousePosition.y - viewportRect.yMin) / viewportRect.height;

            bool isMouseInPreview = mouseX >= 0 && mouseX <= 1 && mouseY >= 0 && mouseY <= 1;

            Color backgroundColor = this.Background;
            backgroundColor.a *= isMouseInPreview ? 1.0f : this.NotHoveredAlphaMultiplier;
            GUI.color = backgroundColor;
            GUI.DrawTexture(viewportRect, Texture2D.whiteTexture);

            Rect virtualScreenRect = viewportRect;
            // Translation and magnifying factor are fractions of the preview: translation (0.25,
            // 0.25) with factor 0.5 makes the overlay cover the middle half of the preview.
            virtualScreenRect.xMin = viewportRect.x + (viewportRect.width * VirtualScreen.ViewportTranslation.x);
            virtualScreenRect.yMin = viewportRect.y + (viewportRect.height * VirtualScreen.ViewportTranslation.y);
            virtualScreenRect.width = viewportRect.width * VirtualScreen.MagnifyingFactor;
            virtualScreenRect.height = viewportRect.height * VirtualScreen.MagnifyingFactor;

            Color foregroundColor = this.Foreground;
            foregroundColor.a *= isMouseInPreview ? 1.0f : this.NotHoveredAlphaMultiplier;

            GUI.color = foregroundColor;
            GUI.DrawTexture(virtualScreenRect, Texture2D.whiteTexture);
            GUI.color = color;

            if (isMouseInPreview)
            {
                if (Event.current.isMouse && Event.current.button == 0)
                {
                    // Centres the zoomed region on the pointer using the zoom from before this
                    // event: with zoom 0.5 and the pointer at (0.6, 0.4) the translation becomes
                    // (0.35, 0.15).
                    x = mouseX - (0.5f * zoom);
                    y = mouseY - (0.5f * zoom);
                }

                if (Event.current.isScrollWheel)
                {
                    x = mouseX - (0.5f * zoom);
                    y = mouseY - (0.5f * zoom);

                    if (Event.current.delta.y > 0)
                    {
                        // A positive scroll delta grows the region by ZoomStep up to 1, the whole
                        // screen; a negative delta shrinks it down to MinZoom.
                        zoom = Math.Min(zoom + ZoomStep, 1.0f);
                    }
                    else if (Event.current.delta.y < 0)
                    {
                        zoom = Math.Max(zoom - ZoomStep, MinZoom);
                    }
                }
            }

            if (isMouseInPreview)
            {
                var descriptionRect = viewportRect;
                descriptionRect.height = 20;
                GUI.Label(descriptionRect, string.Format("(*, x, y) = ({0:0.00}, {1:0.00}, {2:0.00})", zoom, x, y));
            }

            // Called on every title draw, even without input, in which case it writes back the
            // values read at the start unchanged.
            VirtualScreen.SetMagnifyingFactor(zoom, new Vector2(x, y));
        }
    }
}
