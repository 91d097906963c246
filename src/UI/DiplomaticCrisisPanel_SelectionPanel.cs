/*
 * Drives the crisis panel's detail pane for one selected grievance or demand, and it reads every
 * value from the diplomatic cursor snapshot. The owning crisis group calls PostLoad to build the
 * action items, then calls Refresh each time the selection changes. Refresh takes the grievance or
 * the demand path, binds the matching item, writes the description and sets the previous/next
 * cycling, which hands the move back to the group. When the other empire refuses the local
 * demands, a modal offers to withdraw or to escalate, and waitingOnOrder keeps that modal from
 * reopening until the chosen order completes or Clear runs.
 */
using System;
using System.Text;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public partial class DiplomaticCrisisPanel_SelectionPanel : UIShowable
	{
		/// <summary>
		/// Reuses action-item children already under actionItemsGroup, taken in order: the first
		/// becomes create-demand and the second renounce. It instantiates from actionItemSample
		/// only for slots left over, so once two items exist, later calls reuse them. Run it before
		/// Refresh or the cycle buttons, which rely on grievancesGroup, and pair it with PreUnload
		/// so click handlers are not attached twice.
		/// </summary>
		public void PostLoad(DiplomaticCrisisPanel_CrisisGroup group)
		{
			grievancesGroup = group;
			DiplomaticScreen_GrievanceActionItem[] existingActionItems = actionItemsGroup.GetComponentsInChildren<DiplomaticScreen_GrievanceActionItem>();

			int childCount = existingActionItems.Length;
			int reusedChildCount = 0;

			// reusedChildCount advances only when a child is reused, so with one existing child the renounce
			// item is instantiated fresh.
			createDemandActionItem = (reusedChildCount < childCount) ? existingActionItems[reusedChildCount++] : actionItemsGroup.InstantiateChild(actionItemSample.transform).GetComponent<DiplomaticScreen_GrievanceActionItem>();
			createDemandActionItem.Bind(DiplomaticGrievanceAction.CreateDemand);

			renounceActionItem = (reusedChildCount < childCount) ? existingActionItems[reusedChildCount++] : actionItemsGroup.InstantiateChild(actionItemSample.transform).GetComponent<DiplomaticScreen_GrievanceActionItem>();
			renounceActionItem.Bind(DiplomaticGrievanceAction.Renounce);

			// Every later loop iterates allActionItems, so a new action has to be added here as
			// well as bound above.
			allActionItems = new DiplomaticScreen_GrievanceActionItem[]
			{
				createDemandActionItem,
				renounceActionItem,
			};
			int actionItemCount = allActionItems.Length;
			for (int i = 0; i < actionItemCount; i++)
			{
				allActionItems[i].OnClick += Action_OnClick;
			}
		}

		/// <summary>
		/// Reverses PostLoad by detaching each click handler, then unbinding and dropping the
		/// references. The null checks let it run even when PostLoad never ran or PreUnload already
		/// ran.
		/// </summary>
		public void PreUnload()
		{
			int actionItemCount = allActionItems?.Length ?? 0;
			for (int i = 0; i < actionItemCount; i++)
			{
				allActionItems[i].OnClick -= Action_OnClick;
			}
			allActionItems = null;

			createDemandActionItem?.Unbind();
			createDemandActionItem = null;

			renounceActionItem?.Unbind();
			renounceActionItem = null;
		}

		/// <summary>
		/// Returns true when the cursor names a grievance or a demand, and false when neither is
		/// set. Grievance takes priority: if both a grievance index and a demand index are 0 or
		/// above, only the grievance is shown.
		/// </summary>
		public bool Refresh()
		{
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int grievanceEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceEmpireIndex;
			int grievanceIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceIndex;
			int demandEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandEmpireIndex;
			int demandIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandIndex;
			CrisisInfo.Status crisisStatus = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.CrisisInfo.CrisisStatus;
			int lastEmpireToRefuse = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.CrisisInfo.LastEmpireToRefuse;
			// The refusal modal opens once per refusal, and only when the other empire was the
			// last to refuse. waitingOnOrder then stays set until the chosen order completes or
			// Clear runs, so repeated refreshes do not stack modals.
			if (crisisStatus == CrisisInfo.Status.RefusedByOther 
				&& lastEmpireToRefuse != localEmpireIndex 
				&& !waitingOnOrder)
			{
				waitingOnOrder = true;
				MessageModalWindow.ShowMessage(ref RefreshRefusedDemandsMessage(ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails));
			}
			

			//	Refresh with grievance first if specified

			if (grievanceEmpireIndex >= 0 && grievanceIndex >= 0)
			{
				Refresh_Grievance(grievanceEmpireIndex, grievanceIndex);
				return true;
			}

			//	Refresh with demand only if specified

			if (demandEmpireIndex >= 0 && demandIndex >= 0)
			{
				Refresh_Demand(demandEmpireIndex, demandIndex);
				return true;
			}

			//	Hide if nothing was specified

			return false;
		}

		/// <summary>
		/// Resetting the latch here means a refusal that is still pending prompts again on the next
		/// Refresh.
		/// </summary>
		public void Clear()
		{
			waitingOnOrder = false;
			grievanceItem.Unbind();
			demandItem.Unbind();
		}

		/// <summary>
		/// Child controls load before base.Load and get their handlers after it; Unload detaches
		/// the same three handlers before base.Unload.
		/// </summary>
		protected override void Load()
		{
			actionItemsGroup.LoadIfNecessary();
			closeButton.LoadIfNecessary();
			nextCycleButton.LoadIfNecessary();
			previousCycleButton.LoadIfNecessary();
			base.Load();

			closeButton.LeftClick += CloseButton_LeftClick;

			nextCycleButton.LeftClick += NextCycleButton_LeftClick;
			previousCycleButton.LeftClick += PreviousCycleButton_LeftClick;
		}

		protected override void Unload()
		{
			closeButton.LeftClick -= CloseButton_LeftClick;

			nextCycleButton.LeftClick -= NextCycleButton_LeftClick;
			previousCycleButton.LeftClick -= PreviousCycleButton_LeftClick;

			base.Unload();
		}

		/// <summary>
		/// Turns interaction back on after Action_OnClick has turned it off.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			UITransform.InteractiveSelf = true;
		}

		/// <summary>
		/// Each item's DiplomaticGrievanceAction value doubles as its index into
		/// GrievanceActionInfo, so those enum values must stay within that array. The snapshot
		/// grievance index is first mapped to its position among the local available grievances,
		/// and each item refreshes against that position.
		/// </summary>
		private void RefreshGrievanceActionItems(ref DiplomaticRelationDetailInfo relationDetails, int grievanceIndex)
		{
			int localGrievanceIndex = relationDetails.IndexOfLocalAvailableGrievance(grievanceIndex);
			int actionItemCount = allActionItems?.Length ?? 0;
			for (int i = 0; i < actionItemCount; i++)
			{
				int actionIndex = (int)allActionItems[i].DiplomaticGrievanceAction;
				ref DiplomaticGrievanceActionInfo grievanceActionInfo = ref relationDetails.GrievanceActionInfo[actionIndex];
				allActionItems[i].Refresh(ref grievanceActionInfo, localGrievanceIndex);
			}
		}

		private void RefreshStampTags(bool isGrievance)
		{
			StampUtils.RefreshTagsIfLoaded(ref content.Stamp, isGrievance ? Data.HelpLayer.HelpLayerTags.GrievanceTag : Data.HelpLayer.HelpLayerTags.DemandTag);
		}

		#region Refresh Grievance

		/// <summary>
		/// Shows the selected grievance of either side, with the cycling among that side's
		/// grievances; only the local empire's grievances offer their actions.
		/// </summary>
		private void Refresh_Grievance(int grievanceEmpireIndex, int grievanceIndex)
		{
			ref DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			bool isLocal = grievanceEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// The same index addresses either the local or the other side's grievance list and
			// validity array, depending on whose grievance the cursor points at.
			ref DiplomaticGrievanceInfo grievanceInfo = ref (isLocal ? ref relationDetails.LocalGrievanceInfo.Data[grievanceIndex] : ref relationDetails.OtherGrievanceInfo.Data[grievanceIndex]);
			bool isValid = (isLocal ? relationDetails.IsLocalGrievanceValidPerGrievanceIndex : relationDetails.IsOtherGrievanceValidPerGrievanceIndex)[grievanceIndex];

			// Only one item stays bound: the demand item is cleared before the grievance item is
			// filled, and Refresh_Demand does the reverse.
			demandItem.Unbind();
			grievanceItem.Bind(ref grievanceInfo);
			grievanceItem.Refresh(ref grievanceInfo, isValid);
			descriptionLabel.Text = ComputeDescription_Grievance(ref grievanceInfo, isValid);

			// The crisis group supplies the selection's position and the number of items on that
			// side; it also performs the actual cycling.
			grievancesGroup.FindGrievanceIndex(grievanceEmpireIndex, grievanceIndex, out int itemIndex, out int itemsCount);
			RefreshCycling(itemsCount, itemIndex);

			// Actions appear only for the local empire's own grievances, which matches the guard
			// in Action_OnClick.
			actionItemsGroup.VisibleSelf = isLocal;
			if (isLocal)
			{
				RefreshGrievanceActionItems(ref relationDetails, grievanceIndex);
			}
			RefreshStampTags(true);
		}

		private string ComputeDescription_Grievance(ref DiplomaticGrievanceInfo grievanceInfo, bool isValid)
		{
			// Perspective comes from the current empire: if the grievance is its own, the paying
			// empire is the other side; otherwise the grievance's own empire pays.
			bool isLocalPerspective = grievanceInfo.MyEmpireIndex == Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;

			stringBuilder.Clear();
			stringBuilder.AppendLine(Utils.GameUtils.Diplomacy.LocalizeGrievanceCause(ref grievanceInfo));

			int payingEmpireIndex = isLocalPerspective ? grievanceInfo.OtherEmpireIndex : grievanceInfo.MyEmpireIndex;
			// A valid grievance adds the gain it would claim. An invalid one instead describes the
			// obsolete gain for the local or the other side, depending on perspective.
			if (isValid)
			{
				string a = Utils.GameUtils.Diplomacy.LocalizeDemandGainTitle(grievanceInfo.DemandGainType, ref grievanceInfo.DemandGain, isLocalPerspective ? grievanceInfo.OtherEmpireIndex : grievanceInfo.MyEmpireIndex);
				stringBuilder.Append(Utils.TextUtils.Localize("%DiplomaticCrisisPanelSelectionPanelGrievanceResult", a, false));
			}
			else
			{
				FixedPoint a = isLocalPerspective ? Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalObsoleteDemandGain : Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherObsoleteDemandGain;
				stringBuilder.AppendLine(Utils.GameUtils.Diplomacy.LocalizeObsoleteDemandGainDescription(a, !isLocalPerspective, payingEmpireIndex));
			}

			return stringBuilder.ToString();
		}

		#endregion

		#region Refresh Demand

		/// <summary>
		/// Shows the selected demand of either side, with the cycling among that side's demands;
		/// demands offer no grievance action.
		/// </summary>
		private void Refresh_Demand(int demandEmpireIndex, int demandIndex)
		{
			ref DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			bool isLocal = demandEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref DiplomaticDemandInfo demandInfo = ref (isLocal ? ref relationDetails.LocalDemandInfo.Data[demandIndex] : ref relationDetails.OtherDemandInfo.Data[demandIndex]);
			bool isValid = (isLocal ? relationDetails.IsLocalDemandValidPerDemandIndex : relationDetails.IsOtherDemandValidPerDemandIndex)[demandIndex];
			FixedPoint onGoingDemandMoralGain = isLocal ? relationDetails.LocalOnGoingDemandMoralGain : relationDetails.OtherOnGoingDemandMoralGain;

			grievanceItem.Unbind();
			demandItem.Bind(ref demandInfo, onGoingDemandMoralGain);
			demandItem.Refresh(ref demandInfo, isValid);
			descriptionLabel.Text = ComputeDescription_Demand(ref demandInfo, isValid);

			grievancesGroup.FindDemandIndex(demandEmpireIndex, demandIndex, out int itemIndex, out int itemsCount);
			RefreshCycling(itemsCount, itemIndex);

			actionItemsGroup.VisibleSelf = false;
			RefreshStampTags(false);
		}

		private string ComputeDescription_Demand(ref DiplomaticDemandInfo demandInfo, bool isValid)
		{
			bool isLocalPerspective = demandInfo.MyEmpireIndex == Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;

			stringBuilder.Clear();

			// Follows the same perspective rule as the grievance description, but here the gain
			// line comes first and the source line, taken from the grievance type's UI mapper,
			// comes last.
			int payingEmpireIndex = isLocalPerspective ? demandInfo.OtherEmpireIndex : demandInfo.MyEmpireIndex;
			if (isValid)
			{
				stringBuilder.AppendLine(Utils.GameUtils.Diplomacy.LocalizeDemandGainDescription(demandInfo.DemandGainType, ref demandInfo.DemandGain, !isLocalPerspective, payingEmpireIndex));
			}
			else
			{
				FixedPoint a = isLocalPerspective
					? Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalObsoleteDemandGain
					: Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherObsoleteDemandGain;
				stringBuilder.AppendLine(Utils.GameUtils.Diplomacy.LocalizeObsoleteDemandGainDescription(a, !isLocalPerspective, payingEmpireIndex));
			}

			// A grievance type with no UI mapper still yields text, marked through ErrorText with
			// the type name.
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(demandInfo.GrievanceType);
			string value = enumUIMapper != null
				? Utils.TextUtils.Localize(enumUIMapper.Title, false)
				: Utils.TextUtils.ErrorText(string.Format("Missing UIMapper {0}", demandInfo.GrievanceType));
			stringBuilder.Append(Utils.TextUtils.Localize("%DiplomaticCrisisPanelSelectionPanelDemandSource", value, false));

			return stringBuilder.ToString();
		}

		#endregion

		/// <summary>
		/// Both arrows and the counter appear only when there is more than one item. The display is
		/// one-based: itemIndex 0 with itemsCount 3 gives FormatRatio(1, 3). With a single item the
		/// label is disabled and keeps its last text.
		/// </summary>
		private void RefreshCycling(int itemsCount, int itemIndex)
		{
			bool canCycle = itemsCount > 1;
			nextCycleButton.UITransform.VisibleSelf = canCycle;
			previousCycleButton.UITransform.VisibleSelf = canCycle;
			if (canCycle)
			{
				cycleLabel.Text = Utils.FormatUtils.FormatRatio(itemIndex + 1, itemsCount);
			}
			cycleLabel.enabled = canCycle;
		}

		/// <summary>
		/// Fills the single refusedDemandsMessage and returns it by reference, so every refusal
		/// reuses one message. The button array is allocated once, with withdraw in slot 0. Slot 1
		/// is rewritten on every call because the relation may change between calls: it holds
		/// break-alliance inside an alliance and declare-war otherwise.
		/// </summary>
		private ref MessageModalWindow.Message RefreshRefusedDemandsMessage(ref DiplomaticRelationDetailInfo info)
		{
			string empireName = Utils.GameUtils.GetEmpireName(info.OtherEmpireIndex, EmpireColor.Secondary, false, false);

			bool inAlliance = info.CurrentState == DiplomaticStateType.Alliance;

			refusedDemandsMessage.Title = "%DiplomaticCrisisPanelDemandsRefusedMessageTitle";
			refusedDemandsMessage.Description = inAlliance
				? Utils.TextUtils.Localize("%DiplomaticCrisisPanelDemandsRefusedMessageBreakAllianceDescription", empireName, false)
				: Utils.TextUtils.Localize("%DiplomaticCrisisPanelDemandsRefusedMessageDeclareWarDescription", empireName, false);

			if (refusedDemandsMessage.Buttons == null)
			{
				refusedDemandsMessage.Buttons = new MessageBoxButton.Data[2];
				refusedDemandsMessage.Buttons[0] = new MessageBoxButton.Data(DiplomaticAction.WithdrawCrisis, DemandsRefused_WithdrawDemands);
			}

			refusedDemandsMessage.Buttons[1] = inAlliance
				? new MessageBoxButton.Data(DiplomaticAction.BreakAlliance, DemandsRefused_DeclareEndOfAlliance)
				: new MessageBoxButton.Data(DiplomaticAction.DeclareWar, DemandsRefused_DeclareWar);

			return ref refusedDemandsMessage;
		}

		/// <summary>
		/// Acts only on a grievance that the local empire owns and that has not already become a
		/// demand. If either check fails, it logs an error and posts nothing.
		/// </summary>
		private void Action_OnClick(DiplomaticGrievanceAction action)
		{
			int grievanceEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceEmpireIndex;
			int grievanceIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceIndex;
			if (grievanceEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				Diagnostics.LogError("You may only push your own grievance!");
				return;
			}

			ref DiplomaticGrievanceInfo grievanceInfo = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalGrievanceInfo.Data[grievanceIndex];
			if (grievanceInfo.DemandIndex >= 0)
			{
				Diagnostics.LogError("You may not act on Demand!");
				return;
			}

			// Interaction stays off until the panel begins showing again, so a second click cannot
			// post a duplicate order.
			UITransform.InteractiveSelf = false;
			SandboxManager.PostAndTrackOrder(new OrderExecuteGrievanceAction
			{
				GrievanceAction = action,
				OtherEmpireIndex = grievanceInfo.OtherEmpireIndex,
				GrievanceIndex = grievanceInfo.PoolAllocationIndex,
				TargetEntityGUID = grievanceInfo.EntityGUID,
			});
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();
		}

		private void NextCycleButton_LeftClick(IUIButton source)
		{
			grievancesGroup.SelectNextItem(1);
		}

		private void PreviousCycleButton_LeftClick(IUIButton source)
		{
			grievancesGroup.SelectNextItem(-1);
		}

		/// <summary>
		/// Backs out only from the selected-grievance or selected-demand cursor; under any other
		/// cursor, closing does nothing.
		/// </summary>
		private void CloseButton_LeftClick(IUIButton source)
		{
			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is DiplomaticCursor_SelectedGrievance || Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is DiplomaticCursor_SelectedDemand)
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();
			}
		}

		private bool DemandsRefused_WithdrawDemands()
		{
			return DemandsRefused_Callback(DiplomaticAction.WithdrawCrisis);
		}

		private bool DemandsRefused_DeclareWar()
		{
			return DemandsRefused_Callback(DiplomaticAction.DeclareWar);
		}

		private bool DemandsRefused_DeclareEndOfAlliance()
		{
			return DemandsRefused_Callback(DiplomaticAction.BreakAlliance);
		}

		/// <summary>
		/// Posts the chosen reaction against the other empire of the current relation and returns
		/// true to the modal. When the ticket completes it clears waitingOnOrder, so a later
		/// refusal can open the modal again.
		/// </summary>
		private bool DemandsRefused_Callback(DiplomaticAction action)
		{
			demandsRefusedReactionTicket = SandboxManager.PostAndTrackOrder(new OrderDiplomaticAction
			{
				DiplomaticAction = action,
				OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherEmpireIndex
			});
			demandsRefusedReactionTicket.UponCompletion(OnOrderCompletion);
			return true;
		}    

		private void OnOrderCompletion()
		{
			waitingOnOrder = false;
		}

		/// <summary>
		/// Both description builders share this buffer; each clears it first and returns its
		/// ToString.
		/// </summary>
		private readonly StringBuilder stringBuilder = new StringBuilder();

		private MessageModalWindow.Message refusedDemandsMessage = MessageModalWindow.Message.Empty;

		[SerializeField]
		private DiplomaticCrisisPanel_GrievanceItem grievanceItem;

		[SerializeField]
		private DiplomaticCrisisPanel_DemandItem demandItem;

		[SerializeField]
		private UIButton nextCycleButton;

		[SerializeField]
		private UIButton previousCycleButton;

		[SerializeField]
		private UILabel cycleLabel;

		[SerializeField]
		private UILabel descriptionLabel;
        
		[SerializeField]
		private UILabel durationLabel;
    
		[SerializeField]
		private UITransform actionItemsGroup;

		[SerializeField]
		private DiplomaticScreen_GrievanceActionItem actionItemSample;

		[NonSerialized]
		private DiplomaticScreen_GrievanceActionItem createDemandActionItem;

		[NonSerialized]
		private DiplomaticScreen_GrievanceActionItem renounceActionItem;

		[NonSerialized]
		private DiplomaticScreen_GrievanceActionItem[] allActionItems;

		[SerializeField]
		private UIButton closeButton;

		[NonSerialized]
		private DiplomaticCrisisPanel_CrisisGroup grievancesGroup;

		[SerializeField]
		private UITransform content;

        private PostOrderTicket demandsRefusedReactionTicket;

        /// <summary>
        /// Set when the refusal modal opens; cleared by Clear or when the chosen order completes.
        /// </summary>
        private bool waitingOnOrder = false;
    }
}
