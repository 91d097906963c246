/*
 * Extends the generic maps-list item with three right-side buttons whose left clicks are forwarded
 * to the item's client as download, edit and delete requests. Each request passes the item itself,
 * so one client can serve every row. Load attaches the handlers and hides the download and delete
 * buttons, leaving only edit visible. Unload detaches the handlers in reverse order before the
 * base unloads.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Datastores;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Settings;
using Cyrotor.UI.Texts;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cyrotor.Mercury.UI
{
	public class CommunityScreen_MapsList_Item : MapsList_Item<CommunityScreen_MapsList_Item.IClient>
	{
		public new interface IClient : MapsList_Item<CommunityScreen_MapsList_Item.IClient>.IClient
		{
			void OnDownloadRequested(CommunityScreen_MapsList_Item item);

			void OnEditRequested(CommunityScreen_MapsList_Item item);

			void OnDeleteRequested(CommunityScreen_MapsList_Item item);
		}

		[Header("Right Buttons")]
		[SerializeField]
		private UIButton downloadButton;

		[SerializeField]
		private UIButton editButton;

		[SerializeField]
		private UIButton deleteButton;

		protected override void Load()
		{
			// The buttons are loaded ahead of base.Load and before their LeftClick events are
			// subscribed below.
			downloadButton.LoadIfNecessary();
			editButton.LoadIfNecessary();
			deleteButton.LoadIfNecessary();
			base.Load();
			downloadButton.UITransform.VisibleSelf = false;
			deleteButton.UITransform.VisibleSelf = false;
			downloadButton.LeftClick += DownloadButton_LeftClick;
			editButton.LeftClick += EditButton_LeftClick;
			deleteButton.LeftClick += DeleteButton_LeftClick;
		}

		protected override void Unload()
		{
			deleteButton.LeftClick -= DeleteButton_LeftClick;
			editButton.LeftClick -= EditButton_LeftClick;
			downloadButton.LeftClick -= DownloadButton_LeftClick;
			base.Unload();
		}

		private void DownloadButton_LeftClick(IUIButton obj)
		{
			// Client is null-checked, so a click made while no client is assigned does nothing.
			Client?.OnDownloadRequested(this);
		}

		private void EditButton_LeftClick(IUIButton obj)
		{
			Client?.OnEditRequested(this);
		}

		private void DeleteButton_LeftClick(IUIButton obj)
		{
			Client?.OnDeleteRequested(this);
		}
	}
}
