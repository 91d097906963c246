/*
 * Shows one available construction as a clickable tile in the settlement screen's
 * available-constructions panel. Bind looks up the definition and UI mapper by the construction's
 * name, fills the portrait, emblem, category picto, bottom informations and tooltip, then
 * refreshes and snaps the viewing-mode animation. Unbind clears those links. Refresh recomputes
 * the failure flags, which decide interactivity, the bottom informations and the tooltip content.
 * A left click goes through SendQueueOrBuyoutOrder, which picks a settlement screen handler by
 * definition type. Refresh and ChangeViewingMode read the panel and definition set by Bind, so
 * they need Bind first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Entities;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	public class AvailableConstructionItem : UIComponent
	{
		[Header("Constructible Item")]
		[SerializeField]
		private ConstructibleItemPortrait constructiblePortrait;

		[SerializeField]
		private UIButton button;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private UIAbstractImage emblematicIcon;

		[SerializeField]
		private UITransform constructibleCategoryGroup;

		[SerializeField]
		private UIAbstractImage constructibleCategory;

		[SerializeField]
		private AvailableConstructionItem_BottomInformations bottomInformations;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagListeners;

		[SerializeField]
		private UIAnimatorComponent changeViewingModeAnimator;

		private ISettlementScreen settlementScreen;

		private AvailableConstructionInfo availableConstructionInfo;

		private SettlementScreen_AvailableConstructionsPanel settlementScreenAvailableConstructionsPanel;

		private ConstructibleDefinition constructibleDefinition;

		private ConstructibleUIMapper constructibleUIMapper;

		[NonSerialized]
		private ConstructibleItemTooltipTarget constructibleItemTooltipTarget = new ConstructibleItemTooltipTarget();

		/// <summary>
		/// Starts as All so an unbound item counts as failing every check; Unbind sets it back to
		/// All.
		/// </summary>
		[NonSerialized]
		private ConstructionFailureFlags availableConstructionFailureFlags = ConstructionFailureFlags.All;

		private static int numberOfMissingResourceItemsToPreInstantiate = 4;

		public bool IsBoundTo(StaticString constructibleDefinitionName)
		{
			// Matches by definition name only, so the panel can find the tile bound to a given
			// constructible.
			return availableConstructionInfo.ConstructibleDefinitionName == constructibleDefinitionName;
		}

		public void SendQueueOrBuyoutOrder(ActionType buyoutActionType = ActionType.Queue)
		{
			// The checks run in order and stop at the first match, routing each definition family
			// to its own screen handler; the empire-wide handler is the only one not given the
			// action type.
			if ((object)constructibleDefinition is EmpireWideConstructionDefinition)
			{
				settlementScreen.OnEmpireWideConstructionClicked(ref availableConstructionInfo);
			}
			else if ((object)constructibleDefinition is ExtensionDistrictDefinition)
			{
				settlementScreen.OnAvailableExtensionClicked(ref availableConstructionInfo, buyoutActionType);
			}
			else if ((object)constructibleDefinition is ConstructibleActionDefinition)
			{
				settlementScreen.OnConstructibleActionClicked(ref availableConstructionInfo, buyoutActionType);
			}
			else if (constructibleDefinition is SettlementImprovementDefinition || constructibleDefinition is UnitDefinition || constructibleDefinition is SettlementEvolutionDefinition || constructibleDefinition is RepeatableDefinition || constructibleDefinition is EmpireWideConstructionParticipationDefinition || constructibleDefinition is RaiseArmyDefinition)
			{
				settlementScreen.OnAvailableConstructibleClicked(ref availableConstructionInfo, buyoutActionType);
			}
			else
			{
				// An unrecognised definition type is only logged, and no order is sent.
				Diagnostics.LogError($"Trying to queue constructible '{constructibleDefinition.Name}' with an unknown type '{((object)constructibleDefinition).GetType()}'");
			}
		}

		public Vector2 GetWantedWidthHeight()
		{
			// The viewing-mode animator's width and height items hold both tile sizes: Min is the
			// Item-mode size and Max the List-mode size.
			Cyrotor.UI.Animations.IUIAnimationItem<float> widthAnimationItem = changeViewingModeAnimator.FindItem<float>(ItemIdentifiers.Width, UITransform);
			Cyrotor.UI.Animations.IUIAnimationItem<float> heightAnimationItem = changeViewingModeAnimator.FindItem<float>(ItemIdentifiers.Height, UITransform);
			switch (SettingUtils.SettingService.ConstructibleViewingMode)
			{
			case SettlementScreen_AvailableConstructionsPanel.ViewingMode.Item:
				return new Vector2(widthAnimationItem.Min, heightAnimationItem.Min);
			case SettlementScreen_AvailableConstructionsPanel.ViewingMode.List:
				return new Vector2(widthAnimationItem.Max, heightAnimationItem.Max);
			// Any other viewing mode logs an error and reports a zero size.
			default:
				Diagnostics.LogError($"Unhandled AvailableConstructionsPanel.ViewingMode: '{SettingUtils.SettingService.ConstructibleViewingMode}. Please handle it'");
				return Vector2.zero;
			}
		}

		public void ChangeViewingMode(SettlementScreen_AvailableConstructionsPanel.ViewingMode viewingMode, bool instant = false)
		{
			// List mode sits at animator ratio 1 and Item mode at ratio 0, matching the Max and
			// Min sizes in GetWantedWidthHeight.
			bool isReversed = viewingMode == SettlementScreen_AvailableConstructionsPanel.ViewingMode.List;
			// When no transition should be seen (instant, or the animator's transform is hidden),
			// any running animation is paused and the end state is applied directly.
			if (instant || !((UIComponent)changeViewingModeAnimator).UITransform.VisibleGlobally)
			{
				if (changeViewingModeAnimator.InProgress)
				{
					changeViewingModeAnimator.Pause();
				}
				changeViewingModeAnimator.ResetAtRatio(isReversed ? 1f : 0f, true);
			}
			else
			{
				// List plays forward from 0 to 1 and Item plays reversed from 1 to 0; if an
				// animation is already running, only its direction flips, so it turns back from
				// its current position.
				changeViewingModeAnimator.IsReversed = !isReversed;
				if (!changeViewingModeAnimator.InProgress)
				{
					changeViewingModeAnimator.ResetAtRatio(isReversed ? 0f : 1f, true);
					changeViewingModeAnimator.Play();
				}
			}
			bottomInformations.ChangeViewingMode(viewingMode, instant);
			// Refresh re-evaluates the category group visibility, which depends on the viewing
			// mode setting.
			Refresh(ref availableConstructionInfo);
		}

		public void Bind(ref AvailableConstructionInfo availableConstructionInfo, SettlementScreen_AvailableConstructionsPanel client, ISettlementScreen settlementScreen)
		{
			this.availableConstructionInfo = availableConstructionInfo;
			settlementScreenAvailableConstructionsPanel = client;
			this.settlementScreen = settlementScreen;
			constructibleDefinition = Utils.GameUtils.GetConstructibleDefinition(availableConstructionInfo.ConstructibleDefinitionName);
			constructibleUIMapper = Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(availableConstructionInfo.ConstructibleDefinitionName);
			constructiblePortrait.Refresh(constructibleDefinition);
			// A missing UI mapper leaves the portrait with UITexture.None instead of failing.
			constructiblePortrait.ConstructibleTexture = constructibleUIMapper?.GetImage(DataUtils.ImageSize.Small) ?? UITexture.None;
			((UIComponent)emblematicIcon).UITransform.VisibleSelf = Utils.GameUtils.IsEmblematicConstructibleFor(availableConstructionInfo.ConstructibleDefinitionName, Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex);
			bottomInformations.Bind(constructibleUIMapper, settlementScreenAvailableConstructionsPanel, this);
			BindTooltip();
			BindConstructibleCategory();
			// Refresh runs before the viewing mode change and the tutorial tags, because those
			// tags read the InteractiveSelf value that Refresh sets.
			Refresh(ref this.availableConstructionInfo);
			ChangeViewingMode(SettingUtils.SettingService.ConstructibleViewingMode, instant: true);
			BindAvailableConstructibleItemTags();
		}

		public void Unbind()
		{
			UnbindTooltip();
			constructibleItemTooltipTarget.Clear();
			bottomInformations.Unbind();
			UnbindConstructibleCategory();
			constructibleDefinition = null;
			constructibleUIMapper = null;
			// Clearing the definition, mapper, panel and screen means Refresh or a click before
			// the next Bind would have nothing to work with.
			availableConstructionInfo = default(AvailableConstructionInfo);
			settlementScreenAvailableConstructionsPanel = null;
			this.settlementScreen = null;
			availableConstructionFailureFlags = ConstructionFailureFlags.All;
		}

		public void Refresh(ref AvailableConstructionInfo availableConstructionInfo)
		{
			this.availableConstructionInfo = availableConstructionInfo;
			// Buyout mode decides which set of failure checks applies for the whole refresh.
			bool isInBuyoutMode = settlementScreenAvailableConstructionsPanel.IsInBuyoutMode;
			styleTagListeners.ClearTags(false, false);
			if (isInBuyoutMode)
			{
				// In buyout mode only the buyout checks for the panel's current action type count.
				availableConstructionFailureFlags = this.availableConstructionInfo.ComputeBuyoutFailureFlags(settlementScreenAvailableConstructionsPanel.CurrentBuyoutActionType);
			}
			else
			{
				// Otherwise the stored flags are OR'd with the flags computed as if enqueued, so a
				// failure from either source blocks the item.
				availableConstructionFailureFlags = this.availableConstructionInfo.FailureFlags | this.availableConstructionInfo.ComputeFailureFlagsWithEnqueue();
			}
			styleTagListeners.ApplyTags(false);
			// The item is clickable only when the UI is not locked by end turn and no failure flag
			// is set; GodMode overrides the flags but not the end-turn lock. Example: flags
			// AlreadyQueued with GodMode off makes the item non-interactive.
			UITransform.InteractiveSelf = !Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn && (availableConstructionFailureFlags == ConstructionFailureFlags.None || GodMode.Enabled);
			// The category group shows only in Item mode, and only when the definition has a
			// category or is a unit, whose picto comes from its unit class.
			bool visibleSelf = SettingUtils.SettingService.ConstructibleViewingMode == SettlementScreen_AvailableConstructionsPanel.ViewingMode.Item && (!(constructibleDefinition.Category == ConstructibleCategory.None) || constructibleDefinition is UnitDefinition);
			((UIComponent)constructibleCategoryGroup).UITransform.VisibleSelf = visibleSelf;
			// A negative index means the local empire has no matching empire-wide construction
			// info; RefreshTooltip uses it only when it is at least 0.
			int indexOfEmpireWide = Utils.GameUtils.EmpireWide.IndexOfEmpireWideConstructionInfo(this.availableConstructionInfo.ConstructibleDefinitionName, (int)Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex, forConstruction: false);
			// The stability prerequisite is translated into a text handed to the bottom
			// informations.
			string availableCause = Utils.GameUtils.Settlement.TranslateStabilityPrerequisite(ref constructibleDefinition.SettlementStabilityPrerequisite);
			bottomInformations.Refresh(ref availableConstructionInfo, availableConstructionFailureFlags, indexOfEmpireWide, availableCause);
			RefreshTooltip(indexOfEmpireWide);
		}

		protected override void Load()
		{
			((UIBehaviour)button).LoadIfNecessary();
			base.Load();
			button.LeftClick += Button_LeftClick;
			styleTagListeners.Reload();
		}

		protected override void Unload()
		{
			button.LeftClick -= Button_LeftClick;
			styleTagListeners.Unload();
			base.Unload();
		}

		private void BindAvailableConstructibleItemTags()
		{
			// Tutorial tags cannot be written until the Stamp is loaded, so this step is skipped
			// before that.
			if (!Stamp.IsLoaded)
			{
				return;
			}
			Stamp.ClearTags();
			if (!(constructibleDefinition == null))
			{
				// Tags are derived from the definition, the current interactivity and the stored
				// failure flags.
				TutorialHelper.SetConstructibleItemTags(constructibleDefinition, ref Stamp, UITransform.InteractiveSelf, availableConstructionInfo.FailureFlags);
			}
		}

		private void BindConstructibleCategory()
		{
			UIMapper categoryMapper = null;
			StaticString imageSize = DataUtils.ImageSize.Picto;
			// Units take their picto from the unit class mapper at Small size; other definitions
			// use the category enum mapper at Picto size, and a None category gets no mapper.
			if (constructibleDefinition is UnitDefinition unitDefinition)
			{
				categoryMapper = Utils.DataUtils.GetUIMapper(unitDefinition.UnitClassName);
				imageSize = DataUtils.ImageSize.Small;
			}
			else if (constructibleDefinition.Category != ConstructibleCategory.None)
			{
				categoryMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(constructibleDefinition.Category);
			}
			constructibleCategory.Texture = (categoryMapper?.GetImage(imageSize) ?? UITexture.None);
			// Without a mapper the picto gets no texture and is tinted magenta.
			constructibleCategory.Color = ((categoryMapper != null) ? categoryMapper.Color : Color.magenta);
		}

		private void UnbindConstructibleCategory()
		{
			// Restores the neutral white texture and colour while the item is unbound.
			constructibleCategory.Texture = UITexture.White;
			constructibleCategory.Color = Color.white;
		}

		private void BindTooltip()
		{
			// The tooltip is anchored to the whole panel rather than to this tile; the same target
			// object serves as both tooltip arguments.
			tooltip.Anchor = ((UIComponent)settlementScreenAvailableConstructionsPanel).UITransform;
			tooltip.Bind(TooltipUtils.Constructible, constructibleItemTooltipTarget, constructibleItemTooltipTarget);
		}

		private void UnbindTooltip()
		{
			constructibleItemTooltipTarget.Clear();
			tooltip.Unbind(true);
		}

		private void RefreshTooltip(int indexOfEmpireWide)
		{
			SettlementCursorSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.SettlementCursorSnapshot.PresentationData;
			// The tooltip source is chosen in priority order: an already-queued entry, then the
			// empire-wide construction, then this available construction with its current flags.
			if ((availableConstructionInfo.FailureFlags & ConstructionFailureFlags.AlreadyQueued) != 0)
			{
				int queuedConstructionIndex = presentationData.IndexOfCurrentConstructionInfo(availableConstructionInfo.ConstructibleDefinitionName);
				// If the queued entry cannot be found, the tooltip target is left as it was.
				if (queuedConstructionIndex >= 0)
				{
					constructibleItemTooltipTarget.Refresh(ref presentationData.CurrentConstructionInfos[queuedConstructionIndex]);
					// The failure text is built from the stored flags only, not the recomputed
					// ones.
					constructibleItemTooltipTarget.Failures = ((IFailureWorker)FailureUtils.GenerateFailures(availableConstructionInfo.FailureFlags)).Translate(false);
				}
			}
			else if (indexOfEmpireWide >= 0)
			{
				constructibleItemTooltipTarget.Refresh(ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[indexOfEmpireWide]);
			}
			else
			{
				// This branch passes the recomputed flags, the panel's buyout action type and the
				// remaining construction queue resource stock.
				constructibleItemTooltipTarget.Refresh(ref availableConstructionInfo, availableConstructionFailureFlags, settlementScreenAvailableConstructionsPanel.CurrentBuyoutActionType, presentationData.RemainingConstructionQueueResourceStock);
			}
			GameplayOrientation hint = GameplayOrientation.None;
			// The stability hint is added only for an owned settlement, a plain constructible, and
			// an empire whose exotic abilities give a public order bonus on building completion.
			if (presentationData.SettlementStatus == SettlementStatuses.Owned && constructibleDefinition.ConstructibleType == ConstructibleType.Constructible && (Utils.GameUtils.GetCurrentEmpireInfo().ExoticAbilityFlags & ExoticAbilityFlags.BonusPublicOrderOnBuildingComplete) != 0)
			{
				hint = GameplayOrientation.Stability;
				FixedPoint stabilityBonusFromCompletingConstruction = Cyrotor.Mercury.Interop.Snapshots.AffinityPanelSnapshot.PresentationData.BuilderAffinityInfo.StabilityBonusFromCompletingConstruction;
				// The bonus amount comes from the builder affinity snapshot; the interpolated
				// string is the fallback if localization fails.
				constructibleItemTooltipTarget.GameplayOrientationHint = Utils.TextUtils.StartLocalize("%GameplayOrientationHintBuilderStabilityBonusAfterConstructionCompletion").AddParam(Utils.FormatUtils.FormatAmount(stabilityBonusFromCompletingConstruction), alwaysFullString: true).Translate($"{stabilityBonusFromCompletingConstruction} [PublicOrder] bonus after completion");
			}
			// The orientation is written on every refresh, so it goes back to None when the
			// conditions no longer hold.
			constructibleItemTooltipTarget.GameplayOrientation = hint;
			// Tells the tooltip its content changed so it can update.
			tooltip.OnContentChanged();
		}

		private void Button_LeftClick(IUIButton button)
		{
			// The tutorial is told about the interaction before the order is sent.
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
			SendQueueOrBuyoutOrder(settlementScreenAvailableConstructionsPanel.CurrentBuyoutActionType);
		}
	}
}
