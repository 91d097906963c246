/*
 * Debug panel for the world generator service. It copies the generator's last options to the
 * system clipboard as JSON, and it can also force options parsed from clipboard JSON or clear
 * them. The second button switches between set and clear depending on whether forced options are
 * currently null. Until the service is found, the panel shows a waiting label and looks the
 * service up only on repaint events.
 */
using Cyrotor;
using Cyrotor.Framework;
using static Cyrotor.Framework.Application;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Options;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.WorldGenerator;
using Newtonsoft.Json;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_WorldGeneration : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		protected IWorldGeneratorService GeneratorService { get; private set; }

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true) });
			if (this.GeneratorService != null)
			{
				if (this.GeneratorService.LastGeneratorOptions == null)
				{
					GUILayout.Label("No saved generation option");
				}
				else
				{
					if (GUILayout.Button("Set generation option to clipboard"))
					{
						// Copying is offered only when LastGeneratorOptions exists; otherwise a
						// label takes the button's place.
						GUIUtility.systemCopyBuffer = JsonConvert.SerializeObject(this.GeneratorService.LastGeneratorOptions);
					}
				}

				if (this.GeneratorService.ForcedGeneratorOptions == null)
				{
					if (GUILayout.Button("Set current clipboard as generation option"))
					{
						// The clipboard text is parsed with Json.NET in the click frame. The
						// result replaces ForcedGeneratorOptions, and when it is non-null the next
						// draw shows the clear button instead.
						this.GeneratorService.ForcedGeneratorOptions = JsonConvert.DeserializeObject<WorldGeneratorOptions>(GUIUtility.systemCopyBuffer);
					}
				}
				else
				{
					if (GUILayout.Button("Clear forced generation option"))
					{
						this.GeneratorService.ForcedGeneratorOptions = null;
					}
				}
			}
			else
			{
				GUILayout.Label("Waiting for the generator service...");
				// The lookup happens on Repaint only, so the layout and repaint passes of a frame
				// both see the same null service and emit the same controls.
				if (Event.current.type == EventType.Repaint)
				{
					this.GeneratorService = Services.GetService<IWorldGeneratorService>();
				}
			}
			GUILayout.EndVertical();
		}
	}
}
