/*
 * Raises a mandatory while the error window holds any entries; activation has nothing to do.
 * RegisterSnapshot listens to ErrorWindow.Changed only for the four accessibility levels listed
 * for the running version. Removing the handler before adding it means a repeated registration
 * never subscribes it twice.
 */
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using ErrorWindow = Cyrotor.Mercury.ErrorWindow;
using Application = Cyrotor.Framework.Application;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryExceptionPopup : Mandatory
	{
		public override Cyrotor.Framework.Accessibility Accessibility => Framework.Accessibility.EnabledForPlayer;

		public override int Priority => 0;

		public override void Activate()
		{
			// Nothing to do.
		}

		protected override void RegisterSnapshot()
		{
			switch (Application.Version.Accessibility)
			{
				case Cyrotor.Framework.Accessibility.EnabledForPlayer:
				case Cyrotor.Framework.Accessibility.IntegrationTestOnly:
				case Cyrotor.Framework.Accessibility.DevelopersOnly:
				case Cyrotor.Framework.Accessibility.EnabledForAllInLocal:
					{
						ErrorWindow.Changed -= ErrorWindow_Changed;
						ErrorWindow.Changed += ErrorWindow_Changed;
						break;
					}
			}
		}

		protected override void UnregisterSnapshot()
		{
			ErrorWindow.Changed -= ErrorWindow_Changed;
		}

		protected sealed override bool RefreshData()
		{
			return ErrorWindow.Count != 0;
		}

		private void ErrorWindow_Changed()
		{
			this.Refresh();
		}
	}
}
