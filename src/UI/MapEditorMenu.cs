/*
 * A community menu that lists saved maps and opens the map editor. On Load it registers itself as
 * the maps list client, and it fills the list from MapListHelper.Maps on every refresh. An edit
 * request posts a change to the map editor runtime state, carrying the chosen map's guid and path;
 * the launch button posts the same change with no parameter. The runtime service is bound in
 * PostLoad and cleared in PreUnload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.MapEditor;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI;

public class MapEditorMenu : CommunityMenu, CommunityScreen_MapsList.IClient
{
	[SerializeField]
	private CommunityScreen_MapsList list;

	[SerializeField]
	private SquircleButton accessToModIolearnMoreButton;

	[SerializeField]
	private SquircleButton launchEditorButton;

	private IRuntimeService runtimeService;

	/// <summary>
	/// Called by the list; marking the menu dirty makes Refresh rebuild the list from the current
	/// map set.
	/// </summary>
	public void OnRefreshRequested()
	{
		Dirtyfy();
	}

	void CommunityScreen_MapsList.IClient.OnDeleteRequested(CommunityScreen_MapsList_Item item)
	{
	}

	void CommunityScreen_MapsList.IClient.OnDownloadRequested(CommunityScreen_MapsList_Item item)
	{
	}

	void CommunityScreen_MapsList.IClient.OnEditRequested(CommunityScreen_MapsList_Item item)
	{
		RuntimeStateMapEditorParameter parameter = new RuntimeStateMapEditorParameter(item.TerrainSaveDescriptor.Guid, item.TerrainSaveDescriptor.Path);
		runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_MapEditor), parameter);
	}

	internal override IEnumerator PostLoad()
	{
		yield return base.PostLoad();
		// Binds the runtime service that both the edit handler and the launch handler post state
		// changes through.
		yield return Services.DoWaitForBindService(delegate(IRuntimeService service)
		{
			runtimeService = service;
		});
	}

	internal override void PreUnload()
	{
		runtimeService = null;
		base.PreUnload();
	}

	protected override void Load()
	{
		// Child buttons load before base.Load and before their handlers are wired.
		accessToModIolearnMoreButton.LoadIfNecessary();
		launchEditorButton.LoadIfNecessary();
		base.Load();
		// After load the learn-more button is non-interactive.
		accessToModIolearnMoreButton.UITransform.InteractiveSelf = false;
		accessToModIolearnMoreButton.LeftClick += AccessToModIolearnMoreButton_LeftClick;
		launchEditorButton.LeftClick += LaunchEditorButton_LeftClick;
		list.Client = this;
	}

	protected override void Unload()
	{
		// The list is detached first so that it stops calling back into this menu.
		list.Client = null;
		launchEditorButton.LeftClick -= LaunchEditorButton_LeftClick;
		accessToModIolearnMoreButton.LeftClick -= AccessToModIolearnMoreButton_LeftClick;
		base.Unload();
	}

	protected override void Refresh()
	{
		base.Refresh();
		list.Refresh(MapListHelper.Maps);
	}

	private void AccessToModIolearnMoreButton_LeftClick(IUIButton button)
	{
	}

	private void LaunchEditorButton_LeftClick(IUIButton button)
	{
		runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_MapEditor));
	}
}
