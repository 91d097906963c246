/*
 * Runs the relations tab of the diplomatic screen. DoPostLoad sets up the action items, the shared
 * portrait sample and the history panel, and OnPresentationStarted starts the child lists and
 * binds the history tooltip. RefreshNow reads the game, diplomatic and cursor snapshots to fill
 * the state pictogram, the instruction text, both relation lists, the action buttons and the
 * history button. Action clicks post an OrderDiplomaticAction, and the history button opens the
 * history panel. Showing the panel turns on trade-road display for the other empire, and hiding it
 * turns the display off. OnPresentationStarted, RefreshNow and Clear use historyPanel without a
 * null check, so DoPostLoad must run before them.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class DiplomaticRelationsPanel : UIShowable, IDiplomaticPanel
	{
		/// <summary>
		/// Actions offered when no accord is waiting for an answer; RefreshActions chooses between
		/// this list and AnswerTreatyActions.
		/// </summary>
		public static readonly DiplomaticAction[] DefaultActions = new DiplomaticAction[6]
		{
			(DiplomaticAction)0,
			(DiplomaticAction)1,
			(DiplomaticAction)2,
			(DiplomaticAction)7,
			(DiplomaticAction)8,
			(DiplomaticAction)10
		};

		/// <summary>
		/// Actions that replace DefaultActions while an accord treaty is Sent or Received.
		/// </summary>
		public static readonly DiplomaticAction[] AnswerTreatyActions = new DiplomaticAction[4]
		{
			(DiplomaticAction)14,
			(DiplomaticAction)15,
			(DiplomaticAction)16,
			(DiplomaticAction)17
		};

		public static readonly DiplomaticAction[] ActionsWhitelistNoTreatyAnswer = new DiplomaticAction[4]
		{
			(DiplomaticAction)2,
			(DiplomaticAction)7,
			(DiplomaticAction)8,
			(DiplomaticAction)10
		};

		[SerializeField]
		private UIImage statePicto;

		[SerializeField]
		private UILabel instructionsLabel;

		[SerializeField]
		private DiplomaticScreen_ActionItemsGroup actionItems;

		[Header("Treaty")]
		[SerializeField]
		private UIImage nextStatePicto;

		[Header("Relations")]
		[SerializeField]
		private DiplomaticRelationsPanel_Relations myRelations;

		[SerializeField]
		private DiplomaticRelationsPanel_Relations theirRelations;

		[Header("History")]
		[SerializeField]
		private UITransform historyGroup;

		[SerializeField]
		private UIButton historyButton;

		[SerializeField]
		private UITooltip historyButtonTooltip;

		[SerializeField]
		private PrefabReference historyPanelPrefab;

		[SerializeField]
		private float minimalHeight = 256f;

		private DiplomaticScreen_HistoryPanel historyPanel;

		private readonly TitleAndDescription historyButtonTooltipTarget = new TitleAndDescription();

		/// <summary>
		/// The height reaches the bottom of the action items but never drops below minimalHeight.
		/// For example, Y 100 and Height 120 give 220, which is raised to 256.
		/// </summary>
		public float PreferredHeight => Mathf.Max(actionItems.UITransform.Y + actionItems.UITransform.Height, minimalHeight);

		public IEnumerator DoPostLoad()
		{
			yield return actionItems.DoReserveItems(5);
			// theirRelations copies myRelations' portrait sample, so this happens before either
			// list's DoPostLoad.
			theirRelations.InstantiateSample(myRelations.DiplomaticPortraitSample);
			yield return myRelations.DoPostLoad();
			yield return theirRelations.DoPostLoad();
			// The history panel is created once under historyGroup; a repeated DoPostLoad reuses
			// it.
			if (historyPanel == null)
			{
				historyPanel = historyGroup.InstantiateChild(historyPanelPrefab.Transform).GetComponent<DiplomaticScreen_HistoryPanel>();
			}
		}

		public void PreUnload()
		{
			myRelations.PreUnload();
			theirRelations.PreUnload();
		}

		public bool TryCatchExitInput()
		{
			// This panel never consumes the exit input.
			return false;
		}

		public IEnumerator OnPresentationStarted()
		{
			yield return myRelations.OnPresentationStarted();
			yield return theirRelations.OnPresentationStarted();
			yield return historyPanel.OnPresentationStarted();
			// The tooltip target is bound here but filled later by RefreshHistory.
			historyButtonTooltip.Bind(Helpers.TooltipUtils.TitleAndDescription, historyButtonTooltipTarget);
		}

		public void OnPresentationShuttingDown()
		{
			myRelations.OnPresentationShuttingDown();
			theirRelations.OnPresentationShuttingDown();
			// The null-conditional lets shutdown run even if DoPostLoad never created the panel.
			historyPanel?.OnPresentationShuttingDown();
		}

		public Helpers.UIFailureFlags ComputeTabsFailures(ref DiplomaticRelationSummaryInfo relationSummary)
		{
			// This panel reports no failures that would block its tab.
			return Helpers.UIFailureFlags.None;
		}

		public void RefreshNow()
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			// The relation is looked up in the local empire's summary array by the other empire's
			// index.
			ref DiplomaticRelationSummaryInfo relationSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];
			ref DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			bool isFullyKnown = relationSummary.IsFullyKnown();
			DiplomaticStateTypeUIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticStateTypeUIMapper>(relationSummary.FeedbackedStateType);
			// If no mapper exists for the state, the pictogram is cleared, and below the
			// instruction becomes error text.
			statePicto.Texture = enumUIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
			UITexture texture = UITexture.None;
			string instruction = null;
			// When a treaty is extracted, it supplies the next-state texture and the instruction,
			// and the state-based instruction is skipped. Otherwise the texture stays None.
			if (!Utils.GameUtils.Diplomacy.TryExtractTreaty(ref relationDetails, out texture, out instruction))
			{
				if (enumUIMapper == null)
				{
					instruction = TextUtils.ErrorText($"Missing DiplomaticStateTypeUIMapper '{relationSummary.CurrentState.ToString()}'");
				}
				else
				{
					bool useAlternativeInstruction = false;
					// The alternative text is used in Peace when the local empire does not know
					// the other, and in Vassalization when the local empire is the liege. Every
					// other state uses the standard text.
					switch (relationSummary.FeedbackedStateType)
					{
					case DiplomaticStateType.Peace:
						useAlternativeInstruction = !relationSummary.OwnerKnowsOther;
						break;
					case DiplomaticStateType.Vassalization:
						useAlternativeInstruction = relationSummary.OwnerIsLiege;
						break;
					default:
						useAlternativeInstruction = false;
						break;
					}
					instruction = TextUtils.Localize(useAlternativeInstruction ? enumUIMapper.InstructionAlt : enumUIMapper.Instruction, Utils.GameUtils.GetEmpireName(otherEmpireIndex));
				}
			}
			nextStatePicto.Texture = texture;
			// The parent is hidden, so the whole next-state group disappears when there is no
			// treaty texture.
			nextStatePicto.UITransform.Parent.VisibleSelf = texture != UITexture.None;
			instructionsLabel.Text = instruction;
			myRelations.Refresh(ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary, otherEmpireIndex);
			// Each list is hidden when it has no portraits. The other empire's list also needs the
			// relation to be fully known.
			myRelations.UITransform.VisibleSelf = myRelations.NumberOfPortraits > 0;
			theirRelations.Refresh(ref Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireDiplomaticSummary, empireIndex);
			theirRelations.UITransform.VisibleSelf = isFullyKnown && theirRelations.NumberOfPortraits > 0;
			RefreshActions(ref relationDetails);
			RefreshHistory(ref relationDetails);
			// The history panel is refreshed without a fade, and only while it is visible.
			if (historyPanel.Visibility == UIAbstractShowable.VisibilityState.VisibleFull || historyPanel.Visibility == UIAbstractShowable.VisibilityState.VisibleFromFocus)
			{
				historyPanel.Refresh(withFadeInAnimation: false);
			}
		}

		public void Clear()
		{
			myRelations.Clear();
			theirRelations.Clear();
			historyPanel.Hide(instant: true);
		}

		protected override void Load()
		{
			historyButton.LoadIfNecessary();
			base.Load();
			historyButton.LeftClick += HistoryButton_LeftClick;
			actionItems.OnClick += ActionItem_Click;
		}

		protected override void Unload()
		{
			historyButton.LeftClick -= HistoryButton_LeftClick;
			actionItems.OnClick -= ActionItem_Click;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Trade roads use the screen's default display type, limited to the other empire.
			// OnBeginHide resets the display to None.
			Presentation.Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(DiplomaticScreen.DefaultTradeRoadDisplayType, Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			Presentation.Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.None);
		}

		private void RefreshActions(ref DiplomaticRelationDetailInfo relationDetail)
		{
			ref readonly TreatyInfo treatyInfo = ref relationDetail.TreatyInfo;
			TreatyStatus status = treatyInfo.PropositionInfo.Status;
			// A pending treaty is one that is Sent or Received. Only an accord switches to the
			// answer actions and adds TreatyAlreadySent to the flags passed with the list.
			bool isTreatyPending = status == TreatyStatus.Sent || status == TreatyStatus.Received;
			bool isAccord = treatyInfo.TreatyType == TreatyType.Accord;
			DiplomaticAction[] actions = DefaultActions;
			DiplomaticActionFailureFlags diplomaticActionFailureFlags = DiplomaticScreen_ActionItem.DiscardingFailureFlags;
			if (isTreatyPending && isAccord)
			{
				actions = AnswerTreatyActions;
				diplomaticActionFailureFlags |= DiplomaticActionFailureFlags.TreatyAlreadySent;
			}
			actionItems.Refresh(actions, diplomaticActionFailureFlags);
		}

		private void RefreshHistory(ref DiplomaticRelationDetailInfo relationDetail)
		{
			Helpers.UIFailureFlags failureFlags = Helpers.UIFailureFlags.None;
			// An empty log disables the history button and shows NO_HISTORY as a failure in its
			// tooltip.
			if (relationDetail.DiplomaticLogEntries.Length == 0)
			{
				failureFlags |= Helpers.UIFailureFlags.NO_HISTORY;
			}
			historyButton.UITransform.InteractiveSelf = failureFlags == Helpers.UIFailureFlags.None;
			historyButtonTooltipTarget.Description = TextUtils.Localize("%DiplomaticHistoryDescription", GameUtils.GetEmpireName(relationDetail.OtherEmpireIndex));
			historyButtonTooltipTarget.DebugInfo = failureFlags.ToString();
			historyButtonTooltipTarget.Failures = Helpers.FailureUtils.GenerateFailures(failureFlags).Translate();
		}

		private void ActionItem_Click(DiplomaticAction diplomaticAction)
		{
			// Each click posts an order for the cursor's current other empire. The panel itself is
			// not updated here.
			SandboxManager.PostOrder(new OrderDiplomaticAction
			{
				OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
				DiplomaticAction = diplomaticAction
			});
		}

		private void HistoryButton_LeftClick(IUIButton source)
		{
			historyPanel.Show();
		}

		/// <summary>
		/// Both explicit interface members forward to the base Show and Hide.
		/// </summary>
		void IDiplomaticPanel.Show(bool instant)
		{
			base.Show(instant);
		}

		void IDiplomaticPanel.Hide(bool instant)
		{
			base.Hide(instant);
		}
	}
}
