/*
 * Modal panel for one civic. It shows the civic's title, description and artwork from its UI
 * mapper and hosts two choice widgets that post an activate or cancel order when clicked. Bind
 * stores only the civic name; Refresh looks the civic up in the civics snapshot and reads the
 * current empire's status, which decides what a click does and which help tag the choices
 * container carries. While an order is pending the choices are non-interactive. When the order
 * completes, the panel either hides and triggers a narrator line or marks itself dirty.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.Data.Tutorial;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CivicsChoicePanel : UIPanel
	{
		[SerializeField]
		private UILabel[] civicsTitles;

		[SerializeField]
		private UILabel civicsDescription;

		[SerializeField]
		private UIImage civicsArtwork;

		[SerializeField]
		private UITransform choicesContainer;

		[SerializeField]
		private Transform choicePrefab;

		[SerializeField]
		private SquircleButton closeButton;

		/// <summary>
		/// Status of the bound civic for the current empire. It is set in Refresh and reset to
		/// Locked by Unbind.
		/// </summary>
		private CivicStatuses civicsStatus;

		private CivicsChoicePanel_Choice[] choices;

		/// <summary>
		/// Non-null while an order posted from this panel awaits completion; it keeps the choices
		/// non-interactive.
		/// </summary>
		private PostOrderTicket orderTicket;

		public void PostLoad()
		{
			// Reserves two children from choicePrefab, then collects them. Each choice's PostLoad
			// receives its position in the container.
			choicesContainer.ReserveChildren(2, choicePrefab, "Item");
			choices = choicesContainer.GetComponentsInChildren<CivicsChoicePanel_Choice>();
			for (int count = choices.Length, i = 0; i < count; i++)
			{
				CivicsChoicePanel_Choice civicsChoicePanel_Choice = choices[i];
				civicsChoicePanel_Choice.PostLoad(i);
				civicsChoicePanel_Choice.Click += Choice_Click;
				civicsChoicePanel_Choice.MouseHover += Choice_MouseHover;
			}
		}

		/// <summary>
		/// Unhooks the same handlers PostLoad hooked, and does nothing if PostLoad never ran
		/// (choices null).
		/// </summary>
		public void PreUnload()
		{
			for (int count = choices?.Length ?? 0, i = 0; i < count; i++)
			{
				CivicsChoicePanel_Choice civicsChoicePanel_Choice = choices[i];
				civicsChoicePanel_Choice.MouseHover -= Choice_MouseHover;
				civicsChoicePanel_Choice.Click -= Choice_Click;
				civicsChoicePanel_Choice.PreUnload();
			}
			choices = null;
		}

		/// <summary>
		/// Only the civic name is kept; the status and civic data are read again from the snapshot
		/// in Refresh.
		/// </summary>
		public void Bind(ref CivicInfo civicsInfo, int empireIndex)
		{
			civicsDefinitionName = civicsInfo.CivicDefinitionName;
		}

		public void Unbind()
		{
			civicsDefinitionName = StaticString.Empty;
			civicsStatus = CivicStatuses.Locked;
			orderTicket = null;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			Presentation.Presentation.PresentationTutorialController.SetScreenDomain(TutorialDomain.DecisionCivicModal);
		}

		/// <summary>
		/// The tutorial domain follows the modal: the civic decision domain while it is open, the
		/// camera domain once it starts closing.
		/// </summary>
		protected override void OnBeginHide(bool instant)
		{
			Presentation.Presentation.PresentationTutorialController.SetScreenDomain(TutorialDomain.Camera);
			base.OnBeginHide(instant);
		}

		protected override void Load()
		{
			closeButton.LoadIfNecessary();
			base.Load();
			closeButton.LeftClick += CloseButton_LeftClick;
		}

		protected override void Unload()
		{
			closeButton.LeftClick -= CloseButton_LeftClick;
			base.Unload();
		}

		protected override void Refresh()
		{
			// The civic is found by name on each refresh, so the ref points into the snapshot data
			// current at this refresh.
			int civic = Snapshots.CivicsScreenSnapshot.PresentationData.IndexOfCivicInfo(civicsDefinitionName);
			ref CivicInfo civicInfo = ref Snapshots.CivicsScreenSnapshot.PresentationData.CivicInfo[civic];
			// The status is read at the local empire's EmpireIndex. It is set before
			// RefreshChoices and RefreshStampTags, which both depend on it.
			civicsStatus = civicInfo.CivicStatusPerMajorEmpire[Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex];
			base.Refresh();
			UIMapper uIMapper = Utils.DataUtils.GetUIMapper(civicsDefinitionName);
			if (uIMapper != null)
			{
				for (int i = 0; i < civicsTitles.Length; i++)
				{
					civicsTitles[i].Text = uIMapper.Title;
				}
				civicsDescription.Text = uIMapper.Description;
				civicsArtwork.Texture = uIMapper.GetImage(DataUtils.ImageSize.CivicsArtwork);
			}
			else
			{
				// Without a mapper, the titles show an error text naming the civic, and the
				// description and artwork are cleared so content from a previous civic does not
				// remain.
				for (int j = 0; j < civicsTitles.Length; j++)
				{
					civicsTitles[j].Text = Utils.TextUtils.ErrorText($"{civicsDefinitionName} (missing UIMapper)");
				}
				civicsDescription.Text = string.Empty;
				civicsArtwork.Texture = UITexture.None;
			}
			RefreshChoices();
			RefreshStampTags();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			// Forwards the per-frame update to each choice widget; choices may be null before
			// PostLoad or after PreUnload.
			for (int count = choices?.Length ?? 0, i = 0; i < count; i++)
			{
				choices[i].SpecificUpdate();
			}
		}

		private void RefreshChoices()
		{
			int civic = Snapshots.CivicsScreenSnapshot.PresentationData.IndexOfCivicInfo(civicsDefinitionName);
			ref CivicInfo civicInfo = ref Snapshots.CivicsScreenSnapshot.PresentationData.CivicInfo[civic];
			for (int count = choices?.Length ?? 0, i = 0; i < count; i++)
			{
				CivicsChoicePanel_Choice civicsChoicePanel_Choice = choices[i];
				civicsChoicePanel_Choice.Unbind();
				civicsChoicePanel_Choice.Bind(ref civicInfo, civicsStatus);
				// Choices are clickable only while no order is pending.
				civicsChoicePanel_Choice.UITransform.InteractiveSelf = orderTicket == null;
			}
		}

		private void RefreshStampTags()
		{
			// Re-evaluates the help-layer tag of the choices container through
			// ChoicesContainer_Tagger, if its stamp is loaded.
			StampUtils.RefreshTagsIfLoaded(ref choicesContainer.Stamp, ChoicesContainer_Tagger);
		}

		private void OnOrderCompletion()
		{
			if (orderTicket != null)
			{
				// The ticket is cleared before acting, so a later refresh finds no pending order
				// and re-enables the choices.
				PostOrderTicket ticket = orderTicket;
				orderTicket = null;
				// Only a processed activation closes the panel and plays the vote line for the
				// chosen option. A cancel or an unprocessed order only marks the panel dirty.
				if (ticket.Result == PostOrderResponse.Processed && ticket.Billet is OrderActivateCivic orderActivateCivic)
				{
					Hide(instant: false);
					Presentation.Presentation.PresentationNarratorController.TryReadCivicVotedSentence(orderActivateCivic.CivicName, orderActivateCivic.ChoiceIndex);
				}
				else
				{
					Dirtyfy();
				}
			}
		}

		/// <summary>
		/// Enacted or Undoable civics tag the container as enacted, and Locked, Legal or
		/// DecisionTaken give no tag. Any other status is logged and also gives no tag.
		/// </summary>
		private bool ChoicesContainer_Tagger(out StaticString tag)
		{
			tag = StaticString.Empty;
			switch (civicsStatus)
			{
			case CivicStatuses.Enacted:
			case CivicStatuses.Undoable:
				tag = HelpLayerTags.CivicsChoiceEnactedTag;
				return true;
			case CivicStatuses.Locked:
			case CivicStatuses.Legal:
			case CivicStatuses.DecisionTaken:
				return false;
			default:
				Diagnostics.LogError(typeof(CivicStatuses).Name + " value '" + civicsStatus.ToString() + "' is not handled. Please handle it!");
				return false;
			}
		}

		private void Choice_Click(int choiceIndex)
		{
			// Legal civics get an activation for the clicked choice, and Enacted or Undoable ones
			// get a cancel that ignores the choice index. Any other status leaves order null, so
			// an error is logged and nothing is posted.
			Order order = null;
			switch (civicsStatus)
			{
			case CivicStatuses.Legal:
				order = new OrderActivateCivic
				{
					CivicName = civicsDefinitionName,
					ChoiceIndex = choiceIndex
				};
				break;
			case CivicStatuses.Enacted:
			case CivicStatuses.Undoable:
				order = new OrderCancelCivic
				{
					CivicName = civicsDefinitionName
				};
				break;
			}
			if (order == null)
			{
				Diagnostics.LogError($"Invalid Civic Status '{civicsStatus}'");
				return;
			}
			orderTicket = SandboxManager.PostAndTrackOrder(order);
			orderTicket.UponCompletion(OnOrderCompletion);
			// The tutorial is notified only for activations, not cancels.
			if (civicsStatus == CivicStatuses.Legal)
			{
				Presentation.Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.NoNegativeInfluence, SimulationEntityGUID.Zero, true);
			}
			// Refreshing right away disables the choices, because orderTicket is now set.
			RefreshChoices();
		}

		private void Choice_MouseHover(bool hoverState, int choiceIndex)
		{
			for (int count = choices?.Length ?? 0, i = 0; i < count; i++)
			{
				// Passes the hovered index to every choice, or -1 when the hover ends.
				choices[i].RefreshHoverState(hoverState ? choiceIndex : (-1));
			}
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			Hide(instant: false);
		}

		private StaticString civicsDefinitionName = StaticString.Empty;
	}
}
