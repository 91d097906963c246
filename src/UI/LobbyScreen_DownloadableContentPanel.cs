/*
 * Shows the downloadable content list in the lobby as read-only. The panel is the list's client
 * between PostLoad and PreUnload. Activation requests from the list are refused with a logged
 * error. On each refresh the list is filled from the current session, or cleared when there is
 * none. A refresh request from the list only marks the panel dirty, so the rebuild waits for the
 * next Refresh.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
	public class LobbyScreen_DownloadableContentPanel: UIPanel, DownloadableContentList.IClient {
		[SerializeField]
		private DownloadableContentList list;

		public void PostLoad(IDownloadableContentService downloadableContentService) {
			this.list.PostLoad(downloadableContentService);
			this.list.Client = this;
		}
		public void PreUnload() {
			// The client is detached before the list's own PreUnload, the reverse of the order in
			// PostLoad.
			this.list.Client = null;
			this.list.PreUnload();
		}
		
		void DownloadableContentList.IClient.OnActivationRequested(DownloadableContentIdentifier identifier, bool activate) {
			Diagnostics.LogError("DownloadableContent Activation cannot be requested from the LobbyScreen");
		}
		void DownloadableContentList.IClient.OnRefreshRequested() {
			this.Dirtyfy();
		}
		
		protected override void OnBeginShow(bool instant) {
			base.OnBeginShow(instant);
			this.list.ReduceAllItems();
		}
		protected override void Refresh() {
			base.Refresh();
			// This looks up the Mercury content service, not the Framework one handed to PostLoad,
			// and skips the refresh while it is absent.
			Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService downloadableContentService = Services.GetService<Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService>();
			if(downloadableContentService == null) {
				return;
			}
			ISessionService sessionService = Services.GetService<ISessionService>();
			Cyrotor.Framework.Session.Session session = sessionService?.Session;
			if(session != null) {
				this.list.Refresh(downloadableContentService, session);
			}
			else {
				this.list.Clear();
			}
		}
	}
}
