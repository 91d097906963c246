/*
 * Lists user maps for the current session and turns a click on a map into a selection request for
 * this panel's own client. PostLoad registers the panel as the list's client and stores the
 * session service; PreUnload detaches both. Refresh needs that service. It fills the list from the
 * user maps when a session exists and clears the list otherwise.
 */
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.MapEditor;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
	public class LobbyScreen_MapsPanel: UIPanel, LobbyScreen_MapsList.IClient, MapsList<LobbyScreen_MapsList_Item, LobbyScreen_MapsList_Item.IClient, LobbyScreen_MapsList.IClient>.IClient {
		[SerializeField]
		private LobbyScreen_MapsList list;

		[System.NonSerialized]
		public LobbyScreen_MapsPanel.IClient Client;
		
		private ISessionService sessionService;
		
		//MapsList.IClient
		void LobbyScreen_MapsList.IClient.OnSelectionRequested(LobbyScreen_MapsList_Item item, bool activate) {
			int itemCount = this.list.AllMapItems.Count;
			for(int i = 0; i < itemCount; i++) {
				LobbyScreen_MapsList_Item other = this.list.AllMapItems[i];
				// Only the requested item is selected when activate is true; when it is false
				// every item is deselected.
				bool select = activate && other == item;
				other.Select(select);
				if(other == item) {
					// The client receives the item's descriptor on activation and null on
					// deactivation, and only once per request.
					TerrainSaveDescriptor? terrainSaveDescriptor = activate ? new TerrainSaveDescriptor?(other.TerrainSaveDescriptor) : null;
					this.Client?.OnMapSelectionRequested(terrainSaveDescriptor);
				}
			}
		}
		void MapsList<LobbyScreen_MapsList_Item, LobbyScreen_MapsList_Item.IClient, LobbyScreen_MapsList.IClient>.IClient.OnRefreshRequested() {
			// A refresh request from the list rebuilds the panel at once instead of only marking
			// it dirty.
			this.Refresh();
		}
		
		public void PostLoad(ISessionService sessionService) {
			this.list.Client = this;
			this.sessionService = sessionService;
		}
		public void PreUnload() {
			this.sessionService = null;
			this.list.Client = null;
		}
		protected override void Refresh() { 
			base.Refresh();
			Cyrotor.Framework.Session.Session session = this.sessionService.Session;
			if(session != null) {
				this.list.Refresh(MapListHelper.UserMaps, session);
			}
			else {
				this.list.Clear();
			}
		}

		#region IClient
		/// <summary>
		/// Receives the chosen map's save descriptor, or null when the selection is cleared.
		/// </summary>
		public interface IClient {
			void OnMapSelectionRequested(TerrainSaveDescriptor? terrainSaveDescriptor);
		}
		#endregion
	}
}
