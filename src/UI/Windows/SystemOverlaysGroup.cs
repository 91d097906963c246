/*
 * Keeps a set of overlay windows in line with the shared UI state. PostLoad caches the tooltip,
 * magnifying-toggle and help-layer windows. Refresh walks the group's windows and shows or hides
 * the watermark, the chat and the help layer from the WindowsSharedData snapshot. SpecificUpdate
 * ticks the tooltip and recomputes the magnifying toggle, and FillSharedData reports whether the
 * help layer is open. SpecificUpdate uses the cached windows without null checks, so it relies on
 * PostLoad having run first.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Screen;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Windows
{
	/// <summary>
	/// Specific group to show/hide important windows during most of the game (interface and cinematic ones for example).
	/// </summary>
	public class SystemOverlaysGroup : WindowsGroup
	{
		#region Fields
		private MercuryTooltipWindow tooltipWindow;

		private MagnifyingToggleWindow magnifyingToggleWindow;

		private HelpLayerScreen helpLayerScreen;

		/// <summary>
		/// Last visibility pushed to the magnifying toggle. It starts false, so the window is only
		/// touched when the computed value differs from this cache.
		/// </summary>
		private bool magnificationToggleVisibility;
		#endregion

		#region Overrides of WindowsGroup
		public override void PostLoad()
		{
			base.PostLoad();

			this.tooltipWindow = this.GetWindow<MercuryTooltipWindow>();
			this.magnifyingToggleWindow = this.GetWindow<MagnifyingToggleWindow>();
			this.helpLayerScreen = this.GetWindow<HelpLayerScreen>();
		}

		public override void PreUnload()
		{
			this.helpLayerScreen = null;
			this.magnifyingToggleWindow = null;

			this.tooltipWindow = null;
			
			base.PreUnload();
		}

		public override void Refresh(WindowsSharedData data)
		{
			base.Refresh(data);

			// When windows is null, Length is a null int? and the comparison is false, so the loop
			// body never runs.
			for (int i = 0; i < this.windows?.Length; i++)
			{
				UIWindow window = this.windows[i];
				// The help layer is hidden whenever the browser modal is up, independently of the
				// game-state test further down.
				if (window is HelpLayerScreen && window.Shown && Helpers.WindowsUtils.GetWindow<BrowserModalWindow>().Shown)
				{
					Helpers.WindowsUtils.HideWindow(window);
				}
				
				if (window is WatermarkWindow)
				{
					bool shouldBeShown = (Cyrotor.Framework.Application.Version.Accessibility == Accessibility.StudioInternal || Helpers.RuntimeUtils.HasAnyMod());
					Helpers.WindowsUtils.UpdateWindowVisibility(window, shouldBeShown);
				}
				else if (window is ChatWindow chatWindow)
				{
					// Chat follows IsChatAllowed on every refresh, so it hides again as soon as
					// any condition there fails.
					Helpers.WindowsUtils.UpdateWindowVisibility(chatWindow, this.IsChatAllowed(data));
				}
				else if (window is HelpLayerScreen && window.Shown && (data.CurrentGameState != WindowsSharedData.GameState.InGame || data.ShouldHideHelpLayer))
				{
					Helpers.WindowsUtils.HideWindow(window);
				}
			}
		}

		public override void SpecificUpdate()
		{
			base.SpecificUpdate();
			this.tooltipWindow.Tick();

			// The toggle stays hidden under the loading screen even when ForceAlwaysVisible is
			// set.
			bool shouldShowTheToggle = !LoadingScreen.Visible && (this.magnifyingToggleWindow.ShouldShowToggle || this.magnifyingToggleWindow.ForceAlwaysVisible);
			if (shouldShowTheToggle != this.magnificationToggleVisibility)
			{
				this.magnificationToggleVisibility = shouldShowTheToggle;
				Helpers.WindowsUtils.UpdateWindowVisibility(this.magnifyingToggleWindow, this.magnificationToggleVisibility);
			}
		}

		internal override void FillSharedData(ref WindowsSharedData data)
		{
			base.FillSharedData(ref data);

			data.IsHelpLayerScreenOpened = this.helpLayerScreen?.Shown ?? false;
		}
		#endregion

		#region Private Methods
		private bool IsChatAllowed(WindowsSharedData data)
		{
			// Chat is limited to Staging and InGame. This excludes Loading, which CreateSharedData
			// reports while the loading screen covers staging.
			if (data.CurrentGameState != WindowsSharedData.GameState.Staging && data.CurrentGameState != WindowsSharedData.GameState.InGame)
			{
				return false;
			}

			Session.Session session = Framework.Services.GetService<global::Cyrotor.Framework.Session.ISessionService>()?.Session as Session.Session;
			if (session == null || !session.IsMultiplayerGame)
			{
				return false;
			}

			if (data.AnyInGameFullScreenOpened || data.IsGamePaused || Framework.Services.GetService<IUIService>().IsCameraSequenceRunning)
			{
				return false;
			}

			return true;
		}
		#endregion
	}
}
