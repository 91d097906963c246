/*
 * Extends the framework popup window manager with cursor and input handling for the overlay. On
 * builds whose accessibility is Console or higher, the component destroys itself in Awake.
 * Otherwise a coroutine waits for the mouse cursor and interaction services and then subscribes a
 * message handler. Each Update checks whether the mouse is over a drawn popup window and, while
 * the manager is hidden, adds or removes a cursor key. Visibility changes add or remove a separate
 * overlay key. The handler claims certain input messages while the mouse is captured or the
 * overlay is shown.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Interactions;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class PopupWindowManager : Cyrotor.Framework.Overlay.PopupWindowManager
	{
		protected override void Awake()
		{
			base.Awake();
			if(global::Cyrotor.Framework.Application.Version.Accessibility >= global::Cyrotor.Framework.Accessibility.Console)
			{
				// Returning after Destroy keeps the service coroutine from starting, so no
				// subscription is made on these builds.
				UnityEngine.Object.Destroy(this);
				return;
			}
			UnityCoroutine.StartCoroutine(this, DoWaitForBindServices, null);
		}

		protected override void OnVisibilityChanged(EventArgs eventArgs)
		{
			base.OnVisibilityChanged(eventArgs);
			IMouseCursorService service = (IMouseCursorService)Services.GetService<IMouseCursorService>();
			if (service != null)
			{
				if (this.IsVisible)
				{
					service.AddKey(Cyrotor.Mercury.Presentation.MouseCursor.Keys.Overlay);
					return;
				}
				service.RemoveKey(Cyrotor.Mercury.Presentation.MouseCursor.Keys.Overlay);
			}
		}

		protected override void Update()
		{
			base.Update();

			bool cursorInsideWindow = false;
			if (this.PopupWindows != null)
			{
				Vector2 mousePosition = UnityEngine.Input.mousePosition;
				// Input.mousePosition counts y from the bottom, while window rects count it from
				// the top. With a screen height of 1080, a mouse y of 1000 becomes 80.
				mousePosition.y = (mousePosition.y - Screen.height) * -1f;
				foreach (PopupWindow window in this.PopupWindows)
				{
					// Only windows that are actually drawn are tested: visible ones, and only
					// pinned ones while the manager itself is hidden.
					if (window.IsVisible && (this.IsVisible || window.IsPinned))
					{
						if (window.WindowPosition.Contains(mousePosition))
						{
							cursorInsideWindow = true;
							break;
						}
					}
				}
			}

			// The capture flag and the PopupWindow cursor key change only while the manager is
			// hidden. While it is shown, the flag keeps its last hidden-state value and the
			// Overlay key from OnVisibilityChanged is present.
			if (cursorInsideWindow != this.mouseCaptured)
			{
				if (!base.IsVisible)
				{
					this.mouseCaptured = cursorInsideWindow;
					IMouseCursorService service = (IMouseCursorService)Services.GetService<IMouseCursorService>();
					if (service != null)
					{
						if (this.mouseCaptured)
						{
							service.AddKey(Cyrotor.Mercury.Presentation.MouseCursor.Keys.PopupWindow);
							return;
						}
						service.RemoveKey(Cyrotor.Mercury.Presentation.MouseCursor.Keys.PopupWindow);
					}
				}
			}
		}

		private IEnumerator DoWaitForBindServices()
		{
			IInteractionService interactionService = null;
			// Waits for the mouse cursor service first, then for the interaction service, whose
			// instance the callback captures for the subscription below.
			yield return Services.DoWaitForBindService<IMouseCursorService>();
			yield return Services.DoWaitForBindService<IInteractionService>(delegate (IInteractionService service)
			{
				interactionService = service;
			});
			this.interactionID = interactionService.Subscribe(base.GetType().Name, new InteractionManager.Callback(this.MessageHandler), 20, 100);
			yield break;
		}

		/// <summary>
		/// Claims the message when the manager has windows and either the mouse is over a drawn
		/// window or the manager is shown. Otherwise the message is reported as not handled.
		/// </summary>
		private InteractionResponse MessageHandler(ref Message message)
		{
			switch (message.ID)
			{
				case 16:
				case 17:
				case 18:
				case 24:
				case 33:
				case 34:
				case 36:
				case 37:
					if (this.PopupWindows != null && (this.mouseCaptured || base.IsVisible))
					{
						return InteractionResponse.FullyHandled;
					}
					break;
				case 40:
					if (this.PopupWindows != null && (this.mouseCaptured || base.IsVisible))
					{
						// For this ID the message is only marked, by setting bit 16 of UInt16_3,
						// and it still returns NotHandled so later handlers receive it.
						message.Parameter.UInt16_3 |= 16;
					}
					break;
				default:
					// Any ID outside the listed cases throws, so the subscription is expected to
					// deliver only these IDs.
					throw new ArgumentOutOfRangeException();
			}
			return InteractionResponse.NotHandled;
		}

		private InteractionID interactionID;

		private Boolean mouseCaptured;
	}
}
