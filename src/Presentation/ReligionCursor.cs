/*
 * Puts the presentation into a religion view while this cursor is active. Activation switches
 * territory rendering and the camera layer to their religion modes, starts three interop snapshots
 * and clears the territory selection. Deactivation stops the base cursor first, then undoes each
 * of those steps in reverse order. The selected territory index is kept here and pushed to the
 * religion cursor snapshot whenever it changes. Back clears an existing selection before it leaves
 * to the default cursor.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.Presentation
{
	public class ReligionCursor : Cursor
	{
		/// <summary>
		/// -1 means no territory is selected; Back tests for a value of 0 or more.
		/// </summary>
		private int selectedTerritoryIndex = -1;

		public int SelectedTerritoryIndex
		{
			get
			{
				return selectedTerritoryIndex;
			}
		}

		public override void Activate(SimulationEntityGUID simulationEntityGUID)
		{
			Presentation.PresentationTerritoryController.SetTerritoryMode(PresentationTerritoryController.TerritoryModes.Religion);
			Presentation.PresentationCameraController.SetCameraLayerModifier(PresentationCameraController.CameraModifierID.Religion);
			Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.Start();
			Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.Start(Cyrotor.Mercury.Interop.TerritoryGraphSnapshot.ActivationFlags.Borders);
			Cyrotor.Mercury.Interop.Snapshots.ReligionTerritoryBlobSnapshot.Start();
			// Placed after the snapshots start so they exist; if the index is already -1, nothing
			// is sent to the snapshot.
			SetSelectedTerritoryIndex(-1);
			Presentation.PresentationNarratorController.StopAudio();
			base.Activate(simulationEntityGUID);
		}

		public override void Deactivate()
		{
			// Teardown mirrors Activate in reverse: the snapshots stop in the opposite order they
			// started, then the camera and territory modes go back to None.
			base.Deactivate();
			Cyrotor.Mercury.Interop.Snapshots.ReligionTerritoryBlobSnapshot.Stop();
			Cyrotor.Mercury.Interop.Snapshots.TerritoryGraphSnapshot.Stop(Cyrotor.Mercury.Interop.TerritoryGraphSnapshot.ActivationFlags.Borders);
			Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.Stop();
			Presentation.PresentationCameraController.SetCameraLayerModifier(PresentationCameraController.CameraModifierID.None);
			Presentation.PresentationTerritoryController.SetTerritoryMode(PresentationTerritoryController.TerritoryModes.None);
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
			// Left clicks are swallowed and right clicks are skipped as well, so only other
			// buttons reach the base cursor.
			if (mouseButton == MouseButton.Left)
			{
				return;
			}
			if (mouseButton != MouseButton.Right)
			{
				base.OnClick(mouseButton);
			}
		}

		/// <summary>
		/// Only a real change of value notifies the snapshot and marks windows dirty, so repeating
		/// the same index does nothing.
		/// </summary>
		public void SetSelectedTerritoryIndex(int territoryIndex)
		{
			if (selectedTerritoryIndex != territoryIndex)
			{
				selectedTerritoryIndex = territoryIndex;
				Cyrotor.Mercury.Interop.Snapshots.ReligionCursorSnapshot.SelectTerritory(selectedTerritoryIndex);
				WindowsUtils.WindowsService.Dirtyfy();
			}
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.ReligionCursor, SimulationEntityGUID.Zero);
		}
	}
}
