/*
 * Shows one narrative event notification in a window and turns the player's answer into simulation
 * orders. Bind maps the mandatory entry to a notification id, finds that narrative notification in
 * the banner snapshot, and restores or creates a remembered choice for it. OnPreShow starts a
 * details request, and the window waits until it succeeds; Refresh then reads the event definition
 * and shows either pooled choice items or a table of unlocked civics. Each selection is written
 * both to selectedChoiceIndex and to a per-notification cache that outlives the window and is
 * compacted when banner data changes. Confirm posts a choice order when the definition has more
 * than one choice, then dismisses the notification; minimize only closes the window.
 * UnlockedCivicsItem is one row of the civics table, showing a civic's scope icon and title.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class NarrativeWindow : IntrusiveWindow
	{
		/// <summary>
		/// GUID of the bound narrative event, copied from the notification in Bind and reset to
		/// Zero by Unbind.
		/// </summary>
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID NarrativeEventGUID
		{
			get
			{
				return narrativeEventGuid;
			}
		}

		/// <summary>
		/// The banner subscription lasts for the whole presentation, not just while the window is
		/// shown, so the choice cache is compacted even while the window is hidden.
		/// </summary>
		public override System.Collections.IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationDataChanged += NotificationBannerSnapshot_PresentationDataChanged;
		}

		/// <summary>
		/// Unsubscribes and clears every remembered choice, so no cache entry survives into a later
		/// presentation.
		/// </summary>
		public override void OnPresentationShuttingDown()
		{
			Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= NotificationBannerSnapshot_PresentationDataChanged;
			allNarrativeChoicesCache.Clear();
			base.OnPresentationShuttingDown();
		}

		protected override void Load()
		{
			// Sections
			confirmButton.LoadIfNecessary();
			showCivicsButton.LoadIfNecessary();
			acknowledgeCivicsButton.LoadIfNecessary();
			minimizeButton.LoadIfNecessary();

			base.Load();

			// Sections
			choiceItemsPool.Load(choiceItemsGroup, choiceItemSample, LoadNarrativeChoiceItem, UnloadNarrativeChoiceItem);
			confirmButton.LeftClick += ConfirmButton_LeftClick;
			showCivicsButton.LeftClick += ShowCivicsButton_LeftClick;
			acknowledgeCivicsButton.LeftClick += AcknowledgeCivicsButton_LeftClick;
			minimizeButton.LeftClick += MinimizeButton_LeftClick;

			// Takes the width from the loaded layout, replacing the field's initial value; Refresh
			// restores this width for non-civics events after a civics event has narrowed the
			// window.
			defaultWindowWidth = UITransform.Width;
		}

		protected override void Unload()
		{
			confirmButton.LeftClick -= ConfirmButton_LeftClick;
			showCivicsButton.LeftClick -= ShowCivicsButton_LeftClick;
			acknowledgeCivicsButton.LeftClick -= AcknowledgeCivicsButton_LeftClick;
			minimizeButton.LeftClick -= MinimizeButton_LeftClick;

			choiceItemsPool.Unload();

			base.Unload();
		}

		protected override System.Collections.IEnumerator PostLoad()
		{
			yield return base.PostLoad();

			// Sections
			choiceItemsPool.ReserveItems(4);

			unlockedCivicsItemsToggle.State = true;
		}

		protected override void Bind(ref IntrusiveData data)
		{
			// The notification id found here is the key for both the banner lookup and the choice
			// cache.
			MandatoryNarrativeEventUnread narrativeEventUnread = WindowsUtils.MandatoriesController.FindMandatory(data.Id) as MandatoryNarrativeEventUnread;
			notificationId = narrativeEventUnread.NotificationId;

			int indexInPresentationData = Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.IndexOf(notificationId);
			Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NarrativeEventNotificationData> notification = Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[indexInPresentationData] as Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NarrativeEventNotificationData>;

			// A choice already made for this notification, for example before the window was
			// minimized, is restored. Otherwise a -1 entry is added, because
			// NarrativeChoiceItem_Selection writes into this notification's entry without checking
			// that it exists.
			int iChoiceCache = IndexOfNarrativeChoiceCache(notificationId);
			if (iChoiceCache >= 0)
			{
				selectedChoiceIndex = allNarrativeChoicesCache.Data[iChoiceCache].ChoiceIndex;
			}
			else
			{
				NarrativeChoiceCache narrativeChoiceCache = new NarrativeChoiceCache()
				{
					NotificationId = notificationId,
					ChoiceIndex = -1
				};
				allNarrativeChoicesCache.Add(ref narrativeChoiceCache);
				selectedChoiceIndex = -1;
			}

			narrativeEventGuid = notification.Data.SimulationEntityGUID;

			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.NotifyNarrativeWindowOpened(notification.Data.NarrativeEventDefinitionName);
		}

		protected override void Unbind()
		{
			// Back to the unbound sentinels: Zero GUID, notification id -1, no selection.
			narrativeEventGuid = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
			notificationId = -1;
			selectedChoiceIndex = -1;

			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.NotifyNarrativeWindowClosed();
		}

		protected override void OnPreShow()
		{
			base.OnPreShow();

			narrativeEventDetailsAsyncOperation = new NarrativeEventDetailsAsyncOperation((asyncOp) =>
			{
				// If the async op is cancelled, we don't need to disable user interactions because
				// the window hide mecanism will take care of it.
			});

			narrativeEventDetailsAsyncOperation.UponException(NarrativeEventDetailsAsyncOperation_UponException);

			// The request is keyed by the GUID of the notification resolved through
			// notificationId, so Bind must run before the window shows.
			narrativeEventDetailsAsyncOperation.Start(FindNotification().Data.SimulationEntityGUID);

			// Frees items left from an earlier show, so RefreshChoiceItems binds fresh items
			// against the new request.
			ReleaseChoiceItems();
		}

		protected override bool IsReadyForShowing()
		{
			// Refresh reads the request's localized parameters and choice flags, so showing waits
			// until the request has succeeded.
			return base.IsReadyForShowing() && narrativeEventDetailsAsyncOperation.Status == Cyrotor.AsyncStatus.Success;
		}

		protected override void OnBeginShow(bool instant)
		{
			Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NarrativeEventNotificationData> notification = FindNotification();
			Cyrotor.UI.Diagnostics.Log(string.Format("Showing NarrativeWindow: ${0}", notification.Data.NarrativeEventDefinitionName));

			base.OnBeginShow(instant);

			UITransform.InteractiveSelf = true;

			// The definition is looked up by name. If no database exists the result is null, and
			// the confirm button then does nothing.
			narrativeEventDefinition = Cyrotor.Framework.Databases.GetDatabase<Cyrotor.Mercury.Data.Simulation.NarrativeEventDefinition>()?.GetValue(notification.Data.NarrativeEventDefinitionName);

			MoveCameraToLocation(ref notification.Data);

			// Lets a god mode switch redraw the title. It is unsubscribed in OnBeginHide.
			Cyrotor.Mercury.Presentation.GodMode.Toggled += GodMode_Toggled;
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			UITransform.InteractiveSelf = false;

			// Only a running request is cancelled. Both fields are cleared, so the next show
			// starts a new request in OnPreShow.
			if (narrativeEventDetailsAsyncOperation.Status == Cyrotor.AsyncStatus.Running)
			{
				narrativeEventDetailsAsyncOperation.Cancel();
			}
			narrativeEventDetailsAsyncOperation = null;
			narrativeEventDefinition = null;

			Cyrotor.Mercury.Presentation.GodMode.Toggled -= GodMode_Toggled;
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);

			// Choice items are released here as well as in OnPreShow.
			ReleaseChoiceItems();
		}

		protected override void Refresh()
		{
			base.Refresh();
			
			artwork.Texture = narrativeEventDefinition.Image;

			RefreshTitle();
			RefreshDescription();
			
			// Civics events use the narrower width, the civics table and the two civics buttons.
			// All other events use the default width, the choice list and the confirm button.
			if (narrativeEventDefinition.Category.ElementName == NarrativeEventCategoryDefinition.CivicsCategoryName)
			{
				UITransform.Width = civicsUnlockWindowWidth;
				choiceItemsGroup.VisibleSelf = false;
				confirmButton.UITransform.VisibleSelf = false;

				unlockedCivicsItemsToggle.UITransform.VisibleSelf = true;
				showCivicsButton.UITransform.VisibleSelf = true;
				acknowledgeCivicsButton.UITransform.VisibleSelf = true;

				RefreshUnlockedCivicsItems();
			}
			else
			{
				UITransform.Width = defaultWindowWidth; 
				choiceItemsGroup.VisibleSelf = true;
				confirmButton.UITransform.VisibleSelf = true;

				unlockedCivicsItemsToggle.UITransform.VisibleSelf = false;
				showCivicsButton.UITransform.VisibleSelf = false;
				acknowledgeCivicsButton.UITransform.VisibleSelf = false;

				RefreshChoiceItems();
			}

			// Reapplies the stored selection to the cache entry and to any live choice toggles. In
			// the civics branch there are usually no live items, so only the cache entry is
			// written.
			NarrativeChoiceItem_Selection(selectedChoiceIndex);
		}

		private void LoadNarrativeChoiceItem(NarrativeChoiceItem item)
		{
			item.LoadIfNecessary();
			// Items stay hidden until RefreshChoiceItems binds them to a choice.
			item.UITransform.VisibleSelf = false;
			// A change in one item's preferred height makes all items equal again through
			// AdjustToHighestChoiceItem.
			item.PreferredHeightChanged += NarrativeChoiceItem_PreferredHeightChanged;
			item.Selection += NarrativeChoiceItem_Selection;
		}

		private void UnloadNarrativeChoiceItem(NarrativeChoiceItem item)
		{
			item.PreferredHeightChanged -= NarrativeChoiceItem_PreferredHeightChanged;
			item.Selection -= NarrativeChoiceItem_Selection;
		}

		private void MoveCameraToLocation(ref Cyrotor.Mercury.Interop.NarrativeEventNotificationData data)
		{
			// A negative index means the snapshot has no info for this event, and the camera stays
			// where it is. The camera also stays put when the stored position is not valid.
			int index = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.GetNarrativeEventIndexFor(data.SimulationEntityGUID);
			if (index < 0)
				return;

			ref Cyrotor.Mercury.Interop.NarrativeEventInfo narrativeEventInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NarrativeEventInfo.Data[index];
			if (narrativeEventInfo.WorldPosition.IsWorldPositionValid())
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(narrativeEventInfo.WorldPosition, new Vector2(0.5f, 0.3f));
			}
		}

		private void RefreshTitle()
		{
			string title = string.Empty;
			// In god mode, or when the definition has no title, the label shows debug text built
			// from the definition name instead of localized text.
			if (Cyrotor.Mercury.Presentation.GodMode.Enabled || string.IsNullOrEmpty(narrativeEventDefinition.Title))
			{
				title = TextUtils.DebugInfoText(narrativeEventDefinition.Name.ToString());
			}
			else
			{
				title = TextUtils.Localize(narrativeEventDefinition.Title, narrativeEventDetailsAsyncOperation.NarrativeEventDetailsRequest.LocalizedStringParameters);
			}

			// Every label in titles gets the same text.
			foreach (var titleLabel in titles)
			{
				titleLabel.Text = title;
			}
		}

		private void RefreshDescription()
		{
			// An empty description leaves the label empty; the description takes the same
			// parameters as the title.
			string text = string.Empty;
			if (!string.IsNullOrEmpty(narrativeEventDefinition.Description))
			{
				text = TextUtils.Localize(narrativeEventDefinition.Description, narrativeEventDetailsAsyncOperation.NarrativeEventDetailsRequest.LocalizedStringParameters);
			}

			description.Text = text;
		}

		private void RefreshChoiceItems()
		{
			// Walks the definition's choices by index and reads the request's entry at the same
			// index, so the request's choice array must be at least as long as the definition's.
			EnsureChoiceItemsPerIndex();

			short firstShown = -1;
			int showCount = 0, choices = narrativeEventDefinition.Choices.Length;
			for (short index = 0; index < choices; index++)
			{
				ref Cyrotor.Mercury.Interop.RequestNarrativeEventDetails.NarrativeEventChoice narrativeEventChoice = ref narrativeEventDetailsAsyncOperation.NarrativeEventDetailsRequest.NarrativeEventChoices[index];
				NarrativeChoiceItem narrativeChoiceItem = choiceItemsPerChoiceIndex[index];

				// Choices flagged InvalidChoice lose their item. Valid choices get an item that is
				// bound once and kept across later refreshes without being rebound.
				if ((narrativeEventChoice.FailureFlags & Cyrotor.Mercury.Simulation.NarrativeEventChoiceEffectResultTypes.InvalidChoice) != 0)
				{
					if (narrativeChoiceItem != null)
					{
						choiceItemsPerChoiceIndex[index] = null;
						narrativeChoiceItem.UITransform.VisibleSelf = false;
						narrativeChoiceItem.Unbind();
						choiceItemsPool.ReleaseItem(narrativeChoiceItem);
					}
				}
				else
				{
					if (firstShown < 0)
						firstShown = index;

					if (narrativeChoiceItem == null)
					{
						narrativeChoiceItem = choiceItemsPool.GetOrCreateItem();
						narrativeChoiceItem.Bind(narrativeEventDefinition.Choices[index], index, narrativeEventDetailsAsyncOperation.NarrativeEventDetailsRequest);
						narrativeChoiceItem.UITransform.VisibleSelf = true;
						choiceItemsPerChoiceIndex[index] = narrativeChoiceItem;
					}
					// Sibling order follows the choice index, so hidden choices leave no gaps in
					// order.
					narrativeChoiceItem.transform.SetSiblingIndex(index);
					showCount++;
				}
			}
			// Frees slots past the definition's choice count. For example, if the array has 5
			// slots and the definition 3 choices, slots 3 and 4 are released.
			ReleaseChoiceItems(choices);

			// With no stored selection, the first valid choice is selected. If no choice is valid,
			// firstShown stays -1 and nothing is selected.
			if (selectedChoiceIndex < 0)
				NarrativeChoiceItem_Selection(firstShown);

			AdjustToHighestChoiceItem();

			// Example: with 3 choices and choice 0 invalid, firstShown is 1 and showCount is 2, so
			// the button reads as a confirmation. With a single shown choice it reads as an
			// acknowledgement.
			if (showCount > 1)
			{
				confirmButton.Text = "%NarrativeWindowConfirmButtonTitle";
				confirmButton.GetTooltip().Message = "%NarrativeWindowConfirmButtonDescription";
			}
			else
			{
				confirmButton.Text = "%NarrativeWindowAcknowledgeButtonTitle";
				if (narrativeEventDefinition.Category.ElementName == NarrativeEventCategoryDefinition.CivicsCategoryName)
				{
					confirmButton.GetTooltip().Message = "%NarrativeWindowAcknowledgeButtonDescription";
				}
				else
				{
					confirmButton.GetTooltip().Message = "%NarrativeWindowGenericAcknowledgeButtonDescription";
				}
			}
		}

		private void EnsureChoiceItemsPerIndex()
		{
			// A missing request array counts as 0 choices.
			int choices = narrativeEventDetailsAsyncOperation.NarrativeEventDetailsRequest.NarrativeEventChoices?.Length ?? 0;
			int oldLength = choiceItemsPerChoiceIndex?.Length ?? 0;
			// The array only grows and existing items are kept. Example: growing from 2 to 4 slots
			// copies slots 0 and 1 and leaves slots 2 and 3 null.
			if (oldLength < choices)
			{
				NarrativeChoiceItem[] newChoiceItemsPerChoiceIndex = new NarrativeChoiceItem[choices];
				if (oldLength > 0)
				{
					System.Array.Copy(choiceItemsPerChoiceIndex, 0, newChoiceItemsPerChoiceIndex, 0, oldLength);
				}
				choiceItemsPerChoiceIndex = newChoiceItemsPerChoiceIndex;
			}
		}

		/// <summary>
		/// Hides, unbinds and returns each item from startingIndex onward to the pool and clears
		/// its slot. The array keeps its length; the default of 0 frees all items.
		/// </summary>
		private void ReleaseChoiceItems(int startingIndex = 0)
		{
			int length = choiceItemsPerChoiceIndex?.Length ?? 0;
			for (int index = startingIndex; index < length; index++)
			{
				NarrativeChoiceItem narrativeChoiceItem = choiceItemsPerChoiceIndex[index];
				if (narrativeChoiceItem != null)
				{
					choiceItemsPerChoiceIndex[index] = null;
					narrativeChoiceItem.UITransform.VisibleSelf = false;
					narrativeChoiceItem.Unbind();
					choiceItemsPool.ReleaseItem(narrativeChoiceItem);
				}
			}
		}

		/// <summary>
		/// Uses the tallest preferred height among live items, capped at maxChoiceItemHeight, for
		/// every item. Example with the cap at 256: heights 120 and 300 give 256, and the scan
		/// stops early; heights 120 and 180 give 180.
		/// </summary>
		private void AdjustToHighestChoiceItem()
		{
			float chosenChoiceItemHeight = 0.0f;
			int length = choiceItemsPerChoiceIndex?.Length ?? 0;
			for (int index = 0; index < length; index++)
			{
				NarrativeChoiceItem masterItem = choiceItemsPerChoiceIndex[index];
				if (masterItem == null)
					continue;

				chosenChoiceItemHeight = UnityEngine.Mathf.Max(chosenChoiceItemHeight, masterItem.ComputePreferredHeight());

				if (chosenChoiceItemHeight > maxChoiceItemHeight)
				{
					chosenChoiceItemHeight = maxChoiceItemHeight;
					break;
				}
			}

			// All live items get the same height. If there are no items, nothing changes.
			for (int index = 0; index < length; index++)
			{
				NarrativeChoiceItem choiceItem = choiceItemsPerChoiceIndex[index];
				if (choiceItem != null)
				{
					choiceItem.UITransform.Height = chosenChoiceItemHeight;
				}
			}
		}

		private void RefreshUnlockedCivicsItems()
		{
			// Only the first choice's effects are listed.
			NarrativeEventChoice narrativeEventChoice = narrativeEventDefinition.Choices[0];
			// Existing rows are hidden and unbound first, and the shared filter list is cleared,
			// so each refresh rebuilds the table from scratch.
			unlockedCivicsItemsTable.HideChildren<UnlockedCivicsItem>(UnbindUnlockedCivicsItem);

			filteredEffectsUnlockCivics.Clear();
			int count = narrativeEventChoice.NarrativeEventEffects.Length;
			for (int index = 0; index < count; index++)
			{
				SimulationEventEffect simulationEventEffect = narrativeEventChoice.NarrativeEventEffects[index].SimulationEventEffect;
				// Hidden effects are skipped silently. Visible effects that do not unlock civics
				// are logged as errors and not shown.
				if (!simulationEventEffect.Hidden)
				{
					if (simulationEventEffect is SimulationEventEffect_UnlockCivics simulationEventEffect_UnlockCivics)
					{
						filteredEffectsUnlockCivics.Add(simulationEventEffect_UnlockCivics);
					}
					else
					{
						Cyrotor.Diagnostics.LogError("The civics unlocking narrative event '{0}' has an effect of type '{1}' but we cannot show it. Mark it has hidden.", narrativeEventDefinition.Name, simulationEventEffect.GetType());
					}
				}
			}

			unlockedCivicsItemsTable.ReserveChildren(filteredEffectsUnlockCivics.Count, unlockedCivicsItemPrefab, "Item");
			unlockedCivicsItemsTable.RefreshChildren<UnlockedCivicsItem, SimulationEventEffect_UnlockCivics>(filteredEffectsUnlockCivics, BindUnlockedCivicsItem);
		}

		private void BindUnlockedCivicsItem(UnlockedCivicsItem unlockedCivicsItem, SimulationEventEffect_UnlockCivics effectUnlockCivics, int index)
		{
			// Looks up the civic definition by the effect's element name and binds the row to it.
			CivicDefinition civicsDefinition = Utils.GameUtils.Society.GetCivicsDefinition(effectUnlockCivics.CivicReference.ElementName);
			unlockedCivicsItem.Bind(civicsDefinition);
		}

		private void UnbindUnlockedCivicsItem(UnlockedCivicsItem unlockedCivicsItem)
		{
			unlockedCivicsItem.Unbind();
		}

		/// <summary>
		/// Linear search by notification id; returns -1 when the id has no entry.
		/// </summary>
		private int IndexOfNarrativeChoiceCache(int notificationId)
		{
			int length = allNarrativeChoicesCache.Length;
			for (int index = 0; index < length; index++)
			{
				if (allNarrativeChoicesCache.Data[index].NotificationId == notificationId)
					return index;
			}
			return -1;
		}

		private Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NarrativeEventNotificationData> FindNotification()
		{
			// The index is looked up on every call because positions in the banner list can change
			// between calls.
			int index = Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.IndexOf(notificationId);
			return Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[index] as Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NarrativeEventNotificationData>;
		}

		private void DismissNotification()
		{
			// Only marks the notification as dismissed; closing the window is left to the caller.
			Cyrotor.Mercury.Interop.OrderChangeNotificationStatus orderChangeNotificationStatus = new Cyrotor.Mercury.Interop.OrderChangeNotificationStatus()
			{
				NotificationId = notificationId,
				NewStatus = Cyrotor.Mercury.Interop.NotificationStatus.Dismissed,
			};
			Cyrotor.Mercury.Sandbox.SandboxManager.PostOrder(orderChangeNotificationStatus);
		}

		/// <summary>
		/// A choiceIndex of -1 means nothing is selected, and every toggle is switched off.
		/// </summary>
		private void NarrativeChoiceItem_Selection(short choiceIndex)
		{
			selectedChoiceIndex = choiceIndex;
			int iChoiceCache = IndexOfNarrativeChoiceCache(notificationId);
			allNarrativeChoicesCache.Data[iChoiceCache].ChoiceIndex = choiceIndex;

			int length = choiceItemsPerChoiceIndex?.Length ?? 0;
			for (short index = 0; index < length; index++)
			{
				NarrativeChoiceItem narrativeChoiceItem = choiceItemsPerChoiceIndex[index];
				if (narrativeChoiceItem != null)
				{
					// Only the item whose ChoiceIndex equals the selection is toggled on.
					narrativeChoiceItem.Toggle.State = (narrativeChoiceItem.ChoiceIndex == selectedChoiceIndex);
				}
			}
		}

		private void ConfirmButton_LeftClick(IUIButton button)
		{
			if (narrativeEventDefinition == null)
				return;

			// The choice order depends on the definition's number of choices, not on how many were
			// shown. Events with a single choice are only dismissed.
			if (narrativeEventDefinition.Choices.Length > 1)
			{
				Cyrotor.Mercury.Interop.OrderMakeNarrativeEventChoice orderMakeNarrativeEventChoice = new Cyrotor.Mercury.Interop.OrderMakeNarrativeEventChoice()
				{
					NarrativeEventGUID = narrativeEventGuid,
					Choice = selectedChoiceIndex
				};
				Cyrotor.Mercury.Sandbox.SandboxManager.PostOrder(orderMakeNarrativeEventChoice);
			}

			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref confirmButton.Stamp);

			DismissNotification();
			RequestClosure();
		}

		private void ShowCivicsButton_LeftClick(IUIButton button)
		{
			// Opens the civics screen on the first row's civic, so the table must have at least
			// one child.
			UnlockedCivicsItem unlockedCivicsItem = unlockedCivicsItemsTable.Children.Data[0].GetComponent<UnlockedCivicsItem>();
			CivicsScreen civicsScreen = WindowsUtils.GetWindow<CivicsScreen>();
			civicsScreen.OpenCivicsOnShow(unlockedCivicsItem.CivicsName);
			civicsScreen.ShowWindow();

			DismissNotification();
			RequestClosure();
		}

		private void AcknowledgeCivicsButton_LeftClick(IUIButton button)
		{
			DismissNotification();
			RequestClosure();
		}

		private void MinimizeButton_LeftClick(IUIButton button)
		{
			// Closes without dismissing, so the notification stays and Bind restores its cached
			// choice when the window reopens.
			RequestClosure();
		}

		private void NarrativeEventDetailsAsyncOperation_UponException(Cyrotor.Mercury.RequestAsyncOperation requestAsyncOperation, System.Exception exception)
		{
			// A failed details request is logged, and the notification is dismissed and the window
			// closed, so it does not wait forever.
			Cyrotor.UI.Diagnostics.LogException(exception);
			DismissNotification();
			RequestClosure();
		}

		/// <summary>
		/// Rebuilds the cache to hold only entries for non-dismissed narrative notifications, in
		/// banner order.
		/// </summary>
		private void NotificationBannerSnapshot_PresentationDataChanged()
		{
			int reorderedCache = 0;
			List<Cyrotor.Mercury.Interop.Notification> notifications = Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
			int notificationCount = notifications.Count;
			for (int index = 0; index < notificationCount; index++)
			{
				Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NarrativeEventNotificationData> notification = notifications[index] as Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.NarrativeEventNotificationData>;
				if (notification == null)
					continue;

				if (notification.NotificationStatus == NotificationStatus.Dismissed)
					continue;

				int iChoiceCache = IndexOfNarrativeChoiceCache(notification.NotificationId);
				if (iChoiceCache >= 0)
				{
					NarrativeChoiceCache narrativeEventCache = allNarrativeChoicesCache.Data[iChoiceCache];
					// Example: cache [A,B], banner [B,A]. For B, slot 1 becomes Invalid and B is
					// inserted at 0, giving [B,A,Inv]. For A, slot 1 becomes Invalid and A is
					// inserted at 1, giving [B,A,Inv,Inv].
					allNarrativeChoicesCache.Data[iChoiceCache] = NarrativeChoiceCache.Invalid;
					allNarrativeChoicesCache.Insert(reorderedCache++, ref narrativeEventCache);
				}
			}
			// Truncating to the number of moved entries drops the Invalid slots and the entries of
			// notifications that are gone or dismissed; the example ends as [B,A].
			allNarrativeChoicesCache.Length = reorderedCache;
		}

		private void GodMode_Toggled(bool toggled)
		{
			// Marks the window for refresh, so RefreshTitle switches between debug and localized
			// text.
			base.Dirtyfy();
		}

		private void NarrativeChoiceItem_PreferredHeightChanged()
		{
			AdjustToHighestChoiceItem();
		}

		[SerializeField]
		private UIImage artwork;

		[SerializeField]
		private UILabel[] titles;

		[SerializeField]
		private UILabel description;

		[SerializeField]
		private UITransform choiceItemsGroup;

		[SerializeField]
		private NarrativeChoiceItem choiceItemSample;
		/// <summary>
		/// Upper bound on the shared choice item height used by AdjustToHighestChoiceItem.
		/// </summary>
		[SerializeField]
		private float maxChoiceItemHeight = 256.0f;
		private Pool<NarrativeChoiceItem> choiceItemsPool;
		/// <summary>
		/// Slot per choice index; null when that choice has no item. It grows with the request's
		/// choice count and never shrinks.
		/// </summary>
		private NarrativeChoiceItem[] choiceItemsPerChoiceIndex;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIToggle unlockedCivicsItemsToggle;
		[SerializeField]
		private Cyrotor.UI.UITransform unlockedCivicsItemsTable;
		[SerializeField]
		private Transform unlockedCivicsItemPrefab;

		[SerializeField]
		private SquircleButton confirmButton;

		[SerializeField]
		private SquircleButton showCivicsButton;

		[SerializeField]
		private SquircleButton acknowledgeCivicsButton;

		[SerializeField]
		private SquircleButton minimizeButton;

		private float defaultWindowWidth = 1120;
		private float civicsUnlockWindowWidth = 890;
		/// <summary>
		/// -1 while no notification is bound.
		/// </summary>
		private int notificationId = -1;
		private Cyrotor.Mercury.Simulation.SimulationEntityGUID narrativeEventGuid = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
		private NarrativeEventDetailsAsyncOperation narrativeEventDetailsAsyncOperation;
		/// <summary>
		/// Index of the selected choice, or -1 for none; sent as the choice in the confirm order.
		/// </summary>
		private short selectedChoiceIndex = -1;

		private Cyrotor.Mercury.Data.Simulation.NarrativeEventDefinition narrativeEventDefinition;

		/// <summary>
		/// Selected choice per narrative notification. Entries are reordered and trimmed whenever the
		/// notification banner data changes (NarrativeWindow.NotificationBannerSnapshot_PresentationDataChanged),
		/// and the cache is cleared when the presentation shuts down (NarrativeWindow.OnPresentationShuttingDown).
		/// </summary>
		private ListOfStruct<NarrativeChoiceCache> allNarrativeChoicesCache = new ListOfStruct<NarrativeChoiceCache>();
		/// <summary>
		/// One cache entry: a notification id and the choice selected for it.
		/// </summary>
		private struct NarrativeChoiceCache
		{
			public int NotificationId;
			public short ChoiceIndex;

			/// <summary>
			/// Marks slots vacated while the cache is reordered. They are trimmed off when the
			/// length is reset.
			/// </summary>
			public static readonly NarrativeChoiceCache Invalid = new NarrativeChoiceCache()
			{
				NotificationId = -1,
				ChoiceIndex = -1,
			};
		}

		/// <summary>
		/// Reused across refreshes to hold the visible civics-unlock effects.
		/// </summary>
		private List<SimulationEventEffect_UnlockCivics> filteredEffectsUnlockCivics = new List<SimulationEventEffect_UnlockCivics>();
	}

	public class UnlockedCivicsItem : Cyrotor.UI.UIComponent
	{
		public Cyrotor.StaticString CivicsName
		{
			get
			{
				return civicsName;
			}
		}

		public void Bind(Cyrotor.Mercury.Data.Simulation.CivicDefinition civicsDefinition)
		{
			// The stored name is what ShowCivicsButton_LeftClick passes to the civics screen.
			civicsName = civicsDefinition.Name;

			// The icon depends on the civic's scope: international or local.
			icon.Texture = civicsDefinition.IsInternational?
				Utils.DataUtils.UIMappers.CivicsScopeInternational.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto):
				Utils.DataUtils.UIMappers.CivicsScopeLocal.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto);

			title.Text = Utils.DataUtils.GetTitle(civicsName);
		}

		public void Unbind()
		{
			// Only the name is cleared; the icon and title stay until the next Bind.
			civicsName = Cyrotor.StaticString.Empty;
		}

		[SerializeField]
		private UIImage icon;

		[SerializeField]
		private UILabel title;

		private Cyrotor.StaticString civicsName = Cyrotor.StaticString.Empty;
	}
}
