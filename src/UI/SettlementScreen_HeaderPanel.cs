/*
 * Drives the settlement screen's header: the name and capital icon, previous/next and close
 * buttons, rename and relocate-capital action buttons, an occupied-by banner, a row of detail
 * items and an entity status panel. The owning screen calls PostLoad once with itself, then Bind
 * and Unbind for each settlement, and finally PreUnload. Load and Unload attach the click handlers
 * and collect the detail items from their layout. Refresh rereads the settlement cursor and game
 * snapshots each time it runs. Clicks either call back into the stored screen, open the rename
 * field, or post sandbox orders.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Data.HelpLayer;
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
using Cyrotor.UI.Widgets;
using UnityEngine;
using UnityEngine.Assertions;

namespace Cyrotor.Mercury.UI
{
	public class SettlementScreen_HeaderPanel : UIPanel, ISettlementScreenPanel
	{
		public UIButton PreviousSettlementButton
		{
			get
			{
				return this.previousSettlementButton;
			}
		}

		public UIButton NextSettlementButton
		{
			get
			{
				return this.nextSettlementButton;
			}
		}

		bool ISettlementScreenPanel.Shown
		{
			get
			{
				return base.Shown;
			}
		}

		/// <summary>
		/// Only exit events are passed on, and the &amp;&amp; short-circuits so the rename
		/// component is asked only about those; a true result tells the caller the event was
		/// consumed here.
		/// </summary>
		public bool CatchNextInputEvent(ref InputEvent inputEvent)
		{
			return inputEvent.IsExitEvent() && this.renameEntityComponent.CatchNextExitEventIFN();
		}

		/// <summary>
		/// Stores the owning screen that the previous/next handlers call. It also binds each named
		/// detail item to its type and string key, and binds both action buttons with their static
		/// hiding flags. PreUnload undoes each of these steps and clears the screen reference.
		/// </summary>
		void ISettlementScreenPanel.PostLoad(ISettlementScreen settlementScreen)
		{
			this.settlementScreen = settlementScreen;
			this.populationItem.PostLoad(SettlementDetailItemType.Population, "PopulationLimit");
			this.fortificationItem.PostLoad(SettlementDetailItemType.Fortification, "Fortification");
			this.extensionsItem.PostLoad(SettlementDetailItemType.Extension, "ExtensionDistrictsLimit");
			this.territoriesItem.PostLoad(SettlementDetailItemType.Territories, "TerritoryCount");
			this.renameCityButton.Bind(SettlementActionType.Rename, TooltipUtils.TitleAndDescription, SettlementScreen_HeaderPanel.renameSettlementHidingFailureFlags, ActionItemTooltipAutoFill.All);
			this.relocateCapitalButton.Bind(SettlementActionType.ChangeCapital, TooltipUtils.TitleAndDescription, SettlementScreen_HeaderPanel.relocateCapitalHidingFailureFlags, ActionItemTooltipAutoFill.All);
			this.renameEntityComponent.PostLoad(new RenameEntityComponent.TextValidationDelegate(RenameEntityComponent.StandardTextValidation));
			this.entityStatusPanel.PostLoad();
		}

		void ISettlementScreenPanel.PreUnload()
		{
			this.settlementScreen = null;
			this.populationItem.PreUnload();
			this.fortificationItem.PreUnload();
			this.extensionsItem.PreUnload();
			this.territoriesItem.PreUnload();
			this.renameCityButton.Unbind();
			this.relocateCapitalButton.Unbind();
			this.renameEntityComponent.PreUnload();
			this.entityStatusPanel.PreUnload();
		}

		void ISettlementScreenPanel.OnPresentationStarted()
		{
		}

		void ISettlementScreenPanel.OnPresentationShuttingDown()
		{
		}

		/// <summary>
		/// The header is shown for every settlement, whatever its data.
		/// </summary>
		bool ISettlementScreenPanel.ShouldBeShown(SettlementCursorSnapshot.Data settlementData)
		{
			return true;
		}

		/// <summary>
		/// Each cached detail item decides its own visibility from the data and is bound only when
		/// it reports itself visible, so hidden items hold no binding.
		/// </summary>
		void ISettlementScreenPanel.Bind(SettlementCursorSnapshot.Data settlementData)
		{
			int detailItemCount = (this.detailItemsCache != null) ? this.detailItemsCache.Length : 0;
			for (int i = 0; i < detailItemCount; i++)
			{
				if (this.detailItemsCache[i].UpdateVisibility(settlementData))
				{
					this.detailItemsCache[i].Bind(settlementData);
				}
			}
			// This must run after the visibility loop, because it reads each item's VisibleSelf to
			// pick the first and last visible items.
			this.NotifyDetailItemsPosition();
			this.renameEntityComponent.Bind(settlementData.SettlementGUID, this.renameCityButton.Button, this.settlementNameLabel);
			this.entityStatusPanel.Bind(settlementData.SettlementGUID);
			// Passing true makes the occupied-by banner appear or disappear without animation when
			// the screen switches settlements.
			this.RefreshOccupiedBy(settlementData, true);
		}

		/// <summary>
		/// Hides every detail item before unbinding it, so the next Bind starts from all-hidden and
		/// re-shows only the items whose UpdateVisibility returns true.
		/// </summary>
		void ISettlementScreenPanel.Unbind()
		{
			int detailItemCount = (this.detailItemsCache != null) ? this.detailItemsCache.Length : 0;
			for (int i = 0; i < detailItemCount; i++)
			{
				this.detailItemsCache[i].UITransform.VisibleSelf = false;
				this.detailItemsCache[i].Unbind();
			}
			this.renameEntityComponent.Unbind();
			this.entityStatusPanel.Unbind();
		}

		/// <summary>
		/// The status panel follows the header's show and hide, using the same instant flag.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.entityStatusPanel.UpdateVisibility(true, instant);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			this.entityStatusPanel.UpdateVisibility(false, instant);
		}

		/// <summary>
		/// Child controls are loaded before base.Load and click handlers are attached after it;
		/// Unload detaches the same set of handlers.
		/// </summary>
		protected override void Load()
		{
			this.previousSettlementButton.LoadIfNecessary();
			this.nextSettlementButton.LoadIfNecessary();
			this.renameCityButton.LoadIfNecessary();
			this.relocateCapitalButton.LoadIfNecessary();
			this.closeButton.LoadIfNecessary();
			this.populationItem.LoadIfNecessary();
			this.fortificationItem.LoadIfNecessary();
			this.extensionsItem.LoadIfNecessary();
			this.territoriesItem.LoadIfNecessary();
			base.Load();
			this.previousSettlementButton.LeftClick += new Action<IUIButton>(this.PreviousSettlementButton_LeftClick);
			this.nextSettlementButton.LeftClick += new Action<IUIButton>(this.NextSettlementButton_LeftClick);
			this.renameCityButton.LeftClick += new Action<SettlementActionType>(this.RenameCityButton_LeftClick);
			this.relocateCapitalButton.LeftClick += new Action<SettlementActionType>(this.RelocateCapitalButton_LeftClick);
			this.closeButton.LeftClick += new Action<IUIButton>(this.CloseButton_LeftClick);
			this.populationItem.LeftClick += new Action(this.PopulationDebugButton_LeftClick);
			// Holds every details item under the detail layout in hierarchy order, and that order
			// decides first and last in NotifyDetailItemsPosition. The cache is null until Load,
			// and every loop treats null as zero items.
			this.detailItemsCache = this.detailItemsLayout.GetComponentsInChildren<SettlementScreenHeader_DetailsItem>();
		}

		protected override void Unload()
		{
			this.previousSettlementButton.LeftClick -= new Action<IUIButton>(this.PreviousSettlementButton_LeftClick);
			this.nextSettlementButton.LeftClick -= new Action<IUIButton>(this.NextSettlementButton_LeftClick);
			this.renameCityButton.LeftClick -= new Action<SettlementActionType>(this.RenameCityButton_LeftClick);
			this.relocateCapitalButton.LeftClick -= new Action<SettlementActionType>(this.RelocateCapitalButton_LeftClick);
			this.closeButton.LeftClick -= new Action<IUIButton>(this.CloseButton_LeftClick);
			this.populationItem.LeftClick -= new Action(this.PopulationDebugButton_LeftClick);
			// With the cache cleared, Bind, Unbind, SpecificUpdate and the refresh loops all do
			// nothing after unload.
			this.detailItemsCache = null;
			base.Unload();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			int detailItemCount = (this.detailItemsCache != null) ? this.detailItemsCache.Length : 0;
			for (int i = 0; i < detailItemCount; i++)
			{
				// The per-frame update is forwarded only to detail items that are currently
				// visible.
				if (this.detailItemsCache[i].UITransform.VisibleSelf)
				{
					this.detailItemsCache[i].SpecificUpdate();
				}
			}
		}

		/// <summary>
		/// Rebuilds the header from the current settlement cursor snapshot. The settlement counts
		/// as local when its empire index matches the local empire's index.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			SettlementCursorSnapshot.Data presentationData = ((Snapshot<SettlementCursorSnapshot.Data>)Snapshots.SettlementCursorSnapshot).PresentationData;
			this.settlementNameLabel.Text = presentationData.EntityName.ToString();
			this.settlementCapitalIcon.UITransform.VisibleSelf = presentationData.IsCapital;
			// Capitals get a 30-unit left margin on the name label to make room for the capital
			// icon; other settlements get a margin of 0.
			this.settlementNameLabel.Margins = this.settlementNameLabel.Margins.SetLeft(presentationData.IsCapital ? 30f : 0f);
			bool isLocalSettlement = ((Snapshot<SettlementCursorSnapshot.Data>)Snapshots.SettlementCursorSnapshot).PresentationData.EmpireIndex == ((Snapshot<GameSnapshot.Data>)Snapshots.GameSnapshot).PresentationData.LocalEmpireInfo.EmpireIndex;
			SettlementStatuses settlementStatus = presentationData.SettlementStatus;
			int sortedSettlementGUIDsLength = ((Snapshot<GameSnapshot.Data>)Snapshots.GameSnapshot).PresentationData.LocalEmpireInfo.SortedSettlementGUIDsLength;
			// Cycling needs a local settlement and at least two sorted settlements. With only one
			// settlement, or a foreign one, both arrow buttons are hidden.
			bool canCycleSettlements = isLocalSettlement && sortedSettlementGUIDsLength > 1;
			this.nextSettlementButton.UITransform.VisibleSelf = canCycleSettlements;
			this.previousSettlementButton.UITransform.VisibleSelf = canCycleSettlements;
			// Index 1 of SettlementActionInfos is read as the change-capital info and index 0 as
			// the rename info, matching the action type each button was bound to in PostLoad.
			this.RefreshRelocateCapitalButton(ref presentationData.SettlementActionInfos[1]);
			this.RefreshRenameButton(ref presentationData.SettlementActionInfos[0]);
			this.RefreshOccupiedBy(presentationData, false);
			this.RefreshDetailItems(presentationData);
			// When both the relocate button and the arrows are visible, the name label and rename
			// field shift 15 units left; otherwise their offset goes back to 0.
			bool shiftNameLeft = this.relocateCapitalButton.UITransform.VisibleSelf && this.nextSettlementButton.UITransform.VisibleSelf;
			this.renameEntityComponent.UITransform.PivotXAnchor = this.renameEntityComponent.UITransform.PivotXAnchor.SetOffset(shiftNameLeft ? -15f : 0f);
			this.settlementNameLabel.UITransform.PivotXAnchor = this.settlementNameLabel.UITransform.PivotXAnchor.SetOffset(shiftNameLeft ? -15f : 0f);
			bool showStatusPanel = this.entityStatusPanel.ShouldBeShown(ref presentationData.StatusSummary);
			// Bind or Unbind runs only when the shown state changes, so a panel that is already
			// shown is not rebound on every refresh.
			if (showStatusPanel != this.entityStatusPanel.Shown)
			{
				if (showStatusPanel)
				{
					this.entityStatusPanel.Bind(presentationData.SettlementGUID);
				}
				else
				{
					this.entityStatusPanel.Unbind();
				}
			}
			if (showStatusPanel)
			{
				// The status panel gets the row width left over after the detail layout and one
				// spacing gap. For example, an 800-wide row with 10 spacing and a 500-wide detail
				// layout leaves 290.
				float width = this.detailItemAndStatusLayout.UITransform.Width - this.detailItemAndStatusLayout.Spacing - this.detailItemsLayout.UITransform.Width;
				this.entityStatusPanel.Refresh(ref presentationData.StatusSummary, width);
			}
			this.entityStatusPanel.UpdateVisibility(showStatusPanel, false);
			this.RefreshStampTags(isLocalSettlement, settlementStatus);
		}

		/// <summary>
		/// Wraps the tagger in a closure that captures locality and status, and lets StampUtils
		/// apply it only when the stamp is loaded.
		/// </summary>
		private void RefreshStampTags(bool isLocal, SettlementStatuses settlementStatus)
		{
			StampUtils.CustomTagger custom = delegate(ref UIStamp stamp)
			{
				this.HeadPanel_Tagger(ref stamp, isLocal, settlementStatus);
			};
			StampUtils.RefreshTagsIfLoaded(ref this.Stamp, custom);
		}

		/// <summary>
		/// Adds at most one help-layer tag. Outpost, or the enum value right after it, gets an
		/// outpost tag. MobileCapital, or the value right after it, gets a city tag. Each is split
		/// into yours or theirs by isLocal, and any other status adds no tag.
		/// </summary>
		private void HeadPanel_Tagger(ref UIStamp stamp, bool isLocal, SettlementStatuses settlementStatus)
		{
			SettlementStatuses settlementStatuses = settlementStatus;
			// The subtraction accepts exactly two consecutive values: a difference from Outpost of
			// 0 or 1.
			if (settlementStatuses >= SettlementStatuses.Outpost && settlementStatuses - SettlementStatuses.Outpost <= 1)
			{
				if (isLocal)
				{
					stamp.AddTag(HelpLayerTags.YourOutpostTag);
					return;
				}
				stamp.AddTag(HelpLayerTags.TheirOutpostTag);
				return;
			}
			else
			{
				if (settlementStatuses >= SettlementStatuses.MobileCapital && settlementStatuses - SettlementStatuses.MobileCapital <= 1)
				{
					if (isLocal)
					{
						stamp.AddTag(HelpLayerTags.YourCityTag);
						return;
					}
					stamp.AddTag(HelpLayerTags.TheirCItyTag);
					return;
				}
				return;
			}
		}

		/// <summary>
		/// Returns early when the button reports itself hidden by its failure flags or unlock info.
		/// Otherwise the button is interactive only if the action is valid and the UI is not locked
		/// by end turn. Its failure list also receives the remaining cooldown, formatted as a
		/// duration, as the parameter of the change-capital cooldown flag.
		/// </summary>
		private void RefreshRelocateCapitalButton(ref SettlementActionInfo changeCapitalSettlementActionInfo)
		{
			if (!this.relocateCapitalButton.UpdateVisibility(changeCapitalSettlementActionInfo.FailureFlags, ref changeCapitalSettlementActionInfo.ActionUnlockInfo))
			{
				return;
			}
			this.relocateCapitalButton.SetInteractive(changeCapitalSettlementActionInfo.IsValid && !Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn);
			string value = Utils.FormatUtils.FormatDuration(changeCapitalSettlementActionInfo.RemainingCooldown, false);
			IFailureWorker<FailureFlags> failureWorker = this.relocateCapitalButton.GenerateFailures(changeCapitalSettlementActionInfo.FailureFlags, ref changeCapitalSettlementActionInfo.ActionUnlockInfo).AppendParam(SettlementActionType.ChangeCapital.GetCooldownFailureFlag(), Utils.TextUtils.FormatTextVariable(value));
			this.relocateCapitalButton.SetFailures(failureWorker);
		}

		private void RefreshRenameButton(ref SettlementActionInfo renameSettlementActionInfo)
		{
			// The rename button is also hidden while a rename is in progress in the rename
			// component.
			bool showRenameButton = this.renameCityButton.UpdateVisibility(renameSettlementActionInfo.FailureFlags, ref renameSettlementActionInfo.ActionUnlockInfo) && !this.renameEntityComponent.IsRenamingInProgress;
			this.renameCityButton.UITransform.VisibleSelf = showRenameButton;
			if (!showRenameButton)
			{
				return;
			}
			this.renameCityButton.SetInteractive(renameSettlementActionInfo.IsValid && !Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn);
			this.renameCityButton.SetFailures(renameSettlementActionInfo.FailureFlags);
		}

		/// <summary>
		/// The banner shows when the Occupied bit is set in CityFlags, and its name, icon and
		/// background colour all come from the settlement's own EmpireIndex. When the bit is clear,
		/// the banner hides and its labels keep their old content.
		/// </summary>
		private void RefreshOccupiedBy(SettlementCursorSnapshot.Data settlementData, bool instant = false)
		{
			bool show = (settlementData.CityFlags & CityFlags.Occupied) > CityFlags.None;
			this.occupiedByShowable.UpdateVisibility(show, instant);
			if (!show)
			{
				return;
			}
			EmpireInfo empireInfo = ((Snapshot<GameSnapshot.Data>)Snapshots.GameSnapshot).PresentationData.EmpireInfo[settlementData.EmpireIndex];
			this.occupiedByLabel.Text = Utils.TextUtils.Localize("%SettlementScreenSettlementOccupiedByTitle", Utils.GameUtils.GetEmpireName(settlementData.EmpireIndex, default(EmpireColor), false, false), false);
			this.occupiedByPlayerImage.Texture = Utils.GameUtils.GetEmpireIcon(settlementData.EmpireIndex, ArmyFlags.None, false);
			this.occupiedByPlayerBackground.Color = empireInfo.PrimaryColor;
		}

		private void RefreshDetailItems(SettlementCursorSnapshot.Data settlementData)
		{
			int detailItemCount = (this.detailItemsCache != null) ? this.detailItemsCache.Length : 0;
			for (int i = 0; i < detailItemCount; i++)
			{
				this.detailItemsCache[i].Refresh(settlementData);
			}
		}

		/// <summary>
		/// Clears first and last on every item, then marks the first and last visible items that
		/// don't ignore position, so the rounded ends follow whichever items are visible. Visible
		/// items with IgnorePositionForCornerRadius get all corners rounded and are skipped for
		/// first and last. For example, with A hidden, B visible, C visible and ignoring position,
		/// and D visible: B is first, D is last, and C has all corners rounded.
		/// </summary>
		private void NotifyDetailItemsPosition()
		{
			SettlementScreenHeader_DetailsItem firstItem = null;
			SettlementScreenHeader_DetailsItem lastItem = null;
			int detailItemCount = (this.detailItemsCache != null) ? this.detailItemsCache.Length : 0;
			for (int i = 0; i < detailItemCount; i++)
			{
				SettlementScreenHeader_DetailsItem detailItem = this.detailItemsCache[i];
				detailItem.SetAsFirst(false);
				detailItem.SetAsLast(false);
				if (detailItem.UITransform.VisibleSelf)
				{
					if (detailItem.IgnorePositionForCornerRadius)
					{
						detailItem.SetAllCornerRadiuses(true);
					}
					else
					{
						if (firstItem == null)
						{
							firstItem = detailItem;
						}
						lastItem = detailItem;
					}
				}
			}
			if (firstItem != null)
			{
				firstItem.SetAsFirst(true);
			}
			if (lastItem != null)
			{
				lastItem.SetAsLast(true);
			}
		}

		void ISettlementScreenPanel.UpdateVisibility(bool visibility, bool instant)
		{
			base.UpdateVisibility(visibility, instant);
		}

		void ISettlementScreenPanel.Dirtyfy()
		{
			base.Dirtyfy();
		}

		/// <summary>
		/// Steps the owning screen back one settlement, while Next uses +1. Both rely on PostLoad
		/// having stored the screen.
		/// </summary>
		private void PreviousSettlementButton_LeftClick(IUIButton button)
		{
			this.settlementScreen.PickAndZoomToNextSettlement(-1);
		}

		private void NextSettlementButton_LeftClick(IUIButton button)
		{
			this.settlementScreen.PickAndZoomToNextSettlement(1);
		}

		private void RenameCityButton_LeftClick(SettlementActionType settlementActionType)
		{
			this.renameEntityComponent.UpdateTextFieldVisibilityAndFocus(true);
		}

		/// <summary>
		/// Posts a change-capital order for the settlement under the current cursor, which is cast
		/// to SettlementCursor.
		/// </summary>
		private void RelocateCapitalButton_LeftClick(SettlementActionType settlementActionType)
		{
			OrderChangeCapital order = new OrderChangeCapital
			{
				NewCapitalGUID = (Presentation.Presentation.PresentationCursorController.CurrentCursor as SettlementCursor).SettlementGUID
			};
			SandboxManager.PostOrder(order);
		}

		/// <summary>
		/// Clicks on the population item do nothing unless god mode is on. In god mode they post an
		/// editor order for the cursor settlement's tile, using the amount from GetCheatAmount(1,
		/// 5, false) as the population change.
		/// </summary>
		private void PopulationDebugButton_LeftClick()
		{
			if (!GodMode.Enabled)
			{
				return;
			}
			EditorOrderAddOrRemovePopulation order = new EditorOrderAddOrRemovePopulation
			{
				SettlementTileIndex = ((Snapshot<SettlementCursorSnapshot.Data>)Snapshots.SettlementCursorSnapshot).PresentationData.WorldPosition.ToTileIndex(),
				PopulationDiff = (float)CheatUtils.GetCheatAmount(1, 5, false)
			};
			SandboxManager.PostOrder(order);
		}

		/// <summary>
		/// Closing the header switches back to the default cursor.
		/// </summary>
		private void CloseButton_LeftClick(IUIButton source)
		{
			Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		/// <summary>
		/// These failure flag sets are passed in PostLoad as the hiding flags for the rename button
		/// and the relocate button.
		/// </summary>
		private static FailureFlags renameSettlementHidingFailureFlags = (FailureFlags)2576L;

		private static FailureFlags relocateCapitalHidingFailureFlags = (FailureFlags)6680L;

		[Header("Title and Controls")]
		[SerializeField]
		private UILabel settlementNameLabel;

		[SerializeField]
		private UIImage settlementCapitalIcon;

		[SerializeField]
		private UIButton previousSettlementButton;

		[SerializeField]
		private UIButton nextSettlementButton;

		[SerializeField]
		private SettlementActionButton relocateCapitalButton;

		[SerializeField]
		private SettlementActionButton renameCityButton;

		[SerializeField]
		private RenameEntityComponent renameEntityComponent;

		[SerializeField]
		private UIButton closeButton;

		[Header("Occupied By")]
		[SerializeField]
		private UIShowable occupiedByShowable;

		[SerializeField]
		private UIAbstractImage occupiedByPlayerImage;

		[SerializeField]
		private UIAbstractImage occupiedByPlayerBackground;

		[SerializeField]
		private UILabel occupiedByLabel;

		[Header("Details And Statuses")]
		[SerializeField]
		private Cyrotor.UI.Layouts.UITable1D detailItemAndStatusLayout;

		[SerializeField]
		private Cyrotor.UI.Layouts.UITable1D detailItemsLayout;

		[SerializeField]
		private SettlementScreenHeader_DetailsItem populationItem;

		[SerializeField]
		private SettlementScreenHeader_DetailsItem fortificationItem;

		[SerializeField]
		private SettlementScreenHeader_DetailsItem extensionsItem;

		[SerializeField]
		private SettlementScreenHeader_DetailsItem territoriesItem;

		[SerializeField]
		private EntityStatusPanel entityStatusPanel;

		/// <summary>
		/// Filled in Load from the children of detailItemsLayout; it is null before Load and after
		/// Unload.
		/// </summary>
		private SettlementScreenHeader_DetailsItem[] detailItemsCache;

		/// <summary>
		/// Set in PostLoad and cleared in PreUnload; the previous and next handlers call through
		/// it.
		/// </summary>
		private ISettlementScreen settlementScreen;
	}
}
