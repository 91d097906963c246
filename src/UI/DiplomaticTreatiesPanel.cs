/*
 * Drives the diplomacy panel where the local empire reviews and negotiates treaties with one other
 * empire, chosen by the diplomatic cursor snapshot. DoPostLoad fills a fixed array of four
 * agreement sections, indexed by agreement category. RefreshNow reads the relation summary and
 * details from snapshots and redraws, in order, the instructions, the state header, the sections
 * and the action group. The player picks a category and level in a section, which is held in
 * selectedCategory and selectedLevel. Clicking an action then posts an OrderDiplomaticAction to
 * the sandbox. Visual effects for signed or proposed agreements run only while the panel is fully
 * visible, and a proposal effect is kept pending until its section accepts it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Interop;
using UnityEngine;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class DiplomaticTreatiesPanel : UIShowable, IDiplomaticPanel
	{
		[SerializeField]
		private UILabel instructionLabel;

		[Header("State")]
		[SerializeField]
		private UILabel stateTypeLabel;

		[SerializeField]
		private UIImage stateTypePortrait;

		[SerializeField]
		private UIImage stateTypePicto;

		[Header("Agreements")]
		[SerializeField]
		private UITransform sectionsGroup;

		[SerializeField]
		private DiplomaticTreatiesPanel_Section sectionSample;

		/// <summary>
		/// Filled by DoPostLoad with exactly four sections; slot i is bound to
		/// (AgreementCategory)i, so every lookup by (int)category depends on this order.
		/// </summary>
		private DiplomaticTreatiesPanel_Section[] allSections;

		[Header("Actions")]
		[SerializeField]
		private UITransform actionsGroup;

		[SerializeField]
		private DiplomaticScreen_ActionItemsGroup actionItemsGroup;

		[SerializeField]
		private UILabel actionsInstructionsLabel;

		[SerializeField]
		private UIShowable actionsBlockerShowable;

		[SerializeField]
		private UILabel actionsBlockerLabel;

		/// <summary>
		/// Actions offered when the other empire has proposed an upgrade; a counter-offered
		/// proposition drops the reject option.
		/// </summary>
		public static readonly DiplomaticAction[] UpgradePropositionActions = new DiplomaticAction[]
		{
			DiplomaticAction.AcceptDiplomatic,
			DiplomaticAction.RejectDiplomatic,
			DiplomaticAction.CounterOfferDiplomatic
		};

		public static readonly DiplomaticAction[] UpgradeCounteredPropositionActions = new DiplomaticAction[]
		{
			DiplomaticAction.AcceptDiplomatic,
			DiplomaticAction.CounterOfferDiplomatic
		};

		/// <summary>
		/// Current player selection; INVALID together with -1 means nothing is selected, and
		/// ResetSelection restores that pair.
		/// </summary>
		private AgreementCategory selectedCategory = AgreementCategory.INVALID;

		private int selectedLevel = -1;

		/// <summary>
		/// Category whose proposal effect still has to play; it stays set until the section's
		/// TryTriggerProposedFx reports success.
		/// </summary>
		private AgreementCategory pendingProposedFx = AgreementCategory.INVALID;

		public float PreferredHeight
		{
			get
			{
				return this.UITransform.Height;
			}
		}

		public IEnumerator DoPostLoad()
		{
			// Four sections, one per agreement category value 0 to 3. Existing children carrying a
			// section component are reused first, and the rest are cloned from sectionSample. For
			// example, with two such children already present, two clones are added; with six,
			// only the first four are taken.
			int value = 4;
			this.allSections = new DiplomaticTreatiesPanel_Section[value];
			int j = 0;
			int n = this.sectionsGroup.Children.Count;
			for (int i = 0; i < n; i++)
			{
				DiplomaticTreatiesPanel_Section componentSample = this.sectionsGroup.Children.Data[i].GetComponent<DiplomaticTreatiesPanel_Section>();
				if (componentSample != null)
				{
					this.allSections[j++] = componentSample;
				}
				if (j >= value)
				{
					break;
				}
			}
			while (j < value)
			{
				this.allSections[j] = this.sectionsGroup.InstantiateChild(this.sectionSample.transform).GetComponent<DiplomaticTreatiesPanel_Section>();
				j++;
			}
			// Binding assigns each slot its category and routes its clicks to
			// AgreementItem_OnClick; PreUnload undoes both for the same slots.
			for (int i = 0; i < value; i++)
			{
				this.allSections[i].Bind((AgreementCategory)i);
				this.allSections[i].OnAgreementClick += this.AgreementItem_OnClick;
				this.allSections[i].UITransform.VisibleSelf = true;
			}
			yield break;
		}

		public void PreUnload()
		{
			int i = 0;
			// The null check lets unloading run even if DoPostLoad never created the array.
			int sectionCount = this.allSections?.Length ?? 0;

			for (; i < sectionCount; i++)
			{
				this.allSections[i].OnAgreementClick -= this.AgreementItem_OnClick;
				this.allSections[i].Unbind();
			}
		}

		public bool TryCatchExitInput()
		{
			return false;
		}

		public IEnumerator OnPresentationStarted()
		{
			yield break;
		}

		public void OnPresentationShuttingDown()
		{
			int i = 0;
			int sectionCount = this.allSections?.Length ?? 0;

			for (; i < sectionCount; i++)
			{
				this.allSections[i].Clear();
			}

			this.actionItemsGroup.Clear();
		}

		public UIFailureFlags ComputeTabsFailures(ref DiplomaticRelationSummaryInfo relationSummary)
		{
			// Any state other than neutral or friendly marks the treaties tab with
			// BadDiplomaticState.
			bool isBadDiplomaticState = relationSummary.CurrentState != DiplomaticStateType.NEUTRAL && relationSummary.CurrentState != DiplomaticStateType.FRIEND;
			UIFailureFlags tabFailures = UIFailureFlags.None;
			if (isBadDiplomaticState)
			{
				tabFailures |= UIFailureFlags.BadDiplomaticState;
			}
			return tabFailures;
		}

		public void RefreshNow()
		{
			// The other empire's index selects its entry in the local empire's relation summaries.
			// The details come from the cursor snapshot, which is assumed to describe that same
			// empire.
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			ref DiplomaticRelationSummaryInfo summary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];
			ref DiplomaticRelationDetailInfo detailInfo = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			ref UpgradeAgreementProposition upgradeAgreementInfo = ref detailInfo.UpgradeAgreementProposition;
			this.RefreshInstructions(ref upgradeAgreementInfo);
			this.RefreshStateType(ref summary);
			// Agreement items are refreshed before the action group because they may reset the
			// selection, and RefreshActions reads it.
			this.RefreshAgreementItems(ref summary, ref detailInfo);
			this.RefreshActionsGroup(ref summary, ref detailInfo, ref upgradeAgreementInfo);
			// While hidden or still animating in, effects wait for OnEndShow, which calls
			// TriggerFx once the panel is shown.
			if (this.Visibility == VisibilityState.Visible)
			{
				this.TriggerFx();
			}
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow(false);
		}

		public void Clear()
		{
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Each opening starts with no selected agreement, so a selection from a previous visit
			// never produces actions.
			this.ResetSelection();

			// Forces the visibility of the trade route type
			Cyrotor.Mercury.Presentation.Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(DiplomaticScreen.DefaultTradeRoadDisplayType, Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex);
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);
			this.TriggerFx();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			// Removes the path between empires
			Cyrotor.Mercury.Presentation.Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.None);
		}

		protected override void Load()
		{
			// The actions group is loaded before base.Load, and the click handler is hooked only
			// afterwards; Unload removes it before base.Unload.
			this.actionsGroup.LoadIfNecessary();

			base.Load();
			this.actionItemsGroup.OnClick += this.ActionItem_OnClick;
		}

		protected override void Unload()
		{
			this.actionItemsGroup.OnClick -= this.ActionItem_OnClick;
			base.Unload();
		}

		private void TriggerFx()
		{
			this.HandleSignedAgreementNotifications();
			// The array index relies on the category-to-slot mapping set up in DoPostLoad.
			if (this.pendingProposedFx != AgreementCategory.INVALID && this.allSections[(int)this.pendingProposedFx].TryTriggerProposedFx())
			{
				this.pendingProposedFx = AgreementCategory.INVALID;
			}
		}

		private void HandleSignedAgreementNotifications()
		{
			List<Notification> notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
			int count = notifications.Count;
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;

			for (int i = 0; i < count; i++)
			{
				Notification notification = notifications[i];
				// Notifications already read or still pristine are skipped, so only unread,
				// non-pristine ones can trigger effects.
				bool hasBeenRead = (notification.NotificationFlags & NotificationFlags.HasBeenRead) != 0;
				bool isPristine = (notification.NotificationFlags & NotificationFlags.IsPristine) != 0;

				if (hasBeenRead || isPristine)
					continue;

				bool shouldConsumeNotification = false;
				if (notification is Notification<DiplomaticAgreementSignedNotificationData> agreementSignedNotification)
				{
					DiplomaticAgreementSignedNotificationData data = agreementSignedNotification.Data;
					// Only agreements signed on the other empire's initiative, matched against the
					// empire currently shown, play the signed effect on their category's section
					// at the signed level.
					if (data.InitiatorEmpireIndex == otherEmpireIndex)
					{
						this.allSections[(int)data.SignedAgreementCategory].TriggerSignedFx(data.SignedAgreementsLevel);
						shouldConsumeNotification = true;
					}
				}

				if (shouldConsumeNotification)
				{
					// Marking the notification read through an order keeps later passes from
					// replaying its effect. The local snapshot flags are not changed here.
					SandboxManager.PostOrder(new OrderChangeNotificationFlags
					{
						NotificationId = notification.NotificationId,
						NewNotificationFlags = (notification.NotificationFlags | NotificationFlags.HasBeenRead)
					});
				}
			}
		}

		private void ResetSelection()
		{
			this.selectedCategory = AgreementCategory.INVALID;
			this.selectedLevel = -1;
		}

		private void RefreshInstructions(ref UpgradeAgreementProposition upgradeAgreementInfo)
		{
			int index = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			string empireName = GameUtils.GetEmpireName(index, EmpireColor.Self);
			// The instruction text only names the other empire; the proposition parameter is not
			// used.
			this.instructionLabel.Text = TextUtils.StartLocalize("%DiplomaticTreatiesPanelInstructions").AddParam(empireName).Translate();
		}

		private void RefreshStateType(ref DiplomaticRelationSummaryInfo summaryInfo)
		{
			// A missing UI mapper for the feedbacked state clears both images and shows error text
			// built from the enum name, instead of failing.
			DiplomaticStateTypeUIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticStateTypeUIMapper>(summaryInfo.FeedbackedStateType);
			if (enumUIMapper != null)
			{
				this.stateTypePortrait.Texture = enumUIMapper.GetImage(Helpers.DataUtils.ImageSize.DiplomaticPortraitFrame);
				this.stateTypePicto.Texture = enumUIMapper.GetImage(Helpers.DataUtils.ImageSize.Picto);
				this.stateTypeLabel.Text = enumUIMapper.AgreementHeader;
				return;
			}
			this.stateTypePortrait.Texture = UITexture.None;
			this.stateTypePicto.Texture = UITexture.None;
			this.stateTypeLabel.Text = TextUtils.ErrorText(summaryInfo.FeedbackedStateType.ToString());
		}

		private void RefreshAgreementItems(ref DiplomaticRelationSummaryInfo summaryInfo, ref DiplomaticRelationDetailInfo detailInfo)
		{
			ref readonly DiplomaticPropositionInfo pendingTreaty = ref detailInfo.UpgradeAgreementProposition.PropositionInfo;
			// A proposal or counter-offer from the other empire takes priority over the player's
			// own selection, so the selection is dropped.
			if (pendingTreaty.Status == TreatyStatus.CounteredByOther || pendingTreaty.Status == TreatyStatus.ProposedByOther)
			{
				this.ResetSelection();
			}
			int i = 0;
			int sectionCount = this.allSections?.Length ?? 0;
			while (i < sectionCount)
			{
				DiplomaticTreatiesPanel_Section section = this.allSections[i];
				// Only the section matching the selected category gets the selected level; every
				// other section gets -1. A true return from a section also clears the selection.
				if (section.Refresh(ref summaryInfo, ref detailInfo, (this.selectedCategory == section.AgreementCategory) ? this.selectedLevel : -1))
				{
					this.ResetSelection();
				}
				i++;
			}
		}

		private void RefreshActionsGroup(ref DiplomaticRelationSummaryInfo summary, ref DiplomaticRelationDetailInfo detailInfo, ref UpgradeAgreementProposition upgradeAgreementInfo)
		{
			DiplomaticTreatiesPanel_Section positioningSection = null;
			// The group is shown only when at least one action exists; otherwise a blocker message
			// explains why nothing can be done.
			bool visibility = this.RefreshActions(ref summary, ref upgradeAgreementInfo, out positioningSection);
			this.actionsGroup.VisibleSelf = visibility;
			if (visibility)
			{
				this.actionsBlockerShowable.Hide(instant: false);
				this.RefreshActionsInstructions(ref summary, ref detailInfo, ref upgradeAgreementInfo.PropositionInfo, positioningSection);
			}
			else
			{
				this.RefreshActionBlocker(ref summary, ref upgradeAgreementInfo.PropositionInfo);
			}
		}

		private bool RefreshActions(ref DiplomaticRelationSummaryInfo summary, ref UpgradeAgreementProposition upgradeAgreementInfo, out DiplomaticTreatiesPanel_Section positioningSection)
		{
			positioningSection = null;
			// The shared GameUtils.StringBuilder is cleared before use, because other methods also
			// write into it.
			GameUtils.StringBuilder.Clear();
			ref readonly DiplomaticPropositionInfo pendingTreaty = ref upgradeAgreementInfo.PropositionInfo;
			// An incoming proposal offers accept, reject or counter; an incoming counter-offer
			// offers accept or counter. In both cases the group is positioned on the proposition's
			// category section.
			if (pendingTreaty.Status == TreatyStatus.ProposedByOther)
			{
				this.actionItemsGroup.Refresh(DiplomaticTreatiesPanel.UpgradePropositionActions, DiplomaticScreen_ActionItem.DiscardingFailureFlags);
				positioningSection = this.allSections[(int)upgradeAgreementInfo.Category];
			}
			else if (pendingTreaty.Status == TreatyStatus.CounteredByOther)
			{
				this.actionItemsGroup.Refresh(DiplomaticTreatiesPanel.UpgradeCounteredPropositionActions, DiplomaticScreen_ActionItem.DiscardingFailureFlags);
				positioningSection = this.allSections[(int)upgradeAgreementInfo.Category];
			}
			else if (this.selectedCategory != AgreementCategory.INVALID && this.selectedLevel >= 0)
			{
				DiplomaticTreatiesPanel_Section section = this.allSections[(int)this.selectedCategory];
				positioningSection = section;
				// A selected level above the section's current level leads to a proposal; a level
				// at or below it leads to the section's break action. For example, current level 1
				// with selected level 2 proposes, while selected level 1 breaks.
				if (section.CurrentLevel < this.selectedLevel)
				{
					this.actionItemsGroup.Refresh(section.ProposeAgreementAction, DiplomaticActionFailureFlags.None);
				}
				else
				{
					this.actionItemsGroup.Refresh(section.BreakAgreementAction, DiplomaticActionFailureFlags.None);
				}
			}
			else
			{
				this.actionItemsGroup.Clear();
			}
			// The return value becomes the actions group visibility in RefreshActionsGroup.
			return this.actionItemsGroup.NumberOfActions > 0;
		}

		private void RefreshActionsInstructions(ref DiplomaticRelationSummaryInfo summary, ref DiplomaticRelationDetailInfo detailInfo, ref DiplomaticPropositionInfo propositionInfo, DiplomaticTreatiesPanel_Section positioningSection)
		{
			int index = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// Aligning Y with the section puts the action buttons next to the agreement they act
			// on.
			this.actionsGroup.UITransform.Y = positioningSection.UITransform.Y;
			GameUtils.StringBuilder.Clear();
			// Proposal texts appear only when the local empire is the one that must sign. A
			// counter-offer also shows the bribe amount.
			if (propositionInfo.EmpireIndexWhoNeedToSign == index)
			{
				string empireName = GameUtils.GetEmpireName(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, EmpireColor.Self, separateExtinctEmpires: false, forceDarkMode: false);
				if (propositionInfo.Status == TreatyStatus.ProposedByOther)
				{
					TextUtils.StartLocalize("%DiplomaticTreatiesPanelProposedByThemInstructions").AddParam(empireName).Translate(GameUtils.StringBuilder);
				}
				else if (propositionInfo.Status == TreatyStatus.CounteredByOther)
				{
					TextUtils.StartLocalize("%DiplomaticTreatiesPanelCounteredByThemInstructions").AddParam(empireName).AddParam(FormatUtils.FormatAmount(propositionInfo.Bribe), writeAsInput: true)
						.Translate(GameUtils.StringBuilder);
				}
			}
			else if (this.selectedCategory != AgreementCategory.INVALID && this.selectedLevel >= 0 && summary.NumberOfTurnsBeforeCanProposeAgain > 0)
			{
				ref readonly DiplomaticActionInfo actionInfo = ref detailInfo.ActionInfo[(int)positioningSection.ProposeAgreementAction];
				TextUtils.StartLocalize("%DiplomaticTreatiesPanelActionsInstructionsPropositionUnderTimeout").AddParam(FormatUtils.FormatAmount(actionInfo.InfluenceCostForEmpire), writeAsInput: true).AddParam(FormatUtils.FormatDuration(summary.NumberOfTurnsBeforeCanProposeAgain), writeAsInput: true)
					.Translate(GameUtils.StringBuilder, "You can make another proposition for {0} [culturecolored] or wait {1} [turn].");
			}
			this.actionsInstructionsLabel.Text = GameUtils.StringBuilder.ToString();
			// The label is hidden when no branch wrote text, which leaves the builder empty.
			this.actionsInstructionsLabel.UITransform.VisibleSelf = GameUtils.StringBuilder.Length > 0;
		}

		private void RefreshActionBlocker(ref DiplomaticRelationSummaryInfo summary, ref DiplomaticPropositionInfo propositionInfo)
		{
			string blockerText = null;
			// With no proposition pending, the text depends on the relation state; for an
			// integrated liege relation, OwnerIsLiege picks between the liege and vassal texts.
			// Statuses not listed leave blockerText null, and the blocker is then hidden.
			switch (propositionInfo.Status)
			{
				case TreatyStatus.None:
					switch (summary.CurrentState)
					{
						case DiplomaticStateType.SUBJECT:
						case DiplomaticStateType.ALLIED_VASSAL:
							blockerText = "%DiplomaticTreatiesPanelActionsBlockerVassal";
							break;
						case DiplomaticStateType.INTEGRATED_LIEGE:
							blockerText = (summary.OwnerIsLiege ? "%DiplomaticTreatiesPanelActionsBlockerLiege" : "%DiplomaticTreatiesPanelActionsBlockerVassal");
							break;
						case DiplomaticStateType.ENEMY:
							blockerText = "%DiplomaticTreatiesPanelActionsBlockerWar";
							break;
						default:
							blockerText = "%DiplomaticTreatiesPanelActionsBlockerPrompt";
							break;
					}
					break;
				case TreatyStatus.ProposedByOther:
					{
						string empireName = GameUtils.GetEmpireName(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, EmpireColor.Self, separateExtinctEmpires: false, forceDarkMode: false);
						blockerText = TextUtils.StartLocalize("%DiplomaticTreatiesPanelProposedByYouInstructions").AddParam(empireName).Translate();
						break;
					}
				case TreatyStatus.CounteredByOther:
					{
						string empireName = GameUtils.GetEmpireName(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, EmpireColor.Self, separateExtinctEmpires: false, forceDarkMode: false);
						blockerText = TextUtils.StartLocalize("%DiplomaticTreatiesPanelCounteredByYouInstructions").AddParam(empireName).AddParam(FormatUtils.FormatAmount(propositionInfo.Bribe))
							.Translate();
						break;
					}
			}
			// Visibility follows whether any text was chosen; the label text is assigned either
			// way.
			this.actionsBlockerShowable.UpdateVisibility(!string.IsNullOrEmpty(blockerText));
			this.actionsBlockerLabel.Text = blockerText;
		}

		private void AgreementItem_OnClick(AgreementCategory agreementCategory, int level)
		{
			// Clicking the already selected category and level toggles the selection off; any
			// other click replaces it. Both cases redraw at once.
			if (agreementCategory == this.selectedCategory && level == this.selectedLevel)
			{
				this.ResetSelection();
			}
			else
			{
				this.selectedCategory = agreementCategory;
				this.selectedLevel = level;
			}
			this.RefreshNow();
		}

		private void ActionItem_OnClick(DiplomaticAction action)
		{
			// The unsigned subtraction accepts only the action values 18 through 21; values below
			// 18 wrap to large numbers and fail. For those actions the selected category is
			// remembered, so its proposal effect plays on a later TriggerFx.
			if ((uint)(action - 18) <= 3u)
			{
				this.pendingProposedFx = this.selectedCategory;
			}
			SandboxManager.PostOrder(new OrderDiplomaticAction
			{
				OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
				DiplomaticAction = action
			});
		}

		/// <summary>
		/// The explicit interface members forward to the showable base, so IDiplomaticPanel callers
		/// use the normal show and hide transitions.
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
