/*
 * Adds a selected territory index to the society cursor base. The index is reset to -1 after the
 * base activation, and each change is pushed to the society cursor snapshot. Back clears an
 * existing selection before it leaves to the default cursor.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.Presentation
{
	public class SocietyCursor : BaseSocietyCursor
	{
		private int selectedTerritoryIndex = -1;

		public int SelectedTerritoryIndex
		{
			get
			{
				return selectedTerritoryIndex;
			}
		}

        public override void Activate(Simulation.SimulationEntityGUID simulationEntityGUID)
        {
            base.Activate(simulationEntityGUID);
			SetSelectedTerritoryIndex(-1);
		}

		public override void Back()
		{
			if (selectedTerritoryIndex >= 0)
			{
				SetSelectedTerritoryIndex(-1);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			}
		}

		public override void OnClick(MouseButton mouseButton)
		{
			// Right clicks never reach the base cursor; every other button does.
			if (mouseButton != MouseButton.Right)
			{
				base.OnClick(mouseButton);
			}
		}

		public void SetSelectedTerritoryIndex(int territoryIndex)
		{
			// Only a changed index reaches the snapshot and marks the windows dirty.
			if (selectedTerritoryIndex != territoryIndex)
			{
				selectedTerritoryIndex = territoryIndex;
				Snapshots.SocietyCursorSnapshot.SelectTerritory(selectedTerritoryIndex);
				WindowsUtils.WindowsService.Dirtyfy();
			}
		}
	}
}
