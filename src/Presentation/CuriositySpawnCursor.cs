/*
 * Debug cursor that adds or removes curiosities on the highlighted tile while god mode is on.
 * Activate collects the names of the curiosity definitions found in the collectible database,
 * OnDraw shows a tool picker and a scrollable list of those names, and OnClick posts an editor
 * order for the chosen tool.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class CuriositySpawnCursor : Cursor
	{
		public override void Activate(Cyrotor.Mercury.Simulation.SimulationEntityGUID simulationEntityGUID)
		{
			foreach (CollectibleDefinition collectibleDefinition in Databases.GetDatabase<CollectibleDefinition>(false))
			{
				// Only collectibles that are curiosity definitions are listed.
				CuriosityDefinition curiosityDefinition = collectibleDefinition as CuriosityDefinition;
				if (curiosityDefinition != null)
				{
					this.workingCuriosityNames.Add(curiosityDefinition.name);
				}
			}
			this.curiosityDefinition = this.workingCuriosityNames.ToArray();
			base.Activate(simulationEntityGUID);
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		public override void OnClick(MouseButton mouseButton)
		{
			if (mouseButton == MouseButton.Left && GodMode.Enabled)
			{
				// Tool 0 adds the selected curiosity; any other value removes the collectible at
				// the tile.
				if (this.selectedToolIndex == 0)
				{
					// Nothing is added until a curiosity is picked in the list, since the index
					// starts at -1.
					if (this.selectedCuriosityIndex < 0)
					{
						return;
					}
					SandboxManager.PostOrder(new EditorOrderCreateCuriosityAt
					{
						CuriosityDefinitionName = new StaticString(this.curiosityDefinition[this.selectedCuriosityIndex]),
						TileIndex = Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex()
					});
				}
				else
				{
					SandboxManager.PostOrder(new EditorOrderRemoveCollectibleAt
					{
						TileIndex = Presentation.PresentationCursorController.CurrentHighlightedPosition.ToTileIndex()
					});
				}
			}
			// Every click reaches the base class, whatever the button or god mode state.
			base.OnClick(mouseButton);
		}

		public override void OnDraw()
		{
			base.OnDraw();
			this.selectedToolIndex = GUILayout.SelectionGrid(this.selectedToolIndex, this.toolTitles, this.toolTitles.Length, Array.Empty<GUILayoutOption>());
			this.curiositySelectorScrollViewPosition = GUILayout.BeginScrollView(this.curiositySelectorScrollViewPosition, new GUILayoutOption[]
			{
				GUILayout.Height(140f)
			});
			// One entry per row; the returned index points into curiosityDefinition.
			this.selectedCuriosityIndex = GUILayout.SelectionGrid(this.selectedCuriosityIndex, this.curiosityDefinition, 1, Array.Empty<GUILayoutOption>());
			GUILayout.EndScrollView();
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(Cyrotor.Mercury.Data.Tutorial.TutorialDomain.EmpireShell, Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
		}

		private Vector2 curiositySelectorScrollViewPosition = Vector2.zero;

		private string[] curiosityDefinition = new string[0];

		/// <summary>
		/// -1 means no curiosity is picked.
		/// </summary>
		private int selectedCuriosityIndex = -1;

		private int selectedToolIndex;

		private string[] toolTitles = new string[]
		{
			"Add curiosity at",
			"Erase curiosity at"
		};

		private List<string> workingCuriosityNames = new List<string>();
	}
}
