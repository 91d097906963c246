/*
 * Lets the player pick a resource deposit on the map to invest in. While the cursor is active it
 * runs the deposit investment snapshot, tracks which deposit lies under the pointer and raises
 * HoveredResourcesDepositChanged when that changes. A left click on a deposit reads that deposit's
 * entry in the snapshot. If no failure flags are set, it posts a buyout order or an investment
 * order depending on the investment type, then leaves the cursor. Deposits are found by a linear
 * scan of the world snapshot's deposit list, matched by tile index.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using System;

namespace Cyrotor.Mercury.Presentation
{
	public class ResourceDepositeInvestmentCursor : Cursor
	{
		/// <summary>
		/// Index of the hovered deposit in the world snapshot's deposit list, or -1 when none. It
		/// is reset on Deactivate so the first hover after the next activation is reported.
		/// </summary>
		private int currentResourcesDepositIndex = -1;

		public event Action<int> HoveredResourcesDepositChanged;
		
		public override void Activate(SimulationEntityGUID simulationEntityGUID)
		{
			base.Activate(simulationEntityGUID);
			Snapshots.ResourceDepositInvestmentCursorSnapshot.Start();
		}

		public override void Deactivate()
		{
			base.Deactivate();
			currentResourcesDepositIndex = -1;
			Snapshots.ResourceDepositInvestmentCursorSnapshot.Stop();
		}

		public override void Back()
		{
			Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		public override void OnClick(MouseButton mouseButton)
		{
			// Cancel cursor
			if (mouseButton == MouseButton.Right)
			{
				Back();
				return;
			}
			// Invalid position
			if (!worldPosition.IsWorldPositionValid())
			{
				return;
			}
			int tileIndex = worldPosition.ToTileIndex();
			int depositIndex = LookForDepositIndexOnSpecifiedTile(tileIndex);
			// No deposit
			if (depositIndex < 0)
			{
				return;
			}
			// depositIndex comes from the world snapshot's list and indexes this investment list
			// unchanged, so both lists must order deposits the same way; the entry is read by ref
			// in place.
			ref ResourceDepositInvestmentInfo invistmentInfo = ref Snapshots.ResourceDepositInvestmentCursorSnapshot.PresentationData.DepositsInfos[depositIndex];
			// Cannot Invest
			if (invistmentInfo.FailureFlags != FailureFlags.None)
			{
				return;
			}
			// Cannot private invest
			if (invistmentInfo.AffinityFailureFlags != AffinityActionFailureFlags.None)
			{
				return;
			}
			// Invalid type
			if (invistmentInfo.InvestmentType == ResourceDepositInvestmentOutcomeType.None)
			{
				// This only logs: the switch below then matches no case, so no order is posted,
				// and the cursor still exits through Back.
				Cyrotor.Diagnostics.LogError($"Resource deposit {depositIndex} has no failure flags and yet has no investment type.");
			}
			switch (invistmentInfo.InvestmentType)
			{
				// Ownership outcomes post a buyout order, while the construction outcomes below
				// post an investment order.
				case ResourceDepositInvestmentOutcomeType.State:
				case ResourceDepositInvestmentOutcomeType.Corporation:
				case ResourceDepositInvestmentOutcomeType.MinorCorporation:
					SandboxManager.PostOrder(new OrderResourceDepositInvestmentBuyout { DepositIndex = depositIndex });
					break;
				case ResourceDepositInvestmentOutcomeType.Construction:
				case ResourceDepositInvestmentOutcomeType.MinorConstruction:
				case ResourceDepositInvestmentOutcomeType.AffinityConstruction:
					SandboxManager.PostOrder(new OrderResourceDepositInvestment { DepositIndex = depositIndex });
					break;
			}
			// Reached only when every check above passed; each early return leaves this cursor
			// active.
			Back();
		}

		public override void OnPositionChanged(WorldPosition newWorldPosition, WorldPosition lastWorldPosition)
		{
			base.OnPositionChanged(newWorldPosition, lastWorldPosition);
			// If position is invalid, remove any highlighting, if needed
			if (!worldPosition.IsWorldPositionValid())
			{
				if (currentResourcesDepositIndex != -1)
				{
					currentResourcesDepositIndex = -1;
					// The event fires only on a transition, so listeners see -1 once when the
					// pointer leaves the valid world.
					HoveredResourcesDepositChanged?.Invoke(-1);
				}
				return;
			}
			// Find if we're on top of a resource deposit
			int tileIndex = worldPosition.ToTileIndex();
			int depositIndex = LookForDepositIndexOnSpecifiedTile(tileIndex);
			// We may need to update, refresh
			if (currentResourcesDepositIndex != depositIndex)
			{
				currentResourcesDepositIndex = depositIndex;
				HoveredResourcesDepositChanged?.Invoke(depositIndex);
			}
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.ResourceDepositInvestmentCursor, SimulationEntityGUID.Zero);
		}

		/// <summary>
		/// Returns the first deposit whose TileIndex matches, or -1 if none does. The cost grows
		/// with the deposit count and is paid on each position change and click.
		/// </summary>
		private int LookForDepositIndexOnSpecifiedTile(int tileIndex)
		{
			Cyrotor.Mercury.Interop.WorldSnapshot.Data worldData = Cyrotor.Mercury.Interop.Snapshots.WorldSnapshot.PresentationData;
			int depositCount = worldData.ResourceDepositInfo.Length;
			for (int i = 0; i < depositCount; i++)
			{
				if (worldData.ResourceDepositInfo[i].TileIndex == tileIndex)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
