/*
 * Shows one diplomatic agreement category as a row of items, one for each level from the lowest to
 * the highest level the relation allows, and marks each item as active, available, selected,
 * proposed, received or unavailable. Bind picks the category and its propose and break actions.
 * Each Refresh then reads the current, lowest and highest levels from the relation data and
 * rebuilds the items only when that range has changed. It works out every item's state before
 * pushing anything to the items, because each item's arguments depend on its neighbours' states.
 * Item clicks come back out through a single section event.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Cyrotor.UI;
using Cyrotor.UI.Renderers;

using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI {
	using static Cyrotor.Mercury.UI.Utils;
	public class DiplomaticTreatiesPanel_Section : UIComponent {
		/// <summary>
		/// Raised with the section's category and the clicked item's level; items are subscribed
		/// while bound and unsubscribed on rebind or Clear.
		/// </summary>
		public event Action<AgreementCategory, int> OnAgreementClick;

		public AgreementCategory AgreementCategory { get { return this.agreementCategory; } }
		public DiplomaticAction BreakAgreementAction { get { return this.breakAgreementAction; } }
		public DiplomaticAction ProposeAgreementAction { get { return this.proposeAgreementAction; } }

		public int CurrentLevel { get { return this.currentLevel; } }

		/// <summary>
		/// Resets currentLevel to -1 so no item counts as active until the next Refresh. A missing
		/// mapper gives no picture, with the image disabled, and an error text built from the
		/// category name.
		/// </summary>
		public void Bind(AgreementCategory category) {
			this.agreementCategory = category;
			this.currentLevel = -1;

			FindRelatedActions(category, out this.proposeAgreementAction, out this.breakAgreementAction);

			UIMapper categoryUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(category);
			this.picto.Texture = categoryUIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
			this.picto.enabled = this.picto.TextureRef.IsDefined;
			this.title.Text = categoryUIMapper?.Title ?? TextUtils.ErrorText(category.ToString());
		}

		/// <summary>
		/// Only resets the binding to its sentinels; the items stay bound until Clear or the next
		/// rebind.
		/// </summary>
		public void Unbind() {
			this.agreementCategory = AgreementCategory.None;
			this.breakAgreementAction = DiplomaticAction.Count;
			this.proposeAgreementAction = DiplomaticAction.Count;
			this.currentLevel = -1;
		}

		/// <summary>
		/// Returns false without touching the items when the category isn't one of the four handled
		/// ones. Otherwise it returns what RefreshAgreements reports about selectedLevel.
		/// </summary>
		public bool Refresh(ref DiplomaticRelationSummaryInfo summaryInfo, ref DiplomaticRelationDetailInfo detailInfo, int selectedLevel) {
			int lowestLevel = -1;
			int highestLevel = -1;

			// Writes straight into the currentLevel field, which RefreshAgreements reads
			// afterwards.
			if (this.TryExtractLevels(ref detailInfo.Agreements, ref detailInfo.LowestAgreements, ref detailInfo.HighestAgreements, out this.currentLevel, out lowestLevel, out highestLevel) == false) {
				return false;
			}

			if(this.RebindAgreements(lowestLevel, highestLevel, selectedLevel)) {
				selectedLevel = -1; // The Item Level has changed, we restart from scratch
			}

			return this.RefreshAgreements(detailInfo.ActionInfo, summaryInfo.NumberOfTurnsBeforeCanProposeAgain, ref detailInfo.UpgradeAgreementProposition, selectedLevel);
		}

		/// <summary>
		/// Detaches and unbinds every collected item, hidden ones included. Setting numberOfItems
		/// to 0 makes the next Refresh rebuild the row.
		/// </summary>
		public void Clear() {
			for (int k = this.allItems.Count, i = 0; i < k; ++i) {
				this.allItems[i].OnClick -= this.AgreementItem_OnClick;
				this.allItems[i].Unbind();
			}
			this.allItems.Clear();
			this.numberOfItems = 0;
		}

		/// <summary>
		/// Only the first item whose Level matches plays the effect.
		/// </summary>
		public void TriggerSignedFx(int level) {
			for(int k = this.allItems.Count, i = 0; i < k; ++i) {
				DiplomaticTreatiesPanel_Item item = this.allItems[i];
				if(item.Level == level) {
					item.TriggerSignedFx();
					return;
				}
			}
		}

		/// <summary>
		/// Plays the effect on the first item in the UpgradeProposed state, and reports whether one
		/// was found.
		/// </summary>
		public bool TryTriggerProposedFx() {
			for (int k = this.allItems.Count, i = 0; i < k; ++i) {
				DiplomaticTreatiesPanel_Item item = this.allItems[i];
				if (item.CurrentAgreementState == DiplomaticTreatiesPanel_Item.AgreementState.UpgradeProposed) {
					item.TriggerProposedFx();
					return true;
				}
			}
			return false;
		}

		protected override void Load() {
			this.itemsGroup.LoadIfNecessary();

			base.Load();

			// Collects the existing child items so that Clear and the effect triggers can reach
			// them before the first rebind.
			this.itemsGroup.GetComponentsInChildren(this.allItems);
		}

		/// <summary>
		/// Categories other than the four handled ones get the Count sentinel for both actions.
		/// TryExtractLevels rejects those same categories, so Refresh never indexes action info
		/// with Count.
		/// </summary>
		private static void FindRelatedActions(AgreementCategory category, out DiplomaticAction proposeAction, out DiplomaticAction breakAction) {
			switch (category) {
			case AgreementCategory.Military:
				proposeAction = DiplomaticAction.ProposeMilitaryAgreement;
				breakAction   = DiplomaticAction.BreakMilitaryAgreement;
				break;
			case AgreementCategory.Economical:
				proposeAction = DiplomaticAction.ProposeEconomicalAgreement;
				breakAction   = DiplomaticAction.BreakEconomicalAgreement;
				break;
			case AgreementCategory.Information:
				proposeAction = DiplomaticAction.ProposeInformationAgreement;
				breakAction   = DiplomaticAction.BreakInformationAgreement;
				break;
			case AgreementCategory.Cultural:
				proposeAction = DiplomaticAction.ProposeCulturalAgreement;
				breakAction   = DiplomaticAction.BreakCulturalAgreement;
				break;
			default:
				Diagnostics.LogError("Could not find Break/Propose Agreement for '{0}'", category);
				proposeAction = DiplomaticAction.Count;
				breakAction = DiplomaticAction.Count;
				break;
			}
		}

		/// <summary>
		/// If the current level falls outside the allowed range, the range is widened to include it
		/// so the active item still exists. For example, lowest 1, highest 3 and current 0 give a
		/// range of 0 to 3, which is four items.
		/// </summary>
		private bool TryExtractLevels(ref Agreements agreements, ref Agreements lowestAgreements, ref Agreements highestAgreements, out int currentLevel, out int lowestLevel, out int highestLevel) {
			switch (this.AgreementCategory) {
			case AgreementCategory.Economical:
				currentLevel = (int)agreements.EconomicalAgreementLevel;
				lowestLevel  = (int)lowestAgreements.EconomicalAgreementLevel;
				highestLevel = (int)highestAgreements.EconomicalAgreementLevel;
				break;
			case AgreementCategory.Information:
				currentLevel = (int)agreements.InformationAgreementLevel;
				lowestLevel  = (int)lowestAgreements.InformationAgreementLevel;
				highestLevel = (int)highestAgreements.InformationAgreementLevel;
				break;
			case AgreementCategory.Cultural:
				currentLevel = (int)agreements.CulturalAgreementLevel;
				lowestLevel  = (int)lowestAgreements.CulturalAgreementLevel;
				highestLevel = (int)highestAgreements.CulturalAgreementLevel;
				break;
			case AgreementCategory.Military:
				currentLevel = (int)agreements.MilitaryAgreementLevel;
				lowestLevel  = (int)lowestAgreements.MilitaryAgreementLevel;
				highestLevel = (int)highestAgreements.MilitaryAgreementLevel;
				break;
			default:
				currentLevel = lowestLevel = highestLevel = -1;
				Diagnostics.LogError("Section '{0}' is not bound.", this.gameObject.name);
				return false;
			}

			if (currentLevel < lowestLevel) {
				Diagnostics.LogError("Agreement '" + this.AgreementCategory + "' CurrentLevel '" + currentLevel + "' is too low (Min is '" + lowestLevel + "'");
				lowestLevel = currentLevel;
			}
			if (currentLevel > highestLevel) {
				Diagnostics.LogError("Agreement '" + this.AgreementCategory + "' CurrentLevel '" + currentLevel + "' is too high (Max is '" + highestLevel + "'");
				highestLevel = currentLevel;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when the items were rebuilt.
		/// </summary>
		private bool RebindAgreements(int lowestLevel, int highestLevel, int selectedLevel) {
			if(this.numberOfItems > 0) {
				// Reuses the row when the first and last bound items already span the requested
				// range.
				if(this.allItems[0].Level == lowestLevel && this.allItems[this.numberOfItems - 1].Level == highestLevel) {
					return false;
				}

				for (int i = 0; i < this.numberOfItems; ++i) {
					this.allItems[i].OnClick -= this.AgreementItem_OnClick;
					this.allItems[i].Unbind();
				}
			}

			// Levels 2 to 5, for example, give 4 items.
			this.numberOfItems = highestLevel - lowestLevel + 1;
			// The buffer only grows, so after a smaller range it may be longer than numberOfItems.
			if(this.workingRefreshData == null || this.workingRefreshData.Length < this.numberOfItems) {
				Array.Resize(ref this.workingRefreshData, this.numberOfItems);
			}

			this.allItems.Clear();
			this.itemsGroup.ReserveChildren(this.numberOfItems, this.itemSample.transform, "Item");
			this.itemsGroup.GetComponentsInChildren(this.allItems);

			// Items are bound in level order, so allItems[i] holds level lowestLevel + i.
			for (int level = lowestLevel; level <= highestLevel; ++level) {
				int i = level - lowestLevel;
				DiplomaticTreatiesPanel_Item item = this.allItems[i];
				item.Bind(this.AgreementCategory, level, lowestLevel);
				item.OnClick += this.AgreementItem_OnClick;
				item.UITransform.VisibleSelf = true;
			}
			// Surplus children left over from a wider range stay collected but are hidden.
			for (int k = this.allItems.Count, i = this.numberOfItems; i < k; ++i) {
				this.allItems[i].UITransform.VisibleSelf = false;
			}

			return true;
		}

		/// <summary>
		/// Returns true when selectedLevel matches an item whose computed state isn't Available; an
		/// Available item at that level becomes Selected instead.
		/// </summary>
		private bool RefreshAgreements(DiplomaticActionInfo[] allActionInfo, int proposeTimeOut, ref UpgradeAgreementProposition proposition, int selectedLevel) {
			bool selectedLevelValidated = false;
			// The local empire's index decides whether a pending upgrade shows as received,
			// meaning it must sign, or as proposed.
			int presentationEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			ref readonly DiplomaticPropositionInfo propositionInfo = ref proposition.PropositionInfo;

			// A pending proposal locks every non-active item except the next level of its own
			// category.
			bool propositionPending  = propositionInfo.Status == TreatyStatus.WaitingForProposal || propositionInfo.Status == TreatyStatus.ReactivatingProposal;
			bool waitingForSigningBy = propositionInfo.Status == TreatyStatus.WaitingForValidation  || propositionInfo.Status == TreatyStatus.WaitingForConfirmation;

			for (int i = 0; i < this.numberOfItems; ++i) {
				int level = this.allItems[i].Level;
				DiplomaticTreatiesPanel_Item.AgreementState itemState = DiplomaticTreatiesPanel_Item.AgreementState.Invalid;
				DiplomaticActionFailureFlags action_failureFlags = DiplomaticActionFailureFlags.None;
				UIFailureFlags ui_failureFlags = UIFailureFlags.None;
				int refusingEmpireIndex = -1;

				if (this.currentLevel == level) {
					itemState = DiplomaticTreatiesPanel_Item.AgreementState.Active;
				} else if (propositionPending) {
					if (proposition.Category == this.agreementCategory) {
						if (level == this.currentLevel + 1) {
							itemState = (propositionInfo.EmpireIndexWhoNeedToSign == presentationEmpireIndex ? DiplomaticTreatiesPanel_Item.AgreementState.UpgradeReceived : DiplomaticTreatiesPanel_Item.AgreementState.UpgradeProposed);
						} else {
							itemState = DiplomaticTreatiesPanel_Item.AgreementState.Unavailable;
							ui_failureFlags = UIFailureFlags.ExistingPropositionRunning;
						}
					} else {
						itemState = DiplomaticTreatiesPanel_Item.AgreementState.Unavailable;
						ui_failureFlags = UIFailureFlags.ExistingPropositionRunning;
					}
				} else {
					{
						// Every level other than the active one starts from the propose action's
						// failure flags.
						action_failureFlags = allActionInfo[(int)this.proposeAgreementAction].DiplomaticActionFailureFlags;
						if (level == this.currentLevel + 1) {
							// The next level records who still has to sign when this category's
							// proposal awaits validation or confirmation; that empire's index goes
							// out as RefusingEmpireIndex.
							if (proposition.Category == this.agreementCategory && waitingForSigningBy) {
								refusingEmpireIndex = propositionInfo.EmpireIndexWhoNeedToSign;
							}
						} else if (level == this.currentLevel - 1) {
							action_failureFlags = allActionInfo[(int)this.breakAgreementAction].DiplomaticActionFailureFlags;
						} else if (action_failureFlags == DiplomaticActionFailureFlags.None) {
							ui_failureFlags = UIFailureFlags.OneStepUpgradeRequired;
						}
						itemState = (action_failureFlags == DiplomaticActionFailureFlags.None && ui_failureFlags == UIFailureFlags.None ? DiplomaticTreatiesPanel_Item.AgreementState.Available : DiplomaticTreatiesPanel_Item.AgreementState.Unavailable);
					}
				}

				if (selectedLevel == level) {
					if(itemState == DiplomaticTreatiesPanel_Item.AgreementState.Available) {
						itemState = DiplomaticTreatiesPanel_Item.AgreementState.Selected;
					} else {
						selectedLevelValidated = true;
					}
				}
				this.workingRefreshData[i] = new DiplomaticTreatiesPanel_Item.RefreshArgs {
					State = itemState,
					CategoryLevel = this.currentLevel,
					RefusingEmpireIndex = refusingEmpireIndex,
					FailureFlags = action_failureFlags,
					UIFailureFlags = ui_failureFlags,
				};
			}
			// This second pass runs once every state is known, since each item needs the state of
			// the level above it and the level below it.
			for (int i = 0; i < this.numberOfItems; ++i) {
				ref DiplomaticTreatiesPanel_Item.RefreshArgs refreshArgs = ref this.workingRefreshData[i];
				refreshArgs.NextLevelState = (DiplomaticTreatiesPanel_Item.AgreementState)(i < this.numberOfItems - 1 ? this.workingRefreshData[i + 1].State : DiplomaticTreatiesPanel_Item.AgreementState.Invalid);
				DiplomaticTreatiesPanel_Item.AgreementState previousLevelState = (DiplomaticTreatiesPanel_Item.AgreementState)(i > 0 ? this.workingRefreshData[i - 1].State : DiplomaticTreatiesPanel_Item.AgreementState.Invalid);
				// Only the item just above the active level shows the turns left before a new
				// proposal; every other item gets -1.
				refreshArgs.RemainingTimeOut = previousLevelState == DiplomaticTreatiesPanel_Item.AgreementState.Active ? proposeTimeOut : -1;
				// Every item, break level included, is refreshed with the propose action's info.
				this.allItems[i].Refresh(ref allActionInfo[(int)this.proposeAgreementAction], ref this.workingRefreshData[i]);
			}
			return selectedLevelValidated;
		}

		/// <summary>
		/// Forwards item clicks so listeners subscribe once to the section instead of to each item.
		/// </summary>
		private void AgreementItem_OnClick(AgreementCategory category, int level) {
			this.OnAgreementClick?.Invoke(category, level);
		}

		/// <summary>
		/// Holds the child items, with the first numberOfItems of them bound and visible in level
		/// order.
		/// </summary>
		private List<DiplomaticTreatiesPanel_Item> allItems = new List<DiplomaticTreatiesPanel_Item>();

		private AgreementCategory agreementCategory = AgreementCategory.None;
		private DiplomaticAction breakAgreementAction = DiplomaticAction.Count;
		private DiplomaticAction proposeAgreementAction = DiplomaticAction.Count;
		/// <summary>
		/// -1 means no level has been read since binding.
		/// </summary>
		private int currentLevel = -1;

		[SerializeField]
		private UIImage picto = null;
		[SerializeField]
		private UILabel title = null;
		[SerializeField]
		private UITransform itemsGroup = null;

		[SerializeField]
		private DiplomaticTreatiesPanel_Item itemSample = null;

		/// <summary>
		/// Counts the bound items at the front of allItems; 0 forces a rebuild on the next Refresh.
		/// </summary>
		private int numberOfItems = 0;
		/// <summary>
		/// A reused buffer of per-item arguments, filled on the first pass and completed on the
		/// second.
		/// </summary>
		private DiplomaticTreatiesPanel_Item.RefreshArgs[] workingRefreshData;
	}
}
