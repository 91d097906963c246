/*
 * Shows up to ten player slots in the lobby. PostLoad creates all ten slot views from a sample up
 * front and keeps them in a list indexed like the session slots. Refresh unbinds every view, binds
 * and shows one view per session slot, and hides the rest. Between refreshes, AddSlot, RemoveSlot
 * and UpdateSlot change single views by slot index. A settings panel opened for a slot is
 * refreshed or hidden when that slot changes. The add button asks the lobby screen for one more
 * slot.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
	public class LobbyScreen_LobbySlotsPanel: UIPanel {
		/// <summary>
		/// This is also the number of slot views created, so every session slot index must be below
		/// it.
		/// </summary>
		private const int MaxLobbySlotCount = 10;

		[SerializeField]
		private UITransform lobbySlotsTable;
		[SerializeField]
		private Transform lobbySlotSample;
		[SerializeField]
		private LobbySlot_SettingsPanel lobbySlotSettingsPanel;
		[SerializeField]
		private UIButton addSlotButton;
		
		private List<LobbySlot> allLobbySlots = new List<LobbySlot>();
		private LobbyScreen lobbyScreen;
		private Session.Session session;

		public bool IsSettingsPanelVisible {
			get { return this.lobbySlotSettingsPanel.Shown; }
		}
		public bool IsMultiplayerSave {
			get { return this.lobbyScreen.IsMultiplayerSave; }
		}
		
		public void AddSlot(SessionSlot sessionSlot) {
			// Indexing by slot index needs PostLoad to have filled the list and an Index from 0 to
			// 9.
			LobbySlot lobbySlot = this.allLobbySlots[sessionSlot.Index];
			lobbySlot.Bind(sessionSlot, this.session, this.lobbyScreen, this);
			lobbySlot.Show(instant: false);
		}
		public void RemoveSlot(SessionSlot sessionSlot) {
			LobbySlot lobbySlot = this.allLobbySlots[sessionSlot.Index];
			lobbySlot.Hide(instant: false);
			lobbySlot.Unbind();
			if(this.lobbySlotSettingsPanel.IsAttachedTo(lobbySlot)) {
				this.lobbySlotSettingsPanel.Hide(instant: false);
			}
			
			// When spectators are allowed and the local member no longer holds any slot after a
			// removal, the whole lobby screen is marked dirty.
			if(this.session.Metadata.GetMetadata<bool>("AllowSpectator") &&
				!this.session.Slots.TryGetSlot(this.session.LocalMember, out SessionSlot localSessionSlot)) {
				this.lobbyScreen.Dirtyfy();
			}
		}
		public void UpdateSlot(SessionSlot sessionSlot) {
			LobbySlot lobbySlot = this.allLobbySlots[sessionSlot.Index];
			// A view now bound to a different slot object is not touched by this update.
			if(lobbySlot.SessionSlot != sessionSlot) {
				return;
			}
			lobbySlot.Dirtyfy();
			if(this.lobbySlotSettingsPanel.IsAttachedTo(lobbySlot)) {
				this.lobbySlotSettingsPanel.RefreshNow();
			}
		}

		public void ShowSettingsPanel(LobbySlot lobbySlot) {
			this.lobbySlotSettingsPanel.Bind(lobbySlot, this.session);
			this.lobbySlotSettingsPanel.Show(instant: false);
		}
		public void HideSettingsPanel() {
			if(this.IsSettingsPanelVisible) {
				// The panel is hidden instantly, unlike the animated hides elsewhere in this
				// panel, and is then unbound.
				this.lobbySlotSettingsPanel.Hide(instant: true);
				this.lobbySlotSettingsPanel.Unbind();
			}
		}

		internal void PostLoad(LobbyScreen lobbyScreen) {
			this.lobbyScreen = lobbyScreen;
			// All ten views exist from here on; the session's slot count decides which are
			// visible, not which are created.
			this.lobbySlotsTable.ReserveChildren(MaxLobbySlotCount, this.lobbySlotSample, "Item");
			foreach(LobbySlot lobbySlot in this.lobbySlotsTable.GetChildren<LobbySlot>(isRecursive: false)) {
				this.allLobbySlots.Add(lobbySlot);
			}
			// The add button becomes a child of the slot table, alongside the slot views.
			this.addSlotButton.transform.SetParent(this.lobbySlotsTable.transform);
			this.lobbySlotSettingsPanel.PostLoad(this.lobbyScreen, this);
		}
		internal void PreUnload() {
			this.lobbySlotSettingsPanel.PreUnload();
			this.allLobbySlots.Clear();
			this.lobbyScreen = null;
		}
		internal void SetSession(Session.Session session) {
			this.session = session;
		}

		protected override void Load() {
			this.addSlotButton.LoadIfNecessary();
			base.Load();
			this.addSlotButton.LeftClick += this.AddSlotButton_LeftClick;
		}
		protected override void Unload() {
			this.addSlotButton.LeftClick -= this.AddSlotButton_LeftClick;
			base.Unload();
		}
		protected override void Refresh() {
			if(this.session == null) {
				return;
			}
			// Every view is unbound first. For example, going from 4 slots to 3 leaves view 3
			// unbound, and the loop below hides it.
			for(int index = 0; index < MaxLobbySlotCount; index++) {
				this.allLobbySlots[index].Unbind();
			}
			int count = this.session.Slots.Count;
			for(int i = 0; i < count; i++) {
				LobbySlot lobbySlot = this.allLobbySlots[i];
				lobbySlot.Bind(this.session.Slots[i], this.session, this.lobbyScreen, this);
				lobbySlot.Show(instant: false);
				if(this.lobbySlotSettingsPanel.IsAttachedTo(lobbySlot)) {
					this.lobbySlotSettingsPanel.Dirtyfy();
				}
			}
			for(int i = count; i < MaxLobbySlotCount; i++) {
				this.allLobbySlots[i].Hide(instant: false);
			}

			// Example: a host with 7 slots on a new save and no map selected sees the button; it
			// is hidden at 10 slots or once a map is selected.
			this.addSlotButton.UITransform.VisibleSelf = this.session.IsHosting && 
													     count < MaxLobbySlotCount &&
													     this.lobbyScreen.IsMultiplayerSave == false &&
													     this.lobbyScreen.IsMapSelected == false;
		}
		
		private void AddSlotButton_LeftClick(IUIButton source) {
			// This repeats the cap that Refresh uses for the button's visibility, in case a click
			// arrives at the limit.
			if(this.session.Slots.Count >= MaxLobbySlotCount) {
				Diagnostics.LogWarning($"Trying to add more than {MaxLobbySlotCount} lobby slots");
				return;
			}
			// The panel creates no view here; it only asks the lobby screen for a slot count one
			// higher.
			this.lobbyScreen.SetSlotCount(this.session.Slots.Count + 1);
		}
	}
}
