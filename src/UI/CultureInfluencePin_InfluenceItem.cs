/*
 * Culture variant of the shared influence item row. The base class handles the row itself, and
 * this subclass supplies the society cursor snapshot as the data source, an empire icon tinted in
 * the empire's secondary colour, and a tooltip built from the culture-specific localization key.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	public class CultureInfluencePin_InfluenceItem : BeliefInfluencePin_InfluenceItem
	{
		protected override BaseBeliefSnapshotData BeliefSnapshotData
		{
			get
			{
				return Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData;
			}
		}

		protected override void BindPicto(UIImage picto, int beliefIndex)
		{
			picto.Texture = Utils.GameUtils.GetEmpireIcon(beliefIndex, default(ArmyFlags), false);
			picto.Color = Utils.GameUtils.GetEmpireColor(beliefIndex, EmpireColor.Secondary, false);
		}

		protected override void BindTooltip(UITooltip tooltip, int beliefIndex)
		{
			// The territory is read from the cursor snapshot at bind time, so the tooltip
			// describes the territory selected at that moment.
			int territoryIndex = Cyrotor.Mercury.Interop.Snapshots.SocietyCursorSnapshot.PresentationData.TerritoryIndex;
			string empireName = Utils.GameUtils.GetEmpireName(beliefIndex, EmpireColor.Secondary, false, false);
			tooltip.Message = this.TranslateInfluenceDetails(beliefIndex, territoryIndex, "%CultureInfluencePinPanelInfluenceDescription", empireName);
		}
	}
}
