/*
 * Shows the local empire's net research, the technology at the head of its research queue and a
 * scrollable list of the other available technologies, and turns switches on those items into
 * research orders. On presentation start it waits for the technology snapshot to refresh once,
 * counts the listed technologies to reserve pooled items, and subscribes Dirtyfy to the game and
 * technology snapshots so that Refresh reruns when their data changes. Showing starts the snapshot
 * with the Available flag and holds the window back until the snapshot has refreshed, and hiding
 * stops it. Refresh reconciles the pooled list items with the snapshot data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Events;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ControlBannerTechnologyPopup : GameWindow
	{
		[Header("Empire Research Net")]
		[SerializeField]
		private UILabel empireResearchNetLabel;

		[SerializeField]
		private UITooltip empireScienceNetTooltip;

		[Header("Current Research")]
		[SerializeField]
		private ControlBannerTechnologyPopup_TechnologyItem currentTechnologyItem;

		[SerializeField]
		private UILabel currentTechnologyEmptyLabel;

		[SerializeField]
		private UIAnimatorComponent currentTechnologyShowAnimation;

		[Header("Available Technologies")]
		[SerializeField]
		private UIScrollView availableTechnologiesScrollview;

		[SerializeField]
		private UITable1D availableTechnologiesGroup;

		[SerializeField]
		private ControlBannerTechnologyPopup_TechnologyItem availableTechnologyItemSample;

		/// <summary>
		/// Load hands the pool the group, the sample item and the per-item load and unload
		/// callbacks, and DoReserveTechnologyItems sizes it.
		/// </summary>
		private Pool<ControlBannerTechnologyPopup_TechnologyItem> availableTechnologyItemPool;

		[Header("Buttons")]
		[SerializeField]
		private UIButton closeButton;

		[SerializeField]
		private UIComponent currentTechnnologyGroup;

		[SerializeField]
		private UIButton goToTechnologyScreenButton;

		/// <summary>
		/// Title, description and property name are set in Load. EmpireGUID is set on presentation
		/// start and on each local empire change, so the breakdown follows the current empire.
		/// </summary>
		private EmpirePropertyBreakdownTooltipTarget empireScienceNetTooltipTarget = new EmpirePropertyBreakdownTooltipTarget();

		/// <summary>
		/// Holds the shown list items in display order between refreshes. During
		/// RefreshAvailableTechnologies it can hold null slots and stale items past insertIndex.
		/// </summary>
		private List<ControlBannerTechnologyPopup_TechnologyItem> currentAvailableTechnologyItems = new List<ControlBannerTechnologyPopup_TechnologyItem>();

		public Vector2 CursorSnapPosition => goToTechnologyScreenButton.UITransform.GlobalPosition;

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			// Points the research tooltip at the empire that has just become local.
			empireScienceNetTooltipTarget.EmpireGUID = Utils.GameUtils.GetCurrentEmpireInfo().SimulationEntityGuid;
		}

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// This coroutine waits for a snapshot refresh, so the subscriptions below happen only
			// after the pool is reserved.
			yield return DoReserveTechnologyItems();
			Snapshots.GameSnapshot.PresentationDataChanged += Dirtyfy;
			Snapshots.TechnologyScreenSnapshot.PresentationDataChanged += Dirtyfy;
			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			empireScienceNetTooltipTarget.EmpireGUID = empireInfo.SimulationEntityGuid;
		}

		public override void OnPresentationShuttingDown()
		{
			// Returns every shown item to the pool while the handlers that refresh them are still
			// attached.
			ReleaseTechnologyItems();
			Snapshots.GameSnapshot.PresentationDataChanged -= Dirtyfy;
			Snapshots.TechnologyScreenSnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		protected override void Load()
		{
			// The group, the sample and the current item are loaded before base.Load and before
			// the pool receives them.
			availableTechnologiesGroup.LoadIfNecessary();
			availableTechnologyItemSample.LoadIfNecessary();
			currentTechnologyItem.LoadIfNecessary();
			base.Load();
			availableTechnologyItemPool.Load(availableTechnologiesGroup, availableTechnologyItemSample, LoadTechnologyItem, UnloadTechnologyItem);
			// The current item shares the switch handler that LoadTechnologyItem attaches to each
			// pooled item.
			currentTechnologyItem.Switch += TechnologyItem_Switch;
			goToTechnologyScreenButton.LeftClick += TechnologyScreenButton_LeftClick;
			closeButton.LeftClick += CloseButton_LeftClick;
			empireScienceNetTooltipTarget.Title = "%EmpireScienceNetTitle";
			empireScienceNetTooltipTarget.Description = "%EmpireScienceNetDescription";
			empireScienceNetTooltipTarget.PropertyName = "ResearchNet";
			empireScienceNetTooltip.Bind(TooltipUtils.PropertyBreakdown, empireScienceNetTooltipTarget);
		}

		protected override void Unload()
		{
			empireScienceNetTooltip.Unbind();
			closeButton.LeftClick -= CloseButton_LeftClick;
			goToTechnologyScreenButton.LeftClick -= TechnologyScreenButton_LeftClick;
			currentTechnologyItem.Switch -= TechnologyItem_Switch;
			availableTechnologyItemPool.Unload();
			base.Unload();
		}

		protected override void OnPreShow()
		{
			base.OnPreShow();
			// Pairs with Stop in OnBeginHide, and IsReadyForShowing waits for the first refresh
			// after this Start.
			Snapshots.TechnologyScreenSnapshot.Start(TechnologyScreenSnapshot.ActivationFlags.Available);
		}

		protected override bool IsReadyForShowing()
		{
			if (base.IsReadyForShowing())
			{
				// Showing waits for fresh snapshot data, so the first Refresh never reads data
				// left from before Start.
				return Snapshots.TechnologyScreenSnapshot.HasBeenRefreshedSinceStarted;
			}
			return false;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The builder is shared through Utils.GameUtils, so it is cleared first; the label
			// gets the localized title on one line and the instructions after it.
			Utils.GameUtils.StringBuilder.Clear();
			Utils.GameUtils.StringBuilder.AppendLine(Utils.TextUtils.Localize("%ControlBannerTechnologyPopupNoTechnologySelected"));
			Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize("%ControlBannerTechnologyPopupNoTechnologySelectedInstructions"));
			currentTechnologyEmptyLabel.Text = Utils.GameUtils.StringBuilder.ToString();
			// Each opening starts the list scrolled back to the top.
			availableTechnologiesScrollview.ResetVertically();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			Snapshots.TechnologyScreenSnapshot.Stop(TechnologyScreenSnapshot.ActivationFlags.Available);
		}

		protected override void Refresh()
		{
			base.Refresh();
			ref EmpireInfo currentEmpireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
			RefreshEmpireResearchNet(ref currentEmpireInfo);
			// While the window is not fully visible, the current item's animation snaps to its end
			// state instead of playing.
			RefreshCurrentTechnology(ref currentEmpireInfo.CurrentTechnologyInfo, Visibility != VisibilityState.Visible);
			RefreshAvailableTechnologies(Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo);
			RefreshStampTags(ref currentEmpireInfo);
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			// The current item's animators are ticked only while it is visible.
			if (currentTechnologyItem.UITransform.VisibleSelf)
			{
				currentTechnologyItem.UpdateAnimators();
			}
		}

		/// <summary>
		/// Lists only technologies in the Available state that are not at queue index 0. Index 0
		/// comes through CurrentTechnologyInfo and is shown by currentTechnologyItem.
		/// </summary>
		private static bool IsListed(ref TechnologyInfo technologyInfo)
		{
			if (technologyInfo.TechnologyState != TechnologyStates.Available)
			{
				return false;
			}
			if (technologyInfo.IndexInQueue == 0)
			{
				return false;
			}
			return true;
		}

		private IEnumerator DoReserveTechnologyItems()
		{
			int numberOfAvailableItems = 0;
			// Starts and stops the snapshot itself so the count works whether or not the window is
			// showing.
			Snapshots.TechnologyScreenSnapshot.Start(TechnologyScreenSnapshot.ActivationFlags.Available);
			while (!Snapshots.TechnologyScreenSnapshot.HasBeenRefreshedSinceStarted)
			{
				yield return null;
			}
			TechnologyInfo[] technologyInfo = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo;
			int i = 0;
			int technologyCount = technologyInfo.Length;
			while (i < technologyCount)
			{
				if (IsListed(ref technologyInfo[i]))
				{
					numberOfAvailableItems++;
				}
				i++;
			}
			Snapshots.TechnologyScreenSnapshot.Stop(TechnologyScreenSnapshot.ActivationFlags.Available);
			// Reserves at least 6 items, so 2 listed technologies still reserve 6 and 10 reserve
			// 10.
			numberOfAvailableItems = Mathf.Max(6, numberOfAvailableItems);
			availableTechnologyItemPool.ReserveItems(numberOfAvailableItems);
		}

		private void LoadTechnologyItem(ControlBannerTechnologyPopup_TechnologyItem item)
		{
			// Pooled items start hidden and become visible only when RefreshAvailableTechnologies
			// binds them.
			item.UITransform.VisibleSelf = false;
			item.ReserveUnlockItems();
			item.Switch += TechnologyItem_Switch;
		}

		private void UnloadTechnologyItem(ControlBannerTechnologyPopup_TechnologyItem item)
		{
			item.Switch -= TechnologyItem_Switch;
		}

		private void RefreshEmpireResearchNet(ref EmpireInfo empireInfo)
		{
			FixedPoint amount = empireInfo.ResearchNet;
			// The one-element parameter array is shared through TextUtils and is overwritten on
			// every call.
			LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[1];
			parameters[0] = new LocalizedStringParameter
			{
				StringValue = FormatUtils.FormatAmount(amount, displaySign: true)
			};
			empireResearchNetLabel.Text = Cyrotor.UI.UIServiceAccessManager.LocalizationService.Localize("%ControlBannerTechnologyPopupEmpireResearchNetTitle", "Empire Research: " + parameters[0].StringValue + "[ScienceColored]/[Turn]", parameters);
			// Lets an open breakdown tooltip pick up the new value.
			empireScienceNetTooltip.OnContentChanged();
		}

		private void RefreshCurrentTechnology(ref TechnologyInfo currentTechnology, bool instant)
		{
			bool hasCurrentTechnology = !StaticString.IsNullOrEmpty(currentTechnology.TechnologyDefinitionName);
			// A changed definition name rebinds the item. For example, if research finishes and
			// the name becomes empty, the item is unbound, the animation is reset to its midpoint,
			// and the reversed play below hides it.
			if (currentTechnologyItem.TechnologyDefinitionName != currentTechnology.TechnologyDefinitionName)
			{
				currentTechnologyItem.Unbind();
				currentTechnologyShowAnimation.ResetAtRatio(0.5f);
				if (hasCurrentTechnology)
				{
					currentTechnologyItem.Bind(ref currentTechnology);
					currentTechnologyItem.Refresh(ref currentTechnology, refreshCost: true);
				}
			}
			else if (hasCurrentTechnology)
			{
				// For the same technology the cost is refreshed only while the window is not fully
				// visible.
				currentTechnologyItem.Refresh(ref currentTechnology, Visibility != VisibilityState.Visible);
			}
			if (instant)
			{
				// Snaps to fully shown (1) when a technology is set, or fully hidden (0) when none
				// is.
				currentTechnologyShowAnimation.ResetAtRatio(hasCurrentTechnology ? 1f : 0f);
			}
			else
			{
				currentTechnologyShowAnimation.IsReversed = !hasCurrentTechnology;
				currentTechnologyShowAnimation.Play();
			}
			// An unbound current item cannot be switched.
			currentTechnologyItem.UITransform.InteractiveSelf = !StaticString.IsNullOrEmpty(currentTechnologyItem.TechnologyDefinitionName);
		}

		private void RefreshAvailableTechnologies(TechnologyInfo[] allTechnologyInfo)
		{
			// Example: the list holds [A,B,C] and B, D are now listed. B is found at 1, nulled and
			// inserted at 0, giving [B,A,null,C]. D is not found from index 1, so a new item is
			// inserted at 1, giving [B,D,A,null,C]. The release then frees A and C and trims the
			// list to [B,D].
			int insertIndex = 0;
			int i = 0;
			int technologyInfoCount = Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo.Length;
			for (; i < technologyInfoCount; i++)
			{
				ref TechnologyInfo technologyInfo = ref Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo[i];
				if (!IsListed(ref technologyInfo))
				{
					continue;
				}
				ControlBannerTechnologyPopup_TechnologyItem technologyItem = null;
				// Searching only from insertIndex onward skips items already placed this refresh, so each
				// technology claims at most one previously shown item and keeps its binding
				// instead of being rebound.
				int existingItemIndex = IndexOfTechnologyItem(technologyInfo.TechnologyDefinitionName, insertIndex);
				if (existingItemIndex >= 0)
				{
					technologyItem = currentAvailableTechnologyItems[existingItemIndex];
					currentAvailableTechnologyItems[existingItemIndex] = null;
				}
				else
				{
					// Only new items are bound and shown; reused items keep their existing
					// binding.
					technologyItem = availableTechnologyItemPool.GetOrCreateItem();
					technologyItem.Bind(ref technologyInfo);
					technologyItem.UITransform.VisibleSelf = true;
				}
				technologyItem.Refresh(ref technologyInfo, refreshCost: true);
				// Re-enables items that TechnologyItem_Switch disabled after posting an order.
				technologyItem.UITransform.InteractiveSelf = true;
				// Items reused from the list were nulled in place and kept items are inserted at
				// the front, so after the loop the first insertIndex entries hold this refresh's items and
				// everything past insertIndex is old leftovers or nulls.
				currentAvailableTechnologyItems.Insert(insertIndex++, technologyItem);
			}
			// Releases every item past the first insertIndex, that is, technologies no longer listed, then
			// trims the list so its count equals insertIndex.
			ReleaseTechnologyItems(insertIndex);
			// After the release the list holds exactly insertIndex items. Sorting them and setting
			// sibling indices makes the layout order follow CompareTechnologies.
			currentAvailableTechnologyItems.Sort(ControlBannerTechnologyPopup_TechnologyItem.CompareTechnologies);
			for (int j = 0; j < insertIndex; j++)
			{
				currentAvailableTechnologyItems[j].transform.SetSiblingIndex(j);
			}
		}

		private int IndexOfTechnologyItem(StaticString definitionName, int startingIndex = 0)
		{
			int itemCount = currentAvailableTechnologyItems.Count;
			int i = startingIndex;
			while (i < itemCount)
			{
				ControlBannerTechnologyPopup_TechnologyItem technologyItem = currentAvailableTechnologyItems[i];
				// Skips the null slots left by items already reused in this refresh.
				if (!(technologyItem == null) && !(technologyItem.TechnologyDefinitionName != definitionName))
				{
					return i;
				}
				i++;
			}
			return -1;
		}

		/// <summary>
		/// With the default 0 every item is released, as at presentation shutdown. Each item is
		/// hidden, unbound and returned to the pool, while null slots are just removed.
		/// </summary>
		private void ReleaseTechnologyItems(int startingIndex = 0)
		{
			int itemCount = currentAvailableTechnologyItems.Count;
			for (int i = startingIndex; i < itemCount; i++)
			{
				ControlBannerTechnologyPopup_TechnologyItem technologyItem = currentAvailableTechnologyItems[i];
				if (technologyItem != null)
				{
					technologyItem.UITransform.VisibleSelf = false;
					technologyItem.Unbind();
					availableTechnologyItemPool.ReleaseItem(technologyItem);
				}
			}
			currentAvailableTechnologyItems.RemoveRange(startingIndex, itemCount - startingIndex);
		}

		private void RefreshStampTags(ref EmpireInfo empireInfo)
		{
			// Tags the current technology group for the tutorial, using the help layer tag that
			// CurrentTechnologyGroup_Tagger chooses.
			StampUtils.RefreshTagsIfLoaded(ref currentTechnnologyGroup.Stamp, TutorialTags.TechnologyButtonTag, CurrentTechnologyGroup_Tagger);
		}

		private void TechnologyItem_Switch(ControlBannerTechnologyPopup_TechnologyItem technologyItem, bool state)
		{
			StaticString technologyName = technologyItem.TechnologyDefinitionName;
			// An unbound item posts no order.
			if (StaticString.IsNullOrEmpty(technologyName))
			{
				Diagnostics.LogWarning("TechnologyItem is not bound to anything");
				return;
			}
			// In god mode any switch completes the technology for the local empire. It returns
			// before the item is disabled.
			if (GodMode.Enabled)
			{
				EditorOrderCompleteTechnology order = new EditorOrderCompleteTechnology
				{
					EmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex,
					TechnologyName = technologyName
				};
				Sandbox.SandboxManager.PostOrder(order);
				return;
			}
			if (state)
			{
				int index = Snapshots.TechnologyScreenSnapshot.PresentationData.IndexOfTechnologyInfo(technologyName);
				ref TechnologyInfo technologyInfo = ref Snapshots.TechnologyScreenSnapshot.PresentationData.TechnologyInfo[index];
				// A technology already queued after the head is moved to index 0; otherwise it is
				// enqueued with EnqueuePosition.Now.
				if (technologyInfo.IndexInQueue > 0)
				{
					OrderMoveTechnologyInQueue moveOrder = new OrderMoveTechnologyInQueue
					{
						FromTechnologyIndex = technologyInfo.IndexInQueue,
						ToTechnologyIndex = 0
					};
					Sandbox.SandboxManager.PostOrder(moveOrder);
				}
				else
				{
					OrderEnqueueTechnology enqueueOrder = new OrderEnqueueTechnology
					{
						TechnologyName = technologyName,
						EnqueuePosition = EnqueuePosition.Now
					};
					Sandbox.SandboxManager.PostOrder(enqueueOrder);
				}
			}
			else
			{
				// Switching off removes the technology from the queue by name.
				OrderRemoveTechnologyByName removeOrder = new OrderRemoveTechnologyByName
				{
					TechnologyName = technologyName
				};
				Sandbox.SandboxManager.PostOrder(removeOrder);
			}
			// Blocks repeat switches until the next Refresh re-enables the item.
			technologyItem.UITransform.InteractiveSelf = false;
		}

		private void TechnologyScreenButton_LeftClick(IUIButton source)
		{
			WindowsUtils.ShowWindow<TechnologyScreen>();
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			// The popup closes by asking the ControlBanner window, if one exists, to request its
			// none state.
			WindowsUtils.GetWindow<Cyrotor.Mercury.UI.ControlBanner>()?.RequestNoneState();
		}

		private bool CurrentTechnologyGroup_Tagger(out StaticString tag)
		{
			ref readonly TechnologyInfo technologyInfo = ref Utils.GameUtils.GetCurrentEmpireInfo().CurrentTechnologyInfo;
			// Chooses the ongoing-research tag when the current technology name is not empty, and
			// always reports that a tag was produced.
			tag = ((technologyInfo.TechnologyDefinitionName != StaticString.Empty) ? HelpLayerTags.OngoingResearchTag : HelpLayerTags.NoOngoingResearchTag);
			return true;
		}
	}
}
