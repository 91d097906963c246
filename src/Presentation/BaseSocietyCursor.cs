/*
 * Base for society-view cursors. Activate switches the camera to the culture layer modifier and
 * the territory display to society mode, starts the society cursor and cultural territory graph
 * snapshots, and stops narrator audio. Deactivate stops both snapshots and resets camera and
 * territory to None. The base Activate and Deactivate run last, after this setup and teardown.
 */
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.Presentation
{
	public abstract class BaseSocietyCursor : Cursor
	{
		public override void Activate(SimulationEntityGUID simulationEntityGUID)
		{
			Presentation.PresentationCameraController.SetCameraLayerModifier(PresentationCameraController.CameraModifierID.Culture);
			Presentation.PresentationTerritoryController.SetTerritoryMode(PresentationTerritoryController.TerritoryModes.Society);

			Snapshots.SocietyCursorSnapshot.Start();
			Snapshots.TerritoryGraphSnapshot.Start(TerritoryGraphSnapshot.ActivationFlags.Cultural);

			Presentation.PresentationNarratorController.StopAudio();

			base.Activate(simulationEntityGUID);
		}

		public override void Deactivate()
		{
			Snapshots.SocietyCursorSnapshot.Stop();
			Snapshots.TerritoryGraphSnapshot.Stop(TerritoryGraphSnapshot.ActivationFlags.Cultural);

			Presentation.PresentationCameraController.SetCameraLayerModifier(PresentationCameraController.CameraModifierID.None);
			Presentation.PresentationTerritoryController.SetTerritoryMode(PresentationTerritoryController.TerritoryModes.None);

			base.Deactivate();
		}

		public override void OnClick(MouseButton mouseButton)
		{
			switch (mouseButton)
			{
			// Left clicks are swallowed here; every other button goes to the base cursor.
			case MouseButton.Left:
				break;
			default:
				base.OnClick(mouseButton);
				break;
			}
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.Society, SimulationEntityGUID.Zero);
		}
	}
}
