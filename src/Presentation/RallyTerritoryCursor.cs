/*
 * Cursor for buying a territory for a settlement with money. Activate keeps the settlement GUID,
 * and a left click on an explored tile that belongs to a territory posts the purchase order for
 * that settlement.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class RallyTerritoryCursor : Cursor
	{
		public override void Activate(SimulationEntityGUID simulationEntityGUID)
		{
			base.Activate(simulationEntityGUID);
			this.selectedSettlementGUID = simulationEntityGUID;
		}

		public override void OnClick(MouseButton mouseButton)
		{
			base.OnClick(mouseButton);
			// The base class handles every click before this check.
			if (mouseButton == MouseButton.Left)
			{
				int tileIndex = this.worldPosition.ToTileIndex();
				// A negative tile index or an unexplored tile posts nothing.
				if (tileIndex < 0)
				{
					return;
				}
				if (!Presentation.PresentationVisibilityController.IsTileExplored(tileIndex))
				{
					return;
				}
				int territoryIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].TerritoryIndex;
				// Only territory indices of 0 and above are sent.
				if (territoryIndex > -1)
				{
					SandboxManager.PostOrder(new OrderBuyNeighbourTerritoryWithMoney
					{
						ReceivingSettlementGUID = this.selectedSettlementGUID,
						TerritoryIndex = territoryIndex
					});
				}
			}
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(Cyrotor.Mercury.Data.Tutorial.TutorialDomain.EmpireShell, Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero);
		}

		private SimulationEntityGUID selectedSettlementGUID;
	}
}
