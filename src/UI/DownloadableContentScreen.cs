/*
 * Window that hosts the DLC list and acts as its client. PostLoad waits for both the Mercury and
 * framework DLC services before wiring up the list. Activation requests add or remove the
 * Activated accessibility through the Mercury service, and every list request ends in Dirtyfy.
 * Refresh rebuilds the list from the Mercury service; the exit input and the main menu button both
 * hide the window.
 */
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using UnityEngine;
using DownloadableContentAccessibility = Cyrotor.Mercury.DigitalDistribution.DownloadableContentAccessibility;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Displays a list of DLC with some information and the opportunity to customize their activation status.
	/// </summary>
	public class DownloadableContentScreen : UIWindow, DownloadableContentList.IClient
	{
		[SerializeField]
		private DownloadableContentList list = null;
		[SerializeField]
		private UIButton mainMenuButton = null;

		private Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService downloadableContentService = null;
		private Cyrotor.Framework.DigitalDistribution.IDownloadableContentService frameworkDownloadableContentService = null;

		public override bool CatchInputEvent(ref InputEvent inputEvent)
		{
			// Base handling wins; only otherwise does an exit event hide the window and consume
			// the input.
			if (base.CatchInputEvent(ref inputEvent))
				return true;

			if (InputEventExtension.IsExitEvent(inputEvent))
			{
				WindowsUtils.HideWindow(this, false);
				return true;
			}
			return false;
		}

		void DownloadableContentList.IClient.OnActivationRequested(DownloadableContentIdentifier identifier, bool activate)
		{
			if (activate)
			{
				this.downloadableContentService.AddAccessibility(identifier, DownloadableContentAccessibility.Activated);
			}
			else
			{
				this.downloadableContentService.RemoveAccessibility(identifier, DownloadableContentAccessibility.Activated);
			}

			this.Dirtyfy();
		}

		void DownloadableContentList.IClient.OnRefreshRequested()
		{
			this.Dirtyfy();
		}

		protected override void Load()
		{
			this.mainMenuButton.LoadIfNecessary();

			base.Load();

			this.mainMenuButton.LeftClick += this.MenuButton_LeftClick;
		}

		protected override void Unload()
		{
			this.mainMenuButton.LeftClick -= this.MenuButton_LeftClick;

			base.Unload();
		}

		protected override IEnumerator PostLoad()
		{
			// The services are awaited in turn before base.PostLoad, so the list receives the
			// framework service and its client only once both are bound.
			yield return Services.DoWaitForBindService<Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService>((service) => this.downloadableContentService = service);
			yield return Services.DoWaitForBindService<Cyrotor.Framework.DigitalDistribution.IDownloadableContentService>((service) => this.frameworkDownloadableContentService = service);
			yield return base.PostLoad();

			this.list.PostLoad(this.frameworkDownloadableContentService);
			this.list.Client = this;
		}

		protected override void PreUnload()
		{
			// Teardown reverses PostLoad: the list's client is cleared and the list unbound before
			// base.PreUnload, and the services are dropped last.
			this.list.Client = null;
			this.list.PreUnload();

			base.PreUnload();

			this.frameworkDownloadableContentService = null;
			this.downloadableContentService = null;
		}

		protected override void Refresh()
		{
			base.Refresh();

			// No session is passed, so the list skips its ownership filter and lists every
			// non-hidden DLC.
			this.list.Refresh(this.downloadableContentService);
		}

		private void MenuButton_LeftClick(IUIButton button)
		{
			WindowsUtils.HideWindow(this, false);
		}
	}
}
