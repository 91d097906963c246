/*
 * Floating debug window that reports the terrain audio module's state and lets the user mark it
 * dirty. It resolves its dependencies lazily across frames: first the audio module service from
 * the service registry, then the terrain module from that service. Until each one is found, it
 * shows a waiting label.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Audio;
using Cyrotor.Wwise.Audio;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_TerrainAudioModule : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		/// <summary>
		/// Stays null until a Repaint pass finds it, so the window retries on every repaint while
		/// no service is registered.
		/// </summary>
		private IAudioModulesService AudioModuleService
		{
			get;
			set;
		}

		private TerrainAudioModule TerrainAudioModule
		{
			get;
			set;
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[]
			{
				GUILayout.ExpandWidth(true)
			});
			if (this.AudioModuleService != null)
			{
				if (this.TerrainAudioModule != null)
				{
					GUILayout.BeginHorizontal(Array.Empty<GUILayoutOption>());
					if (GUILayout.Button("Set Dirty", Array.Empty<GUILayoutOption>()))
					{
						this.TerrainAudioModule.SetDirty();
					}
					GUI.enabled = false;
					if (GUILayout.Button("Toggle Debug Layer", Array.Empty<GUILayoutOption>()))
					{
						this.TerrainAudioModule.ToggleDebugLayer();
					}
					GUI.enabled = true;
					GUILayout.EndHorizontal();
					GUILayout.Label(string.Format("Revision: {0}", this.TerrainAudioModule.Revision), Array.Empty<GUILayoutOption>());
					// Shows used against pooled cluster counts, for example "Clusters: 12/32".
					GUILayout.Label(string.Format("Clusters: {0}/{1}", this.TerrainAudioModule.NumberOfUsedClusters, this.TerrainAudioModule.NumberOfPooledClusters), Array.Empty<GUILayoutOption>());
					// Formatted to two decimals, so 3.14159 shows as "3.14 ms".
					GUILayout.Label(string.Format("Duration: {0:0.00} ms", this.TerrainAudioModule.LastBuildClusterDuration), Array.Empty<GUILayoutOption>());
				}
				else
				{
					GUILayout.Label("Waiting for the terrain audio module...", Array.Empty<GUILayoutOption>());
					// Assigned only on Repaint, so the Layout and Repaint passes of one frame draw
					// the same controls; the module's widgets appear from the next frame.
					if (Event.current.type == EventType.Repaint)
					{
						this.TerrainAudioModule = this.AudioModuleService.GetAudioModule<TerrainAudioModule>();
					}
				}
			}
			else
			{
				GUILayout.Label("Waiting for the audio module service...", Array.Empty<GUILayoutOption>());
				if (Event.current.type == EventType.Repaint)
				{
					this.AudioModuleService = Services.GetService<IAudioModulesService>();
				}
			}
			GUILayout.EndVertical();
		}
	}
}
