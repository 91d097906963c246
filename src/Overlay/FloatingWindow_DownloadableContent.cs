/*
 * Draws a debug window that lists every downloadable content entry with its accessibility flags,
 * plus a button to switch it on or off or to open its purchase page. The two services are looked
 * up lazily. Until both are found, the window shows only a waiting label. Installed content
 * toggles its Activated flag through the downloadable content service. Content that is not
 * installed gets a Shop button, which looks up the digital distribution service only when clicked.
 */
namespace Cyrotor.Mercury.Overlay
{
	using Cyrotor.Framework;
	using Cyrotor.Framework.Overlay;
	using Cyrotor.Framework.Runtime;
	using Cyrotor.Mercury.DigitalDistribution;
	using UnityEngine;

	public class FloatingWindow_DownloadableContent : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		private IRuntimeService runtimeService;
		private IDownloadableContentService downloadableContentService;

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true) });

			if (this.runtimeService == null || this.downloadableContentService == null)
			{
				GUILayout.Label("Waiting for the runtime and downloadable content services...");
				// Services are assigned only during the Layout event, so the Layout and Repaint
				// passes of one frame draw the same set of controls, as IMGUI requires.
				if (Event.current.type == EventType.Layout)
				{
					this.runtimeService = Services.GetService<IRuntimeService>();
					this.downloadableContentService = Services.GetService<IDownloadableContentService>();
				}
			}
			else
			{
				foreach (DownloadableContent downloadableContent in this.downloadableContentService)
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label(downloadableContent.Name.ToString());
					GUILayout.Label(downloadableContent.Accessibility.ToString());
					// Accessibility is a flag set, so this tests only the Installed bit and
					// ignores any other bits.
					if ((downloadableContent.Accessibility & DownloadableContentAccessibility.Installed) != 0)
					{
						if ((downloadableContent.Accessibility & DownloadableContentAccessibility.Activated) != 0)
						{
							if (GUILayout.Button("Deactivate"))
							{
								// Only the Activated flag is removed, so the entry stays Installed
								// and shows the Activate button on the next draw.
								this.downloadableContentService.RemoveAccessibility(downloadableContent.DownloadableContentIdentifier, DownloadableContentAccessibility.Activated);
							}
						}
						else if (GUILayout.Button("Activate"))
						{
							this.downloadableContentService.AddAccessibility(downloadableContent.DownloadableContentIdentifier, DownloadableContentAccessibility.Activated);
						}
					}
					else if (GUILayout.Button("Shop"))
					{
						// The purchase service is the digital distribution service cast with `as`
						// to the framework's own downloadable content interface, which is a
						// different type from the field used above.
						var service = Services.GetService<Cyrotor.Framework.DigitalDistribution.IDigitalDistributionService>() as Cyrotor.Framework.DigitalDistribution.IDownloadableContentService;
						service.OpenPurchaseOverlay(downloadableContent.DownloadableContentIdentifier);
					}

					GUILayout.EndHorizontal();
				}
			}

			GUILayout.EndVertical();
		}
	}
}
