/*
 * Hides army visuals for a camera sequence and can undo it afterwards. Start forces each army's
 * unit to Hidden and sets the Sequence hide flag; stop clears that flag only when RestoreAtEnd is
 * set.
 */
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
	public class CameraSequenceActionProgress_Armies : CameraSequenceActionProgress<CameraSequenceAction_HideArmies>
	{
		protected override void OnActionStart()
		{
			int armyCount = Presentation.PresentationEntityFactoryController.PresentationArmyEntities.Length;
			for (int i = 0; i < armyCount; i++)
			{
				PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.PresentationArmyEntities[i];
				// Armies without an entity or a presentation unit are skipped in both passes.
				if (!(presentationArmy == null) && presentationArmy.PresentationUnit != null)
				{
					presentationArmy.PresentationUnit.ForceVisualStatus(PresentationVisualStatus.Hidden);
					presentationArmy.SetHiddenByFlag(hidden: true, PresentationHideFlags.Sequence);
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
			int armyCount = Presentation.PresentationEntityFactoryController.PresentationArmyEntities.Length;
			for (int i = 0; i < armyCount; i++)
			{
				PresentationArmy presentationArmy = Presentation.PresentationEntityFactoryController.PresentationArmyEntities[i];
				if (!(presentationArmy == null) && presentationArmy.PresentationUnit != null)
				{
					// Only the Sequence flag is cleared; other hide flags stay as they were.
					presentationArmy.SetHiddenByFlag(hidden: false, PresentationHideFlags.Sequence);
				}
			}
		}
	}
}
