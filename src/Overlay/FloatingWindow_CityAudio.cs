/*
 * Draws a debug window with two columns side by side in one scroll view. The left column lists
 * settlements and their districts from the current game snapshot's presentation data. The right
 * column shows the cities of the city audio module, with their base-layer and district-layer
 * clusters and the module statistics. The audio module is looked up from the audio modules service
 * during a Repaint event and cached once it is found. Buttons let the user mark the module dirty,
 * reset the statistics, or send the city siren played or stopped audio events for one city.
 */
namespace Cyrotor.Mercury.Overlay
{
    using Cyrotor.Framework;
    using Cyrotor.Framework.Overlay;
    using Cyrotor.Mercury.Audio;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Wwise.Audio;
    using System;
    using UnityEngine;

    public class FloatingWindow_CityAudio : FloatingWindow
	{
		#region FloatingWindow

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;

			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
			{
                this.scroll = GUILayout.BeginScrollView(this.scroll);
                {
					GUILayout.BeginHorizontal();
                    {
                        this.DrawPresentationArea();
                        this.DrawAudioModuleArea();
                    }
					GUILayout.EndHorizontal();
				}
				GUILayout.EndScrollView();
			}
			GUILayout.EndVertical();
		}

		private void DrawPresentationArea()
        {
			GUILayout.BeginVertical(GUILayout.Width(380));
			{
				if (Snapshots.GameSnapshot != null
					&& Snapshots.GameSnapshot.PresentationData != null)
				{
					GUILayout.BeginHorizontal("PopupWindow.Frame");
					{
						// When the toggle is off, it is passed inverted to the district drawer, so
						// districts whose definition category is Undefined are hidden.
						this.showUncetagorized = GUILayout.Toggle(this.showUncetagorized, "Show Uncategorized");
						GUILayout.FlexibleSpace();
					}
					GUILayout.EndHorizontal();

					ArrayWithFrame<SettlementInfo> settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo;
					int count = settlementInfo.Length;
					for (int i = 0; i < count; i++)
					{
						// Using ref reads the array element in place instead of copying the
						// struct.
						ref SettlementInfo settlementItem = ref settlementInfo.Data[i];

						// A negative PoolAllocationIndex marks an unused pool slot.
						if (settlementItem.PoolAllocationIndex < 0)
						{
							continue;
						}

						// Undefined settlements are skipped, and the four listed statuses are
						// drawn. Any other value throws ArgumentOutOfRangeException, which ends
						// this draw.
						switch (settlementItem.SettlementStatus)
						{
							case SettlementStatuses.Undefined:
								continue;
							case SettlementStatuses.Site:
							case SettlementStatuses.City:
							case SettlementStatuses.Town:
							case SettlementStatuses.Conquerable:
								break;
							default: throw new ArgumentOutOfRangeException(nameof(settlementItem.SettlementStatus), settlementItem.SettlementStatus, null);
						}

						this.Draw(settlementItem);
					}
				}
				else
				{
					GUILayout.Label("Waiting for presentation...");
				}
			}
			GUILayout.EndVertical();
		}

		private void DrawAudioModuleArea()
        {
			GUILayout.BeginVertical(GUILayout.Width(380));
			{
				if(this.cityAudioModule != null)
				{
					GUILayout.BeginHorizontal("PopupWindow.Frame");
					{
						if (GUILayout.Button("DIRTY", "PopupWindow.Button"))
						{
							this.cityAudioModule.SetDirty();
						}
                        GUILayout.Label("Debug layers not supported.");
						GUILayout.FlexibleSpace();
					}
					GUILayout.EndHorizontal();

					this.DrawStatistics();

					for (int i = 0; i < this.cityAudioModule.ReadOnlyCities.Count; i++)
					{
						this.Draw(this.cityAudioModule.ReadOnlyCities[i]);
					}
				}
				else
                {
					GUILayout.Label("Waiting for audio module...");

					// The module is only requested during a Repaint event, and the request repeats
					// on each Repaint until a module is returned and cached.
					if (Event.current.type == EventType.Repaint)
					{
						IAudioModulesService audioModulesService = Framework.Services.GetService<IAudioModulesService>();
						this.cityAudioModule = audioModulesService.GetAudioModule<CityAudioModule>();
					}
				}
			}
			GUILayout.EndVertical();
		}

