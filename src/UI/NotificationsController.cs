/*
 * Keeps the UI's list of notification wrappers in step with the simulation's notification list for
 * the local empire, and pushes changes to registered listeners. Refresh drives each pass: on an
 * empire change it clears everything, then it drops notifications that are no longer live, adds
 * new live ones to wrappers chosen through the static config table, releases wrappers left empty,
 * and refreshes listeners only when something changed. While adding, it can queue one
 * faction-evolution or technology movie, which is started once at the end of the adding pass. Load
 * must run before listeners receive a non-null read-only view, and Unload nulls that view again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Tutorial;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public partial class NotificationsController : INotificationsController
    {
		private static NotificationUIMapper FindFirstNationalProjectFinishedUIMapper(StaticString nationalProjectFamily)
		{
			StaticString value = StaticString.Empty;
			// Falls back to the default mapper name when the family has no entry in the static
			// lookup.
			if (!notificationUIMapperNameByNationalProject.TryGetValue(nationalProjectFamily, out value))
			{
				value = NotificationsController.nationalProjectDefaultNotificationData;
			}
			return DataUtils.GetUIMapper<NotificationUIMapper>(value);
		}

		/// <summary>
		/// Called for each notification newly put into a wrapper. While the turn timer runs, only a
		/// sound is played and no movie is queued. A faction evolution replaces any queued movie,
		/// but a technology movie is queued only if nothing is queued yet, so faction evolution
		/// wins within one pass.
		/// </summary>
		private void OnAdded(Notification notification)
		{
			if (Snapshots.TurnTimerControllerSnapshot.PresentationData.TimerIsRunning)
			{
				AudioUtils.SendAudioEvent(AudioEvents.CivilizationTransitionInstantNotification, Array.Empty<object>());
				return;
			}
			if (notification.NotificationStatus == NotificationStatus.Opened && notification.NotificationDataType == typeof(FactionEvolutionNotification))
			{
				this.currentMovieToStart = new Action<Notification>(this.StartFactionEvolutionMovie);
				this.currentMovieNotification = notification;
				return;
			}
			if (notification.NotificationStatus == NotificationStatus.Opened && notification.NotificationDataType == typeof(TechnologyCompletedNotificationData))
			{
				string technologyMovie;
				NarratorData narratorData;
				if (this.currentMovieToStart == null && this.TryGetTechnologyCompletedMovie(notification, out technologyMovie, out narratorData))
				{
					this.currentMovieToStart = new Action<Notification>(this.StartTechnologyCompletedMovie);
					this.currentMovieNotification = notification;
				}
			}
		}

		/// <summary>
		/// Runs at most one queued movie per adding pass, then resets both fields so the next pass
		/// starts with nothing queued.
		/// </summary>
		private void StartMovieIfNeeded()
		{
			if (this.currentMovieToStart != null)
			{
				this.currentMovieToStart(this.currentMovieNotification);
				this.currentMovieToStart = null;
				this.currentMovieNotification = null;
			}
		}

		/// <summary>
		/// The era movie comes from the local empire's current era, not from the notification's
		/// data. The camera controller is told to wait before playing, and the hide callback checks
		/// that presentation is still running because the video can end after shutdown.
		/// </summary>
		private void StartFactionEvolutionMovie(Notification notification)
		{
			Presentation.Presentation.PresentationCameraSequenceController.StartWaitingForFullScreenVideoHide();
			StaticString currentEraDefinitionName = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CurrentEraDefinitionName;
			FullScreenVideoWindow.Play(DataUtils.GetUIMapper<EraUIMapper>(currentEraDefinitionName).EraTransitionMovie, true, null, delegate
			{
				if (!Presentation.Presentation.IsPresentationRunning)
				{
					return;
				}
				Presentation.Presentation.PresentationCameraSequenceController.OnFullScreenVideoHide();
				AudioUtils.SendAudioEvent(AudioEvents.CivilizationTransitionInstantNotification, Array.Empty<object>());
			});
		}

		/// <summary>
		/// Only the notification is stored in the queue, so the movie path and narrator data are
		/// resolved again here.
		/// </summary>
		private void StartTechnologyCompletedMovie(Notification notification)
		{
			string empty;
			NarratorData narratorData;
			if (this.TryGetTechnologyCompletedMovie(notification, out empty, out narratorData))
			{
				TwoThirdVideoWindow.Play(empty, true, null, null);
				Presentation.Presentation.PresentationNarratorController.TryReadNarratorSentence(narratorData);
			}
		}

		/// <summary>
		/// Callers pass only notifications whose data type is TechnologyCompletedNotificationData.
		/// Returns true only when the technology's mapper names a non-empty movie, and only then
		/// are the narrator fields filled; otherwise audioData stays default and the path is empty.
		/// </summary>
		private bool TryGetTechnologyCompletedMovie(Notification notification, out string technologyMovie, out NarratorData audioData)
		{
			Notification<TechnologyCompletedNotificationData> technologyNotification = notification as Notification<TechnologyCompletedNotificationData>;
			TechnologyUIMapper technologyUiMapper = Utils.DataUtils.GetUIMapper<TechnologyUIMapper>(technologyNotification.Data.TechnologyDefinitionName);
			audioData = default(NarratorData);
			string optionalUnlockTechnologyMovie = technologyUiMapper.OptionalUnlockTechnologyMovie;
			if (!string.IsNullOrEmpty(optionalUnlockTechnologyMovie))
			{
				technologyMovie = optionalUnlockTechnologyMovie;
				audioData.EntryType = NarratorEntryType.UnlockTechnologyBuildingsStart;
				audioData.Name = technologyNotification.Data.TechnologyDefinitionName;
				return true;
			}
			technologyMovie = string.Empty;
			return false;
		}

		public ReadOnlyCollection<NotificationDataWrapper> NotificationDataWrappers
		{
			get
			{
				return this.allWrappersAsReadonly;
			}
		}

		/// <summary>
		/// Empties the caller's list and refills it with wrappers that are toasts and whose status
		/// is Opened, returning how many were added.
		/// </summary>
		public int FillActiveToasts(List<NotificationDataWrapper> activeToasts)
		{
			activeToasts.Clear();
			int count = this.allWrappers.Count;
			for (int i = 0; i < count; i++)
			{
				NotificationDataWrapper notificationDataWrapper = this.allWrappers[i];
				if (notificationDataWrapper.IsToast && notificationDataWrapper.GetStatus(-1) == NotificationStatus.Opened)
				{
					activeToasts.Add(notificationDataWrapper);
				}
			}
			return activeToasts.Count;
		}

		/// <summary>
		/// AsReadOnly gives a live view over allWrappers, so later adds and removals show through
		/// without rebuilding it.
		/// </summary>
		public void Load()
		{
			this.allWrappersAsReadonly = this.allWrappers.AsReadOnly();
		}

		public void Unload()
		{
			this.allWrappersAsReadonly = null;
		}

		public void OnPresentationStarted()
		{
			this.newSettlementCreatedNotificationWatcher.OnPresentationStarted();
			this.battleAftermathNotificationWatcher.OnPresentationStarted();
		}

		public void OnPresentationShuttingDown()
		{
			this.newSettlementCreatedNotificationWatcher.OnPresentationShuttingDown();
			this.battleAftermathNotificationWatcher.OnPresentationShuttingDown();
		}

		public void OnCursorChange(Presentation.Cursor cursor)
		{
			this.battleAftermathNotificationWatcher.OnCursorChange(cursor);
		}

		/// <summary>
		/// Linear search by wrapper Id; returns null when no wrapper matches.
		/// </summary>
		public NotificationDataWrapper FindNotificationDataWrapper(int wrapperId)
		{
			int count = this.allWrappers.Count;
			for (int i = 0; i < count; i++)
			{
				NotificationDataWrapper notificationDataWrapper = this.allWrappers[i];
				if (notificationDataWrapper.Id == wrapperId)
				{
					return notificationDataWrapper;
				}
			}
			return null;
		}

		public bool IsNotificationDataWrapperValid(int wrapperId)
		{
			return this.FindNotificationDataWrapper(wrapperId) != null;
		}

		/// <summary>
		/// Posts one status-change order per notification held by the wrapper. The wrapper itself
		/// is not changed here, and an unknown id does nothing.
		/// </summary>
		public void MarkAsRead(int wrapperId)
		{
			NotificationDataWrapper notificationDataWrapper = this.FindNotificationDataWrapper(wrapperId);
			if (notificationDataWrapper != null)
			{
				int numberOfNotifications = notificationDataWrapper.NumberOfNotifications;
				for (int i = 0; i < numberOfNotifications; i++)
				{
					SandboxManager.PostOrder(new OrderChangeNotificationStatus
					{
						NotificationId = notificationDataWrapper[i].NotificationId,
						NewStatus = NotificationStatus.Read
					});
				}
			}
		}

		/// <summary>
		/// The new listener is refreshed at once with the current view, which is null if Load has
		/// not run.
		/// </summary>
		public void RegisterListener(INotificationsListener listener)
		{
			this.allListeners.Add(listener);
			listener.Refresh(this.allWrappersAsReadonly);
		}

		public void UnregisterListener(INotificationsListener listener)
		{
			this.allListeners.Remove(listener);
			listener.Clear();
		}

		/// <summary>
		/// Clears each listener before forgetting them all.
		/// </summary>
		public void UnregisterAllClients()
		{
			int count = this.allListeners.Count;
			for (int i = 0; i < count; i++)
			{
				this.allListeners[i].Clear();
			}
			this.allListeners.Clear();
		}

		/// <summary>
		/// Removal runs before adding and empty wrappers are released only after both steps, so a
		/// stackable wrapper emptied by removal can take a new notification of its type instead of
		/// being released. For example, a switch from empire 0 to empire 1 clears every wrapper,
		/// rebuilds them from the list and forces a listener refresh. The watchers are refreshed on
		/// every call, changed or not.
		/// </summary>
		public bool Refresh(List<Notification> allNotifications, int empireIndex)
		{
			bool hadChanges = false;
			if (empireIndex != this.lastLocalEmpireIndex)
			{
				this.Clear();
				this.lastLocalEmpireIndex = empireIndex;
				hadChanges = true;
			}
			hadChanges |= this.RemoveObsoleteNotifs(allNotifications);
			hadChanges |= this.AddNewNotifs(allNotifications);
			this.CleanEmptyWrappers();
			if (hadChanges)
			{
				this.RefreshAllListeners();
			}
			this.newSettlementCreatedNotificationWatcher.Refresh();
			this.battleAftermathNotificationWatcher.Refresh();
			return hadChanges;
		}

		/// <summary>
		/// Walks backwards because releasing removes from allWrappers. Resetting the index to -1
		/// makes the next Refresh with any other index rebuild everything. Listeners are cleared
		/// but stay registered.
		/// </summary>
		public void Clear()
		{
			this.lastLocalEmpireIndex = -1;
			for (int i = this.allWrappers.Count - 1; i >= 0; i--)
			{
				NotificationDataWrapper notificationDataWrapper = this.allWrappers[i];
				notificationDataWrapper.Clear();
				this.ReleaseNotificationWrapper(notificationDataWrapper);
			}
			this.ClearAllListeners();
		}

		private void RefreshAllListeners()
		{
			int count = this.allListeners.Count;
			for (int i = 0; i < count; i++)
			{
				this.allListeners[i].Refresh(this.allWrappersAsReadonly);
			}
		}

		private void ClearAllListeners()
		{
			int count = this.allListeners.Count;
			for (int i = 0; i < count; i++)
			{
				this.allListeners[i].Clear();
			}
		}

		/// <summary>
		/// A null config table counts as empty. A return of -1 means notifications of that type are
		/// never shown.
		/// </summary>
		private int IndexOfConfig(Type notificationDataType)
		{
			NotificationDataConfig[] allConfigs = NotificationsController.AllConfigs;
			int configCount = ((allConfigs != null) ? allConfigs.Length : 0);
			for (int i = 0; i < configCount; i++)
			{
				if (NotificationsController.AllConfigs[i].NotificationDataType == notificationDataType)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A wrapper matches only if it has the same data type and already holds this notification
		/// id.
		/// </summary>
		private int IndexOfWrapper(Notification notification)
		{
			Type notificationDataType = notification.NotificationDataType;
			int notificationId = notification.NotificationId;
			int count = this.allWrappers.Count;
			for (int i = 0; i < count; i++)
			{
				NotificationDataWrapper notificationDataWrapper = this.allWrappers[i];
				if (notificationDataWrapper.NotificationDataType == notificationDataType && notificationDataWrapper.Contains(notificationId))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the first wrapper of the type, which is the one stackable notifications join.
		/// </summary>
		private int IndexOfWrapper(Type notificationDataType)
		{
			int count = this.allWrappers.Count;
			for (int i = 0; i < count; i++)
			{
				if (this.allWrappers[i].NotificationDataType == notificationDataType)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The filter (not Closed and no NoToast flag) must stay identical to the one in
		/// RemoveObsoleteNotifs, or the same notifications would be added and removed on every
		/// pass. A known notification refreshes its wrapper, and a new one is added only when its
		/// type has a config whose ShouldIgnore is null or returns false.
		/// </summary>
		private bool AddNewNotifs(List<Notification> allNotifications)
		{
			bool result = false;
			int count = allNotifications.Count;
			for (int i = 0; i < count; i++)
			{
				Notification notification = allNotifications[i];
				if (notification.NotificationStatus != NotificationStatus.Closed && (notification.NotificationFlags & NotificationFlags.NoToast) == NotificationFlags.None)
				{
					int wrapperIndex = this.IndexOfWrapper(notification);
					if (wrapperIndex >= 0)
					{
						result |= this.allWrappers[wrapperIndex].Refresh(notification);
					}
					else
					{
						int configIndex = this.IndexOfConfig(notification.NotificationDataType);
						if (configIndex >= 0)
						{
							NotificationDataConfig notificationDataConfig = NotificationsController.AllConfigs[configIndex];
							if (notificationDataConfig.ShouldIgnore == null || !notificationDataConfig.ShouldIgnore(notification))
							{
								this.GetOrCreateNotificationWrapper(configIndex).Add(notification);
								result = true;
								this.OnAdded(notification);
							}
						}
					}
				}
			}
			this.StartMovieIfNeeded();
			return result;
		}

		/// <summary>
		/// Builds a map from every tracked notification id to its wrapper index, removes the ids
		/// still live, and strips the rest from their wrappers. Dictionary.Add throws on a repeated
		/// key, so each id must sit in only one wrapper. For example, with tracked ids 5, 7 and 9
		/// and live ids 5 and 9, only 7 is removed and the result is true. Wrappers stay in
		/// allWrappers here, so the stored indexes remain valid.
		/// </summary>
		private bool RemoveObsoleteNotifs(List<Notification> allNotifications)
		{
			this.workingWrapperIndexPerObsoleteId.Clear();
			int count = this.allWrappers.Count;
			for (int i = 0; i < count; i++)
			{
				NotificationDataWrapper notificationDataWrapper = this.allWrappers[i];
				int numberOfNotifications = notificationDataWrapper.NumberOfNotifications;
				for (int j = 0; j < numberOfNotifications; j++)
				{
					this.workingWrapperIndexPerObsoleteId.Add(notificationDataWrapper[j].NotificationId, i);
				}
			}
			int notificationCount = allNotifications.Count;
			for (int k = 0; k < notificationCount; k++)
			{
				Notification notification = allNotifications[k];
				if (notification.NotificationStatus != NotificationStatus.Closed && (notification.NotificationFlags & NotificationFlags.NoToast) == NotificationFlags.None)
				{
					this.workingWrapperIndexPerObsoleteId.Remove(notification.NotificationId);
				}
			}
			foreach (KeyValuePair<int, int> obsoleteIdAndWrapperIndex in this.workingWrapperIndexPerObsoleteId)
			{
				this.allWrappers[obsoleteIdAndWrapperIndex.Value].Remove(obsoleteIdAndWrapperIndex.Key);
			}
			return this.workingWrapperIndexPerObsoleteId.Count > 0;
		}

		/// <summary>
		/// Walks backwards because releasing a wrapper removes it from allWrappers.
		/// </summary>
		private void CleanEmptyWrappers()
		{
			for (int i = this.allWrappers.Count - 1; i >= 0; i--)
			{
				NotificationDataWrapper notificationDataWrapper = this.allWrappers[i];
				if (notificationDataWrapper.NumberOfNotifications == 0)
				{
					this.ReleaseNotificationWrapper(notificationDataWrapper);
				}
			}
		}

		/// <summary>
		/// A stackable config reuses the first wrapper of its type. Otherwise a config with its own
		/// wrapper type gets a fresh instance, and plain wrappers come from the pool when it has
		/// any. The wrapper is bound to the config index before it joins allWrappers.
		/// </summary>
		private NotificationDataWrapper GetOrCreateNotificationWrapper(int configIndex)
		{
			NotificationDataConfig notificationDataConfig = NotificationsController.AllConfigs[configIndex];
			if (notificationDataConfig.IsStackable)
			{
				int wrapperIndex = this.IndexOfWrapper(notificationDataConfig.NotificationDataType);
				if (wrapperIndex >= 0)
				{
					return this.allWrappers[wrapperIndex];
				}
			}
			NotificationDataWrapper notificationDataWrapper = null;
			if (notificationDataConfig.NotificationDataWrapperType != null)
			{
				notificationDataWrapper = (Activator.CreateInstance(notificationDataConfig.NotificationDataWrapperType) as NotificationDataWrapper);
			}
			else
			{
				notificationDataWrapper = ((this.poolWrappers.Count > 0) ? this.poolWrappers.Pop() : new NotificationDataWrapper());
			}
			notificationDataWrapper.Bind(configIndex);
			this.allWrappers.Add(notificationDataWrapper);
			return notificationDataWrapper;
		}

		/// <summary>
		/// Only wrappers of exactly the base type go back to the pool, because only plain wrappers
		/// are taken from it. Subclass instances are unbound and dropped.
		/// </summary>
		private void ReleaseNotificationWrapper(NotificationDataWrapper wrapper)
		{
			this.allWrappers.Remove(wrapper);
			wrapper.Unbind();
			if (wrapper.GetType() != typeof(NotificationDataWrapper))
			{
				return;
			}
			this.poolWrappers.Push(wrapper);
		}

		/// <summary>
		/// Holds at most one pending movie between OnAdded and StartMovieIfNeeded.
		/// </summary>
		private Action<Notification> currentMovieToStart;

		private Notification currentMovieNotification;

		private List<NotificationDataWrapper> allWrappers = new List<NotificationDataWrapper>();

		/// <summary>
		/// -1 means no empire has been seen since construction or the last Clear.
		/// </summary>
		private int lastLocalEmpireIndex = -1;

		/// <summary>
		/// Null outside a Load and Unload pair.
		/// </summary>
		private ReadOnlyCollection<NotificationDataWrapper> allWrappersAsReadonly;

		private List<INotificationsListener> allListeners = new List<INotificationsListener>();

		/// <summary>
		/// Holds only unbound wrappers of the exact base type.
		/// </summary>
		private Stack<NotificationDataWrapper> poolWrappers = new Stack<NotificationDataWrapper>();

		/// <summary>
		/// Scratch map reused by every RemoveObsoleteNotifs call, and cleared at its start.
		/// </summary>
		private Dictionary<int, int> workingWrapperIndexPerObsoleteId = new Dictionary<int, int>();

		private NewSettlementCreatedNotificationWatcher newSettlementCreatedNotificationWatcher = new NewSettlementCreatedNotificationWatcher();

		private BattleAftermathNotificationWatcher battleAftermathNotificationWatcher = new BattleAftermathNotificationWatcher();
	}
}
