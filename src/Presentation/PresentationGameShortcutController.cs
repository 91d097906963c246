/*
 * Binds keyboard shortcuts for the game presentation by reflection. DoStart activates the
 * "Presentation.Game" action map, finds every static method carrying PresentationShortcutAttribute
 * in the executing assembly, and subscribes it to its action's Pressed state. One wrapper slot per
 * shortcut ID holds each subscription, so DoShutdown can unsubscribe them all.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
namespace Cyrotor.Mercury.Presentation
{
	public class PresentationGameShortcutController : PresentationController
	{
		/// <summary>
		/// Subscribing with ActionCallback boxes a copy of this struct, so ShortcutDelegate must be
		/// set before Subscribe. Clearing it later in Unbind does not affect that copy.
		/// </summary>
		private struct ShortcutDelegateWrapper
		{
			public Action ShortcutDelegate;

			private ActionSubscriptionID actionSubscriptionId;

			public void Bind(IActionMappingService actionMappingService, string actionName, Action shortcutDelegate)
			{
				ShortcutDelegate = shortcutDelegate;
				actionSubscriptionId = actionMappingService.Subscribe(ActionCallback, actionName, ActionState.Pressed);
			}

			public void Unbind(IActionMappingService actionMappingService)
			{
				ShortcutDelegate = null;
				// Every slot is unbound at shutdown, bound or not; only a positive UID is passed
				// to Unsubscribe.
				if (actionSubscriptionId.UID > 0)
				{
					actionMappingService.Unsubscribe(actionSubscriptionId);
				}
			}

			private void ActionCallback(ActionDefinition actiondefinition, ActionState actionstate)
			{
				// Shortcuts are ignored while GodMode is enabled.
				if (!GodMode.Enabled)
				{
					ShortcutDelegate();
				}
			}
		}

		private ShortcutDelegateWrapper[] shortcutWrapperPerShortcutType;

		public override IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			IActionMappingService service = Services.GetService<IActionMappingService>();
			service.Activate("Presentation.Game", 200, 1);
			Presentation.PresentationGameShortcutController = this;
			BindingFlags bindAttr = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
			// Scans every type in the executing assembly once, at start-up.
			MethodInfo[] shortcutMethods = (from type in Assembly.GetExecutingAssembly().GetTypes().SelectMany((Type type) => from method in type.GetMethods(bindAttr)
					where method.IsStatic && method.GetCustomAttributes(inherit: false).Any((object attribute) => attribute is PresentationShortcutAttribute)
					select method)
				select type).ToArray();
			// Every ShortcutID cast to int must be below this size to index the array.
			int shortcutCount = 33;
			shortcutWrapperPerShortcutType = new ShortcutDelegateWrapper[shortcutCount];
			foreach (MethodInfo methodInfo in shortcutMethods)
			{
				PresentationShortcutAttribute presentationShortcutAttribute = methodInfo.GetCustomAttributes(typeof(PresentationShortcutAttribute), inherit: false)[0] as PresentationShortcutAttribute;
				// With the default format, ShortcutEncyclopediaScreen yields the action name
				// "Presentation.Game.ShortcutEncyclopediaScreen".
				string actionName = string.Format(presentationShortcutAttribute.ActionNameFormat, presentationShortcutAttribute.ShortcutID.ToString());
				// The method must be static, parameterless and return void to fit Action.
				Action shortcutDelegate = (Action)Delegate.CreateDelegate(typeof(Action), methodInfo);
				// Bind runs on the array element itself, not on a copy, so the stored subscription
				// ID survives for DoShutdown.
				shortcutWrapperPerShortcutType[(int)presentationShortcutAttribute.ShortcutID].Bind(service, actionName, shortcutDelegate);
			}
			OnPresentationControllerStarted();
			yield break;
		}

		public override IEnumerator DoShutdown()
		{
			IActionMappingService service = Services.GetService<IActionMappingService>();
			for (int i = 0; i < shortcutWrapperPerShortcutType.Length; i++)
			{
				shortcutWrapperPerShortcutType[i].Unbind(service);
			}
			OnPresentationControllerShutdown();
			Presentation.PresentationGameShortcutController = null;
			yield break;
		}

		[PresentationShortcut(PresentationGameShortcut.ShortcutEncyclopediaScreen)]
		private static void ShortcutEncyclopediaScreen()
		{
			// Toggles the browser window on the encyclopedia endpoint; when the encyclopedia
			// service is offline, nothing happens.
			BrowserModalWindow window = WindowsUtils.GetWindow<BrowserModalWindow>();
			IEncyclopediaService service = Services.GetService<IEncyclopediaService>();
			if (service.IsOnline)
			{
				if (!window.Shown)
				{
					BrowserModalWindow.OpenAddress(service.WikiEndPoint, null, "QRCodeEncyclopedia");
				}
				else
				{
					WindowsUtils.HideWindow(window, false);
				}
			}
		}
	}
}
