/*
 * Builds the surrender instructions header from the surrender panel's state flags. It picks the
 * title, places it under one of the two empire macaroons and chooses the description key. The left
 * macaroon is coloured for the local empire and the right one for the other empire. The winner's
 * macaroon gets the win effect and the other side the loss effect, both restarted on each Refresh.
 * Clear stops them, and the isPlaying fields record each side's effect state.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticCrisisPanel_SurrenderInstructions : Cyrotor.UI.UIComponent
	{
		public void Refresh(DiplomaticCrisisPanel_SurrenderPanel.State surrenderState, int otherEmpireIndex)
		{
			int localEmpireIndex = Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;

			bool winnerIsMe = (surrenderState & DiplomaticCrisisPanel_SurrenderPanel.State.WinnerIsMe) != 0;
			string otherName = Utils.GameUtils.GetEmpireName(otherEmpireIndex, EmpireColor.Secondary, false, false);
			// The forced layout needs both WinnerIsMe and FillerIsMe; WinnerIsMe alone does not
			// trigger it.
			DiplomaticCrisisPanel_SurrenderPanel.State localEmpireIsAutoFill = DiplomaticCrisisPanel_SurrenderPanel.State.WinnerIsMe | DiplomaticCrisisPanel_SurrenderPanel.State.FillerIsMe;
			bool forceLocalEmpire = (surrenderState & localEmpireIsAutoFill) == localEmpireIsAutoFill;

			string title = forceLocalEmpire
				? "%DiplomaticCrisisPanelSurrenderPanelInstructionsForceSurrenderTitle"
				: "%DiplomaticCrisisPanelSurrenderPanelInstructionsSurrenderTitle";
			this.title.Text = title;

			// In the forced layout the title goes on the left, local macaroon. Otherwise it goes
			// under the other empire's macaroon when the local empire wins and under the local one
			// when it loses.
			if (forceLocalEmpire)
			{
				leftMacaroonLabel.Text = title;
				rightMacaroonLabel.Text = string.Empty;
			}
			else
			{
				leftMacaroonLabel.Text = winnerIsMe ? string.Empty : title;
				rightMacaroonLabel.Text = winnerIsMe ? title : string.Empty;
			}

			// Flags are tested in priority order: forced term filling beats waiting for an answer,
			// which beats ordinary term filling. With none of them set, the panel asks for an
			// answer. Each test requires every bit of its mask.
			string description = string.Empty;
			if ((surrenderState & DiplomaticCrisisPanel_SurrenderPanel.State.AllowTermFilling_Forced) == DiplomaticCrisisPanel_SurrenderPanel.State.AllowTermFilling_Forced)
			{
				description = "%DiplomaticCrisisPanelSurrenderPanelInstructionsForceSurrenderDescription";
			}
			else if ((surrenderState & DiplomaticCrisisPanel_SurrenderPanel.State.WaitingTheirAnswer) == DiplomaticCrisisPanel_SurrenderPanel.State.WaitingTheirAnswer)
			{
				description = "%DiplomaticCrisisPanelSurrenderPanelInstructionsWaitingSurrenderAnswerDescription";
			}
			else if ((surrenderState & DiplomaticCrisisPanel_SurrenderPanel.State.AllowTermFilling) == DiplomaticCrisisPanel_SurrenderPanel.State.AllowTermFilling)
			{
				description = "%DiplomaticCrisisPanelSurrenderPanelInstructionsSurrenderDescription";
			}
			else
			{
				description = "%DiplomaticCrisisPanelSurrenderPanelInstructionsAnswerSurrenderDescription";
			}

			// The chosen key receives the other empire's name in italics.
			this.description.Text = Utils.TextUtils.Localize(description, Utils.TextUtils.ItalicText(otherName), true);

			Utils.GameUtils.FillEmpireGradient(localEmpireIndex, leftMacaroonBackground.Gradient, false);
			leftMacaroonPicto.Texture = Utils.GameUtils.GetEmpireIcon(localEmpireIndex);

			Utils.GameUtils.FillEmpireGradient(otherEmpireIndex, rightMacaroonBackground.Gradient, false);
			rightMacaroonPicto.Texture = Utils.GameUtils.GetEmpireIcon(otherEmpireIndex);
			
			// Effects follow the winner: a local win lights the left macaroon as winning and the
			// right as losing, and a loss does the reverse.
			if (winnerIsMe)
			{
				if (forceLocalEmpire)
				{
					middleArrow.Scale = new Vector3(-1f, 1f, 1f);
				}
				else
				{
					middleArrow.Scale = new Vector3(-1f, 1f, 1f);
				}
				leftMacaroonFX.SetUIFxDefinitionReference(ref sideWinFxDefinitionReference);
				rightMacaroonFX.SetUIFxDefinitionReference(ref sideLostFxDefinitionReference);
			}
			else
			{
				if (forceLocalEmpire)
				{
					middleArrow.Scale = new Vector3(1f, 1f, 1f);
				}
				else
				{
					middleArrow.Scale = new Vector3(-1f, 1f, 1f);
				}
				rightMacaroonFX.SetUIFxDefinitionReference(ref sideWinFxDefinitionReference);
				leftMacaroonFX.SetUIFxDefinitionReference(ref sideLostFxDefinitionReference);
			}

			FXUtils.StartFX(leftMacaroonFX, ref isPlayingLeftSideFX);
			FXUtils.StartFX(rightMacaroonFX, ref isPlayingRightSideFX);
		}

		public void Clear()
		{
			FXUtils.StopFX(leftMacaroonFX, ref isPlayingLeftSideFX);
			FXUtils.StopFX(rightMacaroonFX, ref isPlayingRightSideFX);
		}

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UILabel description;

		[Header("Macaroons")]
		[SerializeField]
		private UIAbstractImage leftMacaroonBackground;

		[SerializeField]
		private UIAbstractImage leftMacaroonPicto;

		[SerializeField]
		private UILabel leftMacaroonLabel;

		[SerializeField]
		private UIFxRenderer leftMacaroonFX;


		[SerializeField]
		private UIAbstractImage rightMacaroonBackground;

		[SerializeField]
		private UIAbstractImage rightMacaroonPicto;

		[SerializeField]
		private UILabel rightMacaroonLabel;

		[SerializeField]
		private UIFxRenderer rightMacaroonFX;

		[SerializeField]
		private UITransform middleArrow;

		[Header("FXs")]
		[SerializeField]
		[DatatableElementReference(typeof(Cyrotor.Mercury.UI.UIFx.UIFxDefinition))]
		private DatatableElementReference sideWinFxDefinitionReference;
		[SerializeField]
		[DatatableElementReference(typeof(Cyrotor.Mercury.UI.UIFx.UIFxDefinition))]
		private DatatableElementReference sideLostFxDefinitionReference;

		/// <summary>
		/// Passed by reference to FXUtils.StartFX and StopFX for the matching side's renderer.
		/// </summary>
		private bool isPlayingLeftSideFX;
		private bool isPlayingRightSideFX;
	}
}