		private void Draw(SettlementInfo settlementInfo)
		{
			GUILayout.BeginVertical(GUIContent.none, "PopupWindow.Frame");
            {
				GUILayout.Label(settlementInfo.EntityName + " (" + settlementInfo.SimulationEntityGUID + ")", "PopupWindow.Heading1");

                string cityInfo = "Empire#" + settlementInfo.EmpireIndex;
                // EmpireIndex is cast to int and used directly as the index into the snapshot's
                // EmpireInfo.
                EmpireInfo empire = Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)settlementInfo.EmpireIndex];
                cityInfo += ", Era" + empire.EraIndex;

                if (settlementInfo.SettlementStatus != SettlementStatuses.Undefined)
                {
                    cityInfo += ", " + settlementInfo.SettlementStatus;
                }

                if (settlementInfo.CityFlags != CityFlags.None)
                {
                    cityInfo += ", " + settlementInfo.CityFlags;
                }

                GUILayout.Label(cityInfo);

				ArrayWithFrame<DistrictInfo> districtInfo = Snapshots.GameSnapshot.PresentationData.DistrictInfo;
				int countDistricts = districtInfo.Length;

				// Every district slot is scanned once for each settlement, so the work grows with
				// settlements times districts.
				for (int d = 0; d < countDistricts; d++)
				{
					DistrictInfo districtItem = districtInfo[d];

					// Skips free or unallocated slots and districts that belong to a different
					// settlement.
					if(districtItem.PoolAllocationIndex < 0 || districtItem.IsAllocated == false)
					{
						continue;
					}

					if(districtItem.SettlementSimulationEntityGUID != settlementInfo.SimulationEntityGUID)
					{
						continue;
					}

					this.Draw(districtItem, !this.showUncetagorized);
				}
			}
			GUILayout.EndVertical();
		}

		private void Draw(DistrictInfo districtInfo, bool excludeUncategorizedDistricts = false)
        {
			// The district definition is found by name in the ConstructibleDefinition database. If
			// none is found, an error is logged and the district is not drawn.
			DistrictDefinition districtDefinition = (DistrictDefinition)Databases.GetDatabase<ConstructibleDefinition>(false).GetValue(districtInfo.DistrictDefinitionName);
			if(districtDefinition == null)
            {
				Diagnostics.LogError($"No ConstructibleDefinition for '{districtInfo.DistrictDefinitionName}'.");
				return;
            }

			// Districts are hidden only when the caller asks for exclusion and the category is
			// Undefined.
			if(excludeUncategorizedDistricts == true
				&& districtDefinition.Category == ConstructibleCategory.Undefined)
            {
				return;
            }

            {
				GUILayout.BeginHorizontal();
				// Indents the district frame by 32 px so it sits under its settlement heading.
				GUILayout.Space(32);
				GUILayout.BeginVertical(GUIContent.none, "PopupWindow.Frame");
				{
					GUILayout.BeginVertical();
					{
						GUILayout.Label(districtInfo.DistrictDefinitionName.ToString(), "PopupWindow.Title");

						string districtLabel = districtDefinition.Category.ToString();
						if (districtInfo.IsMainBorough == true)
						{
							districtLabel += ", IsMainBorough";
						}
						GUILayout.Label(districtLabel);
					}
					GUILayout.EndVertical();
				}
				GUILayout.EndVertical();
				GUILayout.EndHorizontal();
			}
		}

		/// <summary>
		/// Each cluster is drawn as one line listing the TileIndex of each of its districts, each
		/// followed by a space, for example "12 13 20 ".
		/// </summary>
		private void Draw(CityAudioModule.City city)
        {
			GUILayout.BeginVertical("PopupWindow.Frame");
            {
				GUILayout.Label(city.SimulationEntityGUID.ToString(), "PopupWindow.Heading1");
				GUILayout.Label("Empire#" + city.EmpireIndex + ", Era" + city.EraIndex);

				GUILayout.BeginVertical("BaseLayer", "PopupWindow.Frame");
				{
					GUILayout.Space(16);

					foreach (CityAudioModule.Cluster cluster in city.BaseLayerClusters)
					{
						string clusterLabel = string.Empty;
						for (int i = 0; i < cluster.Districts.Count; i++)
						{
							clusterLabel += cluster.Districts.Data[i].TileIndex + " ";
						}
						GUILayout.Label(clusterLabel);
					}
				}
				GUILayout.EndVertical();

				GUILayout.BeginVertical("DistrictLayer", "PopupWindow.Frame");
				{
					GUILayout.Space(16);

					foreach (CityAudioModule.Cluster cluster in city.DistrictLayerClusters)
					{
						string clusterLabel = string.Empty;
						for (int i = 0; i < cluster.Districts.Count; i++)
						{
							clusterLabel += cluster.Districts.Data[i].TileIndex + " ";
						}
						GUILayout.Label(clusterLabel);
					}
				}
				GUILayout.EndVertical();
				GUILayout.BeginHorizontal();
				{
					// soundToStop stays empty unless a button was clicked during this event.
					// Because the second button is checked after the first, it would win if both
					// reported a click.
					StaticString soundToStop = StaticString.Empty;
					if (GUILayout.Button(AudioEvents.CitySirenPlayed.ToString()))
					{
						soundToStop = AudioEvents.CitySirenPlayed;
					}
					if (GUILayout.Button(AudioEvents.CitySirenStopped.ToString()))
					{
						soundToStop = AudioEvents.CitySirenStopped;
					}

					if (!StaticString.IsNullOrEmpty(soundToStop))
                    {
						IAudioModulesService audioModulesService = Framework.Services.GetService<IAudioModulesService>();
						// The chosen event is sent with the city's GUID.
						audioModulesService.SendAudioEvent(soundToStop, city.SimulationEntityGUID);
					}
                }
                GUILayout.EndHorizontal();
            }
			GUILayout.EndVertical();
		}

		private void DrawStatistics()
		{
			// Draws one row with the label on the left and the value pushed to the right by the
			// flexible space.
			Action<string, object> drawStat = (s, o) =>
			{
				GUILayout.BeginHorizontal();
				GUILayout.Label(s, GUILayout.ExpandWidth(false));
				GUILayout.FlexibleSpace();
				GUILayout.Label(o.ToString(), GUILayout.ExpandWidth(false));
				GUILayout.EndHorizontal();
			};

			GUILayout.BeginHorizontal("PopupWindow.Frame");
			{
				GUILayout.BeginVertical();
				{
					// The statistics are read through the CityAudioModule type rather than the
					// cached instance.
					drawStat(nameof(CityAudioModule.Statistics.Computes), CityAudioModule.Statistics.Computes);
					drawStat("Duration (AVG)", CityAudioModule.Statistics.ComputeAverageDuration);
                    drawStat("Duration (last)", CityAudioModule.Statistics.ComputeDuration);

                    if(GUILayout.Button("Reset", GUILayout.Width(50)))
                    {
						CityAudioModule.Statistics.Reset();
					}
				}
				GUILayout.EndVertical();

				GUILayout.Space(16);

				GUILayout.BeginVertical();
				{
					drawStat("Pooled objects", CityAudioModule.Statistics.PooledObjects);
					drawStat("Gets", CityAudioModule.Statistics.PoolGets);
					drawStat("Finds", CityAudioModule.Statistics.PoolFinds);
					drawStat("Find hits", CityAudioModule.Statistics.PoolFindsHits);
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndHorizontal();
		}

		#endregion

		/// <summary>
		/// Stays null until a Repaint event finds the module; while it is null, the right column
		/// shows the waiting label.
		/// </summary>
		private CityAudioModule cityAudioModule;
		private Vector2 scroll = Vector2.zero;
		/// <summary>
		/// Defaults to false, so uncategorized districts are hidden until the toggle is turned on.
		/// </summary>
		private bool showUncetagorized;

	}
}
