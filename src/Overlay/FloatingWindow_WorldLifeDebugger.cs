/*
 * Debug window for the WorldLifeManager of the configured render context. It toggles the manager's
 * statistics collection and, in a scroll view, lists one row per population with its total count
 * and a foldout. An open foldout lists that population's species with non-zero counts, highest
 * first. Statistics arrive as one flat array in which each population takes maxSpecies + 1 slots:
 * the total first, then one slot per species. Foldout states persist in showPop, and one species
 * list is reused as scratch for every expanded population.
 */
using Cyrotor;
using Cyrotor.Framework;
using static Cyrotor.Framework.Application;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Graphics;
using Cyrotor.Graphics.RenderContext;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Terrain.WorldLife;
using Cyrotor.Mercury.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_WorldLifeDebugger : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		private const Single TitleHeight = 22f;

		/// <summary>
		/// Selects which render context's WorldLifeManager the window reads.
		/// </summary>
		[Cyrotor.Graphics.RenderContext.RenderContext]
		[SerializeField]
		private Int32 renderContext;
		/// <summary>
		/// One foldout flag per population index; resized to the population count while drawing.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private Boolean[] showPop;
		[HideInInspector]
		[SerializeField]
		private Vector2 scrollPosition;

		protected IRuntimeService RuntimeService { get; private set; }

		protected override void OnBecomeVisible()
		{
			base.OnBecomeVisible();
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;

			WorldLifeManager worldLifeManager = RenderContextAccess.GetInstance<WorldLifeManager>(this.renderContext);
			if(worldLifeManager != null)
            {
				GUILayout.BeginVertical("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true) });
				bool worldLifeStat = GUILayout.Toggle(worldLifeManager.StatisticsOn, "Statistics On");
				// SetStatistics is called only when the toggle's value differs from the manager's,
				// not every frame.
				if (worldLifeStat != worldLifeManager.StatisticsOn) worldLifeManager.SetStatistics(worldLifeStat);

				this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, new GUILayoutOption[] { GUILayout.MinHeight(500f) });

				GetWorldLifeStatistics(worldLifeManager);
				GUILayout.EndScrollView();
				GUILayout.EndVertical();
				// The vertical group and scroll view are opened and closed only in this branch;
				// returning here keeps the waiting label out of it.
				return;
            }
			GUILayout.Label("Waiting for the worldLifeManager...");
		}

		private void GetWorldLifeStatistics(WorldLifeManager worldLifeManager)
		{
			WorldLifeSettings worldLifeSettings = worldLifeManager.Settings;
			WorldLifeSettings.PopulationStatisticsEntry[] statistics = worldLifeSettings.GetPopulationStatistics();
			AbstractWorldLifePopulation[] populations = worldLifeSettings.Populations;
			Int32 maxSpecies = worldLifeSettings.GetMaxSpecies();

			// showPop is resized to the population count whenever the two differ; existing
			// foldout states are kept.
			if (showPop.Length != populations.Length)
            {
				Array.Resize(ref this.showPop, populations.Length);
            }

			for (int i = 0; i < populations.Length; i++)
			{
				List<AbstractWorldLifeSpecies> allSpecies = populations[i].Species;
				// Start of this population's block in the flat statistics array. With maxSpecies
				// 3, population 0 has its total at index 0 and species at 1–3, and population 1
				// has its total at 4 and species at 5–7.
				int populationOffset = i * (maxSpecies + 1);
				float popuToggleWidth = 32f;
				float popuValueWidth = 96f;

				// One 20-pixel row is split left to right into toggle, count and name. For a row
				// from x 0 to 400, the toggle spans 0–32, the count 32–128 and the name 128–400.
				Rect
					position = GUILayoutUtility.GetRect(0f, 20f),
					nameRect = position;
				Rect countRect = position;
				Rect toggleRect = position;

				toggleRect.width = popuToggleWidth;
				countRect.x = toggleRect.xMax;
				countRect.width = popuValueWidth;

				nameRect.xMin = countRect.xMax;
				GUI.Label(nameRect, populations[i].PopulationName, "PopupWindow.Grid+Header");
				GUI.Label(countRect, statistics[populationOffset].PopulationCount.ToString(), "PopupWindow.Grid");
				// The foldout button shows "-" while open and "+" while closed; its result is
				// stored back so the state lasts across draws.
				this.showPop[i] = GUI.Toggle(toggleRect, this.showPop[i], this.showPop[i] ? "-" : "+", "PopupWindow.Button");
				if (showPop[i])
                {
                    //first get species stats
                    speciesEntries.Clear();
					for (int j = 0; j < allSpecies.Count; j++)
					{

						// Species j of this population is read one slot past the total. Species
						// with a zero count are left out of the list.
						uint speciesCount = statistics[populationOffset + j + 1].PopulationCount;
						if (speciesCount > 0u)
                        {
							speciesEntries.Add(new SpeciesEntry { Name = allSpecies[j].name, Count = speciesCount });
                        }
					}
					// Compare orders by descending count. List.Sort is not stable, so species with
					// equal counts can appear in any order.
					speciesEntries.Sort(SpeciesEntry.Compare);
					for (int j = 0; j < speciesEntries.Count; j++)
                    {
						Rect speciesRect = GUILayoutUtility.GetRect(0f, 20f);
						// Species rows are indented by the toggle width and put the count before
						// the name, matching the header columns.
						speciesRect.xMin += popuToggleWidth;
						Rect speciesNameRect = speciesRect;
						Rect speciesCountRect = speciesRect;
						speciesCountRect.width = popuValueWidth;
						speciesNameRect.xMin = speciesCountRect.xMax;
						GUI.Label(speciesCountRect, speciesEntries[j].Count.ToString(), "PopupWindow.Grid");
						GUI.Label(speciesNameRect, speciesEntries[j].Name, "PopupWindow.Grid");
					}
				}
				

			}
		}

		/// <summary>
		/// Name and count of one species row, collected before sorting.
		/// </summary>
		public struct SpeciesEntry
        {
			public String Name;
			public UInt32 Count;

			/// <summary>
			/// Returns -1 when lhs has the larger count, so larger counts sort first: comparing 12
			/// with 5 gives -1, and comparing 5 with 5 gives 0.
			/// </summary>
			public static Int32 Compare(SpeciesEntry lhs, SpeciesEntry rhs)
            {
				if(lhs.Count == rhs.Count)
                {
					return 0;
                }
				if(lhs.Count > rhs.Count)
                {
					return -1;
                }
				return 1;
            }
        }

		/// <summary>
		/// Cleared before each expanded population is filled, so rows never carry over between
		/// populations or frames.
		/// </summary>
		private List<SpeciesEntry> speciesEntries = new List<SpeciesEntry>();

	}
}
