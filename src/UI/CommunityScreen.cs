/*
 * A full-screen window that hosts several community menus, switched with a row of toggles, plus
 * buttons to leave, to open the encyclopedia in a browser modal and to open the connection screen.
 * PostLoad binds the player profile service and pairs each toggle under the toggles table with the
 * menu at the same index. It then post-loads every menu and binds the encyclopedia service. Input
 * goes to the base window first and then to the selected menu. The connection button title follows
 * the profile connection status and is refreshed whenever the service reports an update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class CommunityScreen : UIWindow
{
	[SerializeField]
	private UIButton mainMenuButton;

	[SerializeField]
	private UIButton encyclopediaButton;

	[SerializeField]
	private UIButton g2gConnectionButton;

	[SerializeField]
	private UILabel g2gConnectionButtonTitle;

	/// <summary>
	/// Shared index into both menus and menuToggles. It stays -1 until the first show picks a menu,
	/// and while it is -1 CatchInputEvent forwards nothing to a menu.
	/// </summary>
	private int currentMenuIndex = -1;

	[SerializeField]
	private List<CommunityMenu> menus;

	[SerializeField]
	private UITransform menuTogglesTable;

	/// <summary>
	/// Filled in PostLoad from the children of menuTogglesTable. Toggle i drives menus[i], so the
	/// toggle order has to match the list order.
	/// </summary>
	private UIToggle[] menuToggles;

	private IPlayerProfileService playerProfileService;

	private IEncyclopediaService encyclopediaService;

	public override bool CatchInputEvent(ref InputEvent inputEvent)
	{
		if (base.CatchInputEvent(ref inputEvent))
		{
			return true;
		}
		// Only the selected menu gets the events that the window itself did not consume.
		if (currentMenuIndex >= 0 && menus[currentMenuIndex].CatchInputEvent(ref inputEvent))
		{
			return true;
		}
		return false;
	}

	protected override IEnumerator PostLoad()
	{
		yield return base.PostLoad();
		// The coroutine waits here until the profile service is bound, because the next line
		// subscribes to it.
		yield return Services.DoWaitForBindService(delegate(IPlayerProfileService service)
		{
			playerProfileService = service;
		});
		playerProfileService.ConnexionUpdated += PlayerProfileService_ConnexionUpdated;
		// Each toggle found here indexes menus, so menus needs at least as many entries as there
		// are toggles.
		menuToggles = menuTogglesTable.GetComponentsInChildren<UIToggle>();
		int toggleCount = menuToggles.Length;
		for (int i = 0; i < toggleCount; i++)
		{
			UIToggle uIToggle = menuToggles[i];
			_ = menus[i];
			uIToggle.UITransform.VisibleSelf = true;
			uIToggle.Switch += MenuToggle_Switch;
		}
		int count = menus.Count;
		for (int j = 0; j < count; j++)
		{
			// Menus post-load one after another, and each finishes before the next one starts.
			yield return menus[j].PostLoad();
		}
		mainMenuButton.LeftClick += MainMenuButton_LeftClick;
		encyclopediaButton.LeftClick += EncyclopediaButton_LeftClick;
		g2gConnectionButton.LeftClick += G2gConnectionButton_LeftClick;
		yield return Services.DoWaitForBindService(delegate(IEncyclopediaService s)
		{
			encyclopediaService = s;
		});
		// Checked once at post-load. If the service is offline, the button stays non-interactive
		// for the life of the window, with a failure tooltip.
		if (!encyclopediaService.IsOnline)
		{
			encyclopediaButton.UITransform.InteractiveSelf = false;
			encyclopediaButton.GetTooltip().Message = FailureUtils.GenerateFailures(FailureFlags.G2GGatewayDown).Translate();
		}
	}

	protected override void PreUnload()
	{
		int toggleCount = menuToggles.Length;
		for (int i = 0; i < toggleCount; i++)
		{
			// Mirrors PostLoad, which made every toggle visible before subscribing to it.
			if (menuToggles[i].UITransform.VisibleSelf)
			{
				menuToggles[i].Switch -= MenuToggle_Switch;
			}
		}
		mainMenuButton.LeftClick -= MainMenuButton_LeftClick;
		encyclopediaButton.LeftClick -= EncyclopediaButton_LeftClick;
		g2gConnectionButton.LeftClick -= G2gConnectionButton_LeftClick;
		int count = menus.Count;
		for (int j = 0; j < count; j++)
		{
			menus[j].PreUnload();
		}
		playerProfileService.ConnexionUpdated -= PlayerProfileService_ConnexionUpdated;
		playerProfileService = null;
		encyclopediaService = null;
		base.PreUnload();
	}

	protected override void OnBeginShow(bool instant)
	{
		base.OnBeginShow(instant);
		// Only the first show picks a menu; later shows reopen the one selected last. Example: if
		// toggle 0 is hidden and toggle 1 is visible and interactive, index 1 is chosen and
		// MenuToggle_Switch syncs every toggle and menu.
		if (currentMenuIndex == -1)
		{
			int count = menus.Count;
			for (int i = 0; i < count; i++)
			{
				UIToggle uIToggle = menuToggles[i];
				if (uIToggle.UITransform.VisibleSelf && uIToggle.UITransform.InteractiveSelf)
				{
					currentMenuIndex = i;
					break;
				}
			}
			MenuToggle_Switch(menuToggles[currentMenuIndex], state: true);
		}
		menus[currentMenuIndex].Show(true);
	}

	protected override void OnEndShow(bool instant)
	{
		base.OnEndShow(instant);
		// The window is registered only from the end of show until the start of hide, so it hides
		// the background only while it is fully shown.
		UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
	}

	protected override void OnBeginHide(bool instant)
	{
		UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);
		base.OnBeginHide(instant);
	}

	protected override void OnEndHide(bool instant)
	{
		// The selected menu is hidden only after the window itself has finished hiding.
		menus[currentMenuIndex].Hide(true);
		base.OnEndHide(instant);
	}

	protected override void Refresh()
	{
		base.Refresh();
		// Picks one of two title keys, depending on whether the status is Connected. This runs
		// again after ConnexionUpdated marks the window dirty.
		g2gConnectionButtonTitle.Text = ((playerProfileService.ConnectionStatus == PlayerProfileConnectionStatus.Connected) ? "%CommunityScreen_G2GConnectionToggleTitle_Connected" : "%CommunityScreen_G2GConnectionToggleTitle");
	}

	private void PlayerProfileService_ConnexionUpdated(ResponseState responseState)
	{
		// Marks the window dirty so that Refresh runs and updates the connection button title.
		Dirtyfy();
	}

	private void MainMenuButton_LeftClick(IUIButton button)
	{
		WindowsUtils.HideWindow(this, true);
	}

	private void EncyclopediaButton_LeftClick(IUIButton button)
	{
		BrowserModalWindow.OpenAddress(encyclopediaService.WikiEndPoint, null, "QRCodeEncyclopedia");
	}

	private void G2gConnectionButton_LeftClick(IUIButton button)
	{
		WindowsUtils.ShowWindow<G2GConnectionScreen>(false);
	}

	private void MenuToggle_Switch(IUIToggle toggle, bool state)
	{
		// The toggle's position in menuToggles becomes the selected index. Every toggle state and
		// menu visibility is then set, so only the matching pair is on.
		currentMenuIndex = Array.IndexOf(menuToggles, toggle);
		int toggleCount = menuToggles.Length;
		for (int i = 0; i < toggleCount; i++)
		{
			bool isCurrentMenu = i == currentMenuIndex;
			menuToggles[i].State = isCurrentMenu;
			menus[i].UpdateVisibility(isCurrentMenu);
		}
	}
}
