/*
 * Fills one row of the religion influence pin for a belief index. The picto and colour come from
 * that religion's snapshot entry. The tooltip shows the religion name and an influence description
 * for the territory that the religion cursor currently points at.
 */
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI {
	public class ReligionInfluencePin_InfluenceItem : BeliefInfluencePin_InfluenceItem {
		#region Fields
		/// <summary>
		/// One tooltip target is kept per item and refilled on every bind. UnbindTooltip clears it
		/// after the base unbind, so no title, description or religion index carries over to the
		/// next bind.
		/// </summary>
		private TooltipTarget tooltipTarget = new TooltipTarget();
		#endregion
		#region Properties
		protected override Interop.BaseBeliefSnapshotData BeliefSnapshotData {
			get { return Interop.Snapshots.ReligionCursorSnapshot.PresentationData; }
		}
		#endregion
		#region Methods
		protected override void BindPicto(Cyrotor.UI.Renderers.UIImage picto, int beliefIndex) {
			ref var religionInfo = ref Interop.Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[beliefIndex];
			ref var tenetInfo = ref Interop.Snapshots.ReligionSnapshot.PresentationData.TenetInfo;
			picto.Texture = Utils.GameUtils.Religion.FindPicto(ref religionInfo);
			picto.Color = Utils.GameUtils.Religion.FindColor(ref religionInfo, ref tenetInfo, EmpireColor.Identity | EmpireColor.Shade);
		}
		protected override void BindTooltip(Cyrotor.UI.Interactables.UITooltip tooltip, int beliefIndex) {
			int territoryIndex = Interop.Snapshots.ReligionCursorSnapshot.PresentationData.TerritoryIndex;
			string title = Utils.GameUtils.Religion.LocalizeReligionName(beliefIndex, EmpireColor.Identity | EmpireColor.Shade);
			tooltipTarget.Title = title;
			tooltipTarget.Description = TranslateInfluenceDetails(beliefIndex, territoryIndex, "%ReligionInfluencePinPanelInfluenceDescription", title);
			tooltipTarget.ReligionIndex = beliefIndex;
			tooltip.Bind(Helpers.TooltipUtils.ReligionInfluence, tooltipTarget, this);
		}
		protected override void UnbindTooltip(Cyrotor.UI.Interactables.UITooltip tooltip) {
			base.UnbindTooltip(tooltip);
			tooltipTarget.Clear();
		}
		#endregion
		#region Other types
		private class TooltipTarget : Tooltips.TitleAndDescription, Tooltips.IReligionIndexProvider {
			/// <summary>
			/// -1 means no religion. The explicit interface property below passes this field on to
			/// tooltip code.
			/// </summary>
			public int ReligionIndex = -1;
			int Tooltips.IReligionIndexProvider.ReligionIndex {
				get { return ReligionIndex; }
			}
		}
		#endregion
	}
}
