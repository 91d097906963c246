/*
 * Switches map overlays on or off for a camera sequence and restores them afterwards. On start,
 * each entry in the action's Displays list records its overlay's current visibility in one of the
 * public fields and changes the overlay only if it differs from the requested value. On stop with
 * RestoreAtEnd set, the same entries are walked again and each overlay that changed is set back to
 * its recorded value. Fog of war is not recorded: stop sets it to the inverse of the requested
 * value.
 */
using System;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.Presentation
{
	public class CameraSequenceActionProgress_Display : CameraSequenceActionProgress<CameraSequenceAction_Display>
	{
		/// <summary>
		/// Visibility captured at start for each overlay type and read back on stop; a field is
		/// only meaningful if its type appears in Displays. If a type is listed twice, the second
		/// entry overwrites the value captured by the first.
		/// </summary>
		public bool FrontiersWereVisible;

		public bool GridWasVisible;

		public bool ResourcesWereVisible;

		public bool FeedbacksWereVisible;

		public bool HexagonIconWereVisible;

		protected override void OnActionStart()
		{
			int displayCount = action.Displays.Length;
			for (int i = 0; i < displayCount; i++)
			{
				ref CameraSequenceAction_Display.DisplayPerType display = ref action.Displays[i];
				switch (display.Type)
				{
				case CameraSequenceAction_Display.DisplayType.Frontier:
					FrontiersWereVisible = Presentation.PresentationFrontiersController.FrontiersDisplayed;
					if (FrontiersWereVisible != display.Display)
					{
						Presentation.PresentationFrontiersController.DisplayAllFrontiers(display.Display);
					}
					break;
				case CameraSequenceAction_Display.DisplayType.Grid:
					GridWasVisible = Presentation.PresentationGridController.GridDisplayed;
					if (GridWasVisible != display.Display)
					{
						Presentation.PresentationGridController.DisplayGrid(display.Display);
					}
					break;
				case CameraSequenceAction_Display.DisplayType.Resources:
					ResourcesWereVisible = Presentation.PresentationFimsController.IsFimsRendererVisible;
					if (ResourcesWereVisible != display.Display)
					{
						Presentation.PresentationFimsController.SetOverrallFIMS(display.Display);
					}
					break;
				case CameraSequenceAction_Display.DisplayType.Feedbacks:
					// Feedback visibility is stored as the inverse of the manager's Hide flag.
					FeedbacksWereVisible = !Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.Hide;
					if (FeedbacksWereVisible != display.Display)
					{
						Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.Hide = !display.Display;
					}
					break;
				case CameraSequenceAction_Display.DisplayType.HexagonIcons:
					// Icons count as visible when the render feature is not hidden, so both the
					// stored and the written values are inverted.
					HexagonIconWereVisible = !Presentation.PresentationCameraController.IsRenderFeatureHidden(RenderFeatures.AllImprovementTierIcon);
					if (HexagonIconWereVisible != display.Display)
					{
						Presentation.PresentationCameraController.SetRenderFeatureHidden(RenderFeatures.AllImprovementTierIcon, !display.Display);
					}
					break;
				case CameraSequenceAction_Display.DisplayType.FogOfWar:
					Snapshots.GameSnapshot.SetFogOfWarEnabled(display.Display);
					break;
				default:
					// An unknown display type throws, and any entries before it have already been
					// applied.
					throw new ArgumentOutOfRangeException();
				}
			}
		}

		protected override void OnActionUpdate()
		{
		}

		protected override void OnActionEnd()
		{
		}

		protected override void OnActionStop()
		{
			if (!action.RestoreAtEnd)
			{
				return;
			}
			int displayCount = action.Displays.Length;
			for (int i = 0; i < displayCount; i++)
			{
				ref CameraSequenceAction_Display.DisplayPerType display = ref action.Displays[i];
				switch (display.Type)
				{
				case CameraSequenceAction_Display.DisplayType.Frontier:
					if (FrontiersWereVisible != Presentation.PresentationFrontiersController.FrontiersDisplayed)
					{
						Presentation.PresentationFrontiersController.DisplayAllFrontiers(FrontiersWereVisible);
					}
					break;
				case CameraSequenceAction_Display.DisplayType.Grid:
					if (GridWasVisible != Presentation.PresentationGridController.GridDisplayed)
					{
						Presentation.PresentationGridController.DisplayGrid(GridWasVisible);
					}
					break;
				case CameraSequenceAction_Display.DisplayType.Resources:
					if (ResourcesWereVisible != Presentation.PresentationFimsController.IsFimsRendererVisible)
					{
						Presentation.PresentationFimsController.SetOverrallFIMS(ResourcesWereVisible);
					}
					break;
				case CameraSequenceAction_Display.DisplayType.Feedbacks:
					// Compares against visibility, not the raw Hide flag, before writing Hide
					// back.
					if (FeedbacksWereVisible != !Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.Hide)
					{
						Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.Hide = !FeedbacksWereVisible;
					}
					break;
				case CameraSequenceAction_Display.DisplayType.HexagonIcons:
					if (HexagonIconWereVisible != !Presentation.PresentationCameraController.IsRenderFeatureHidden(RenderFeatures.AllImprovementTierIcon))
					{
						Presentation.PresentationCameraController.SetRenderFeatureHidden(RenderFeatures.AllImprovementTierIcon, !HexagonIconWereVisible);
					}
					break;
				case CameraSequenceAction_Display.DisplayType.FogOfWar:
					// Example: an entry with Display false turns fog off at start and on here,
					// whatever it was before the sequence.
					Snapshots.GameSnapshot.SetFogOfWarEnabled(!display.Display);
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
			}
		}
	}
}
