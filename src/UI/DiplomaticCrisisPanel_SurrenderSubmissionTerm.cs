/*
 * Shows the vassal-submission surrender term as one row. Refresh copies a
 * SurrenderSubmissionDemand into the labels, the toggle and a tooltip target, naming the local or
 * the other empire depending on who won. Load binds the tooltip and relays toggle clicks through
 * Switch as the bare new state, and Unload undoes both. Refresh reads the diplomatic cursor
 * snapshot, so that snapshot must be filled first.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticCrisisPanel_SurrenderSubmissionTerm : UIComponent, ISurrenderTermItem
	{
		[SerializeField]
		private UILabel descriptionLabel;

		[SerializeField]
		private UILabel moraleLabel;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

		private readonly TitleAndDescription tooltipTarget = new TitleAndDescription();

		private bool isIncluded;

		/// <summary>
		/// Holds -1 until the first Refresh overwrites it with the demand's cost.
		/// </summary>
		private FixedPoint warCost = (FixedPoint)(-1);

		/// <summary>
		/// The index properties return a fixed -1, and DemandGainType is always VassalLost.
		/// </summary>
		public int DemandIndex => -1;

		public DemandGainType DemandGainType => DemandGainType.VassalLost;

		public int TerritoryIndex => -1;

		public FixedPoint WarCost => warCost;

		public bool IsIncluded => isIncluded;

		public event Action<bool> Switch;

		public void Refresh(ref SurrenderSubmissionDemand submissionDemand, bool isWonByLocal)
		{
			warCost = submissionDemand.WarCost;
			// If the local side won, the local empire is named; otherwise the other empire is.
			int empireIndex = (isWonByLocal ? Snapshots.DiplomaticCursorSnapshot.PresentationData.MyEmpireIndex : Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex);
			string empireName = Utils.GameUtils.GetEmpireName(empireIndex, EmpireColor.Primary);
			string title = Utils.TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelSubmissionVassalTitle", empireName);
			string description = Utils.TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelSubmissionVassalDescription", empireName);
			descriptionLabel.Text = title;
			moraleLabel.Text = submissionDemand.WarCost.Format() + " [morale]";
			tooltipTarget.Title = title;
			tooltipTarget.Description = description;
			isIncluded = submissionDemand.Included;
			// The toggle is set from the data, so any earlier click is replaced by the demand's
			// own Included value.
			toggle.State = submissionDemand.Included;
			tooltipTarget.Failures = Helpers.FailureUtils.GenerateFailures(submissionDemand.FailureFlags).Translate();
			// The whole row accepts input only when no failure flag is set. Any failures still
			// appear in the tooltip.
			UITransform.InteractiveSelf = submissionDemand.FailureFlags == SurrenderSubmissionFailureFlags.None;
		}

		public void SetSiblingIndex(int index)
		{
			base.transform.SetSiblingIndex(index);
		}

		protected override void Load()
		{
			toggle.LoadIfNecessary();
			base.Load();
			toggle.Switch += Toggle_Switch;
			tooltip.Bind(Helpers.TooltipUtils.TitleAndDescription, tooltipTarget);
		}

		protected override void Unload()
		{
			tooltip.Unbind();
			toggle.Switch -= Toggle_Switch;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// The source toggle is dropped and only the new state is forwarded.
			this.Switch?.Invoke(state);
		}
	}
}
