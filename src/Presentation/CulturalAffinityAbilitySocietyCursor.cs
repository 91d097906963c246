/*
 * Lets the player pick a territory for the cultural affinity ability by hovering and
 * left-clicking. The hovered territory is recomputed on each cursor move and cleared while the
 * mouse is over UI, and HoveredTerritoryChanged fires only when the index changes. A left click
 * posts the order only if the snapshot reports no failure flags for that territory, then returns
 * to the society cursor; otherwise IncorrectTerritorySelected is raised.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.Presentation
{
	public class CulturalAffinityAbilitySocietyCursor : BaseSocietyCursor
	{
		public event Action HoveredTerritoryChanged;

		public event Action IncorrectTerritorySelected;

		/// <summary>
		/// Returns -1 when no territory is hovered.
		/// </summary>
		public int SelectedTerritoryIndex
		{
			get
			{
				return this.hoveredTerritoryIndex;
			}
		}

		public override void Activate(SimulationEntityGUID simulationEntityGUID)
		{
			base.Activate(simulationEntityGUID);
			Snapshots.CulturalAffinityCursorSnapshot.Start();
			// Resets to -1, and the event fires only if the index held another value.
			this.SetHoveredTerritoryIndex(-1);
		}

		public override void Deactivate()
		{
			Snapshots.CulturalAffinityCursorSnapshot.Stop();
			base.Deactivate();
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToSocietyCursor();
		}

		public override void OnClick(MouseButton mouseButton)
		{
			// Left clicks are handled here and never reach the base class; a left click with
			// nothing hovered does nothing.
			if (mouseButton == MouseButton.Left)
			{
				if (this.hoveredTerritoryIndex >= 0)
				{
					// A value of 0 means no failure was reported for this territory.
					if (Snapshots.CulturalAffinityCursorSnapshot.PresentationData.FailureFlagsByTerritory[this.hoveredTerritoryIndex] == 0)
					{
						SandboxManager.PostOrder(new OrderUseCulturalAffinity
						{
							TerritoryIndex = this.hoveredTerritoryIndex
						});
						this.Back();
						return;
					}
					Action action = this.IncorrectTerritorySelected;
					if (action == null)
					{
						return;
					}
					action();
				}
				return;
			}
			base.OnClick(mouseButton);
		}

		public override void OnMouseCoveredChanged(bool isMouseCovered)
		{
			base.OnMouseCoveredChanged(isMouseCovered);
			if (isMouseCovered)
			{
				this.SetHoveredTerritoryIndex(-1);
				return;
			}
			this.RefreshHoveredTerritory(this.worldPosition);
		}

		public override void OnPositionChanged(WorldPosition @new, WorldPosition last)
		{
			base.OnPositionChanged(@new, last);
			if (!UIInteractivityManager.IsMouseCovered)
			{
				this.RefreshHoveredTerritory(this.worldPosition);
			}
		}

		private void RefreshHoveredTerritory(WorldPosition hoveredWorldPosition)
		{
			if (!hoveredWorldPosition.IsWorldPositionValid())
			{
				this.SetHoveredTerritoryIndex(-1);
				return;
			}
			// Until the society snapshot has refreshed since it started, its belief data is not
			// read and nothing is hovered.
			if (!Snapshots.SocietyCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				this.SetHoveredTerritoryIndex(-1);
				return;
			}
			int tileIndex = this.worldPosition.ToTileIndex();
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			ref LocalEmpireInfo localEmpireInfo = ref presentationData.LocalEmpireInfo;
			ref EmpireInfo empireInfo = ref presentationData.EmpireInfo[(int)localEmpireInfo.EmpireIndex];
			int territoryIndex = localEmpireInfo.TileInfo[tileIndex].TerritoryIndex;
			ref TerritoryBeliefInfo territoryBeliefInfo = ref Snapshots.SocietyCursorSnapshot.PresentationData.BeliefInfoPerTerritory.Data[territoryIndex];
			// A territory with neither an influencer nor a contestant belief cannot be hovered.
			if (territoryBeliefInfo.InfluencerBeliefIndex == -1 && territoryBeliefInfo.ContestantBeliefIndex == -1)
			{
				this.SetHoveredTerritoryIndex(-1);
				return;
			}
			bool isExplored = true;
			// Without presentation fog of war every tile counts as explored; with it, the tile's
			// exploration bits must share a bit with the local empire's. Example: tile bits 0b0100
			// and empire bits 0b0110 give 0b0100, so the tile is explored.
			if (presentationData.IsPresentationFogOfWarEnabled)
			{
				int explorationBits = empireInfo.ExplorationBits;
				isExplored = ((presentationData.VisibilityInfo.ExplorationMap[tileIndex] & explorationBits) != 0);
			}
			if (isExplored)
			{
				this.SetHoveredTerritoryIndex(territoryIndex);
				return;
			}
			this.SetHoveredTerritoryIndex(-1);
		}

		/// <summary>
		/// Raises HoveredTerritoryChanged only on a change, so repeated refreshes over one
		/// territory fire nothing.
		/// </summary>
		private void SetHoveredTerritoryIndex(int territoryIndex)
		{
			if (this.hoveredTerritoryIndex == territoryIndex)
			{
				return;
			}
			this.hoveredTerritoryIndex = territoryIndex;
			Action hoveredTerritoryChanged = this.HoveredTerritoryChanged;
			if (hoveredTerritoryChanged == null)
			{
				return;
			}
			hoveredTerritoryChanged();
		}

		/// <summary>
		/// -1 means no territory is hovered.
		/// </summary>
		private int hoveredTerritoryIndex = -1;
	}
}
