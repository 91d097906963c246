/*
 * Paints a small empire badge: every icon gets the given empire's icon, and the background gets
 * that empire's secondary color.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class ChoosingEmpirePastille : UIComponent
	{
		[SerializeField]
		private UIImage[] icons;

		[SerializeField]
		private UIAbstractImage background;

		public void Refresh(int empireIndex)
		{
			EmpireInfo empireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			UITexture empireIcon = Utils.GameUtils.GetEmpireIcon(empireIndex, ArmyFlags.None, false);
			// icons may be null or empty, in which case the loop does nothing.
			for (int count = icons?.Length ?? 0, iconIndex = 0; iconIndex < count; iconIndex++)
			{
				icons[iconIndex].Texture = empireIcon;
			}
			background.Color = Utils.GameUtils.GetEmpireColor(empireIndex, EmpireColor.Secondary, false);
		}
	}
}
