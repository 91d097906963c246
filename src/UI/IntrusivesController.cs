/*
 * Gathers displayable immersive notifications and active extraordinary mandatories into one sorted
 * list of IntrusiveData, and shows at most one of them at a time through its intrusive window. The
 * two listener Refresh methods rebuild the entries of their own type while carrying over earlier
 * per-entry state. Refresh(WindowsSharedData) picks an entry and shows it, and ClearCurrentDisplay
 * hides it again. Display waits until the context has allowed intrusives for DisplayDelay seconds
 * in a row: SpecificUpdate advances the timer from the flag that Refresh computes. An explicit
 * RequestDisplay is served before any automatic entry.
 */
#region Namespaces

#region Mercury

using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;

#endregion

#region Cyrotor

using Cyrotor.UI.Windows;

#endregion

#region System

using System.Collections.ObjectModel;

#endregion

#region UnityEngine

using UnityEngine;

#endregion

#endregion

namespace Cyrotor.Mercury.UI
{
	public class IntrusivesController : IIntrusivesController,
										INotificationsListener,
										IMandatoriesListener
	{
		#region Public Methods

		#region INotificationsListener

		void INotificationsListener.Refresh(ReadOnlyCollection<NotificationDataWrapper> allWrappers)
		{
			// Each flag starts true only when the requested or current display belongs to the
			// immersive type. It is reset as soon as that id is seen again below, so a flag still
			// true after the loop means the entry has vanished.
			bool clearActualDisplayWindow = displayRequest.IntrusiveType == IntrusiveData.Type.Immersive;
			bool unassignActualDisplay = currentDisplay.IntrusiveType == IntrusiveData.Type.Immersive;
			int outIndex = 0;
			for (int i = 0, count = allWrappers.Count; i < count; i++)
			{
				// Skip uninteresting notifications.
				NotificationDataWrapper wrapper = allWrappers[i];
				if (!wrapper.IsImmersive || wrapper.GetStatus() != NotificationStatus.Displayed)
					continue;
				if (wrapper.GetIntrusiveWindow() == null)
				{
					Diagnostics.LogWarning($"Notification '{wrapper.NotificationDataType.Name}' has no IntrusiveWindow associated. Consider updating NotificationsController.Configs.cs.");
					continue;
				}
				IntrusiveData data = new IntrusiveData(wrapper);
				// Reusing the existing entry keeps per-entry state such as HasBeenShown and
				// IsDisplayAutomatic across refreshes. Its old slot is overwritten with Invalid so
				// the later sweep can drop it and the entry is not held twice.
				int indexInAllData = IndexOfData(IntrusiveData.Type.Immersive, wrapper.Id);
				if (indexInAllData>=0)
				{
					// Get old associated data
					data = allIntrusiveData.Data[indexInAllData];
					// Mark it as ready to be remove
					allIntrusiveData.Data[indexInAllData] = IntrusiveData.Invalid;
				}
				data.Refresh(wrapper);
				// Kept entries go to the front in input order. Example: list [Immersive 5,
				// Extraordinary 2] refreshed with wrappers 5 and 7 becomes [5, Invalid, Ex 2],
				// then [5, 7, Invalid, Ex 2]. No immersive entry sits at index 2 or later, and the
				// sweep leaves [5, 7, Ex 2].
				allIntrusiveData.Insert(outIndex++, ref data);
				// Check actual display
				if (unassignActualDisplay && data.Id == currentDisplay.Id)
					unassignActualDisplay = false;
				// Check display request
				if (clearActualDisplayWindow && data.Id == displayRequest.Id)
					clearActualDisplayWindow = false;
			}

			// Immersive entries at outIndex or later were not part of this refresh, because the
			// loop placed every current one before outIndex, so they are removed.
			RemoveAllData(IntrusiveData.Type.Immersive, outIndex);

			CleanIntrusiveData();

			// The source dropped the shown entry, so it is hidden instantly and, being BySource,
			// is not marked as read.
			if (unassignActualDisplay)
				ClearCurrentDisplay(ClearSource.BySource, true);

			if (clearActualDisplayWindow)
				displayRequest = IntrusiveData.Invalid;

			// Sorting comes last because Insert placed entries in arrival order. IndexOfNextData
			// relies on this order when it picks the first unshown automatic entry.
			AllocFreeSorter.Sort(allIntrusiveData.Data, allIntrusiveData.Length, IntrusiveData.CompareRefFunc);
		}

		/// <summary>
		/// Drops every immersive entry and releases the display or the request only if it is
		/// immersive; extraordinary entries are untouched.
		/// </summary>
		void INotificationsListener.Clear()
		{
			RemoveAllData(IntrusiveData.Type.Immersive);
			if (currentDisplay.IntrusiveType == IntrusiveData.Type.Immersive)
				ClearCurrentDisplay(ClearSource.BySource, true);
			if (displayRequest.IntrusiveType == IntrusiveData.Type.Immersive)
				displayRequest = IntrusiveData.Invalid;
		}

		#endregion INotificationsListener

		#region IMandatoriesListener

		/// <summary>
		/// Same flow as the notifications Refresh, for extraordinary mandatories: only active
		/// mandatories with an intrusive window are kept, existing entries are reused, and stale
		/// entries of this type are removed before sorting.
		/// </summary>
		void IMandatoriesListener.Refresh(ReadOnlyCollection<Mandatory> allMandatories)
		{
			bool clearActualDisplayWindow = displayRequest.IntrusiveType == IntrusiveData.Type.Extraordinary;
			bool unassignActualDisplay = currentDisplay.IntrusiveType == IntrusiveData.Type.Extraordinary;

			int outIndex = 0;
			for (int i = 0, count = allMandatories.Count; i < count; i++)
			{
				Mandatory mandatory = allMandatories[i];
				if (!mandatory.IsExtraordinary || !mandatory.IsActive)
					continue;
				if (mandatory.GetIntrusiveWindow() == null)
				{
					Diagnostics.LogWarning($"Mandatory '{mandatory.GetType().Name}' has no IntrusiveWindow associated.");
					continue;
				}
				IntrusiveData data = new IntrusiveData(mandatory);
				int indexInAllData = IndexOfData(IntrusiveData.Type.Extraordinary, mandatory.Id);
				if (indexInAllData>=0)
				{
					// Get old associated data
					data = allIntrusiveData.Data[indexInAllData];
					// Mark it as ready to be remove
					allIntrusiveData.Data[indexInAllData] = IntrusiveData.Invalid;
				}
				data.Refresh(mandatory);
				allIntrusiveData.Insert(outIndex++, ref data);
				// Check actual display
				if (unassignActualDisplay && data.Id == currentDisplay.Id)
					unassignActualDisplay = false;
				// Check display request
				if (clearActualDisplayWindow && data.Id == displayRequest.Id)
					clearActualDisplayWindow = false;
			}

			RemoveAllData(IntrusiveData.Type.Extraordinary, outIndex);

			CleanIntrusiveData();

			if (unassignActualDisplay)
				ClearCurrentDisplay(ClearSource.BySource, true);

			if (clearActualDisplayWindow)
				displayRequest = IntrusiveData.Invalid;

			AllocFreeSorter.Sort(allIntrusiveData.Data, allIntrusiveData.Length, IntrusiveData.CompareRefFunc);
		}

		void IMandatoriesListener.Clear()
		{
			RemoveAllData(IntrusiveData.Type.Extraordinary);
			if (currentDisplay.IntrusiveType == IntrusiveData.Type.Extraordinary)
				ClearCurrentDisplay(ClearSource.BySource, true);
			if (displayRequest.IntrusiveType == IntrusiveData.Type.Extraordinary)
				displayRequest = IntrusiveData.Invalid;
		}

		#endregion IMandatoriesListener

		public bool IsLoaded
		{
			get{ return isLoaded; }
		}

		public bool AnyIntrusiveDisplayed
		{
			get { return currentDisplay.IsValid; }
		}

		/// <summary>
		/// Only ids already in the list can be requested. Requesting the entry that is already
		/// shown does nothing. Otherwise the current entry is hidden, not instantly, and as
		/// ByRequest an immersive is marked as read. The stored request is then consumed by Refresh
		/// through IndexOfNextData.
		/// </summary>
		public void RequestDisplay(IntrusiveData.Type type, int id)
		{
			int indexInAllData = IndexOfData(type, id);
			if (indexInAllData<0)
			{
				Diagnostics.LogWarning($"IIntrusiveData instance is invalid for display.");
				return;
			}

			if (currentDisplay.Equals(type, id))
				return;

			ClearCurrentDisplay(ClearSource.ByRequest, false);

			displayRequest = allIntrusiveData.Data[indexInAllData];
			WindowsUtils.WindowsService.Dirtyfy();
		}

		#endregion Public Methods

		#region Internal Methods

		internal void Load()
		{
			isLoaded = true;
		}

		/// <summary>
		/// Hides any shown window instantly, then forgets the request and all entries; ByContext
		/// means nothing is marked as read.
		/// </summary>
		internal void Unload()
		{
			ClearCurrentDisplay(ClearSource.ByContext, true);
			displayRequest = IntrusiveData.Invalid;
			allIntrusiveData.Clear();
			isLoaded = false;
		}

		/// <summary>
		/// These handlers only dirty the window service so that CanShowAnyIntrusive is checked
		/// again when end-turn locking or camera sequences change. OnPresentationShuttingDown
		/// removes the same three.
		/// </summary>
		internal void OnPresentationStarted()
		{
			Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange += PresentationUIController_UILockedByEndTurnChange;
			Presentation.Presentation.PresentationCameraSequenceController.OnCameraSequenceStart += PresentationCameraSequenceController_OnCameraSequenceStart;
			Presentation.Presentation.PresentationCameraSequenceController.OnCameraSequenceEnd += PresentationCameraSequenceController_OnCameraSequenceEnd;
		}

		internal void OnPresentationShuttingDown()
		{
			Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange -= PresentationUIController_UILockedByEndTurnChange;
			Presentation.Presentation.PresentationCameraSequenceController.OnCameraSequenceStart -= PresentationCameraSequenceController_OnCameraSequenceStart;
			Presentation.Presentation.PresentationCameraSequenceController.OnCameraSequenceEnd -= PresentationCameraSequenceController_OnCameraSequenceEnd;
		}

		/// <summary>
		/// Adds Time.deltaTime while the last Refresh allowed display and drops back to zero
		/// otherwise, so DisplayDelay is measured from the most recent blocked state.
		/// </summary>
		internal void SpecificUpdate()
		{
			timer = canShowAnyIntrusive ? timer + Time.deltaTime : 0;
		}

		internal void Refresh(WindowsSharedData data)
		{
			canShowAnyIntrusive = CanShowAnyIntrusive(data);

			if (canShowAnyIntrusive)
			{
				// Nothing is chosen before the context has stayed clear for DisplayDelay seconds.
				if (timer>=DisplayDelay)
				{ 
					// indexInAllData stays -1 when currentDisplay was already set; it is then
					// looked up again before the HasBeenShown write below.
					int indexInAllData = -1;
					if (currentDisplay.IsValid == false)
					{
						// A pending request wins. Otherwise the first unshown automatic entry in
						// sorted order is taken, or none at all.
						indexInAllData = IndexOfNextData();
						if (indexInAllData >= 0)
							currentDisplay = allIntrusiveData.Data[indexInAllData];
					}
					if (currentDisplay.IsValid)
					{
						UIWindow window = currentDisplay.IntrusiveWindow.Window;
						// A window already shown is left alone. A window still fading out is
						// hidden at once before it is rebound and shown again.
						if (window.Shown==false)
						{
							if (window.Visibility== UIWindow.VisibilityState.FadingOut)
								window.HideWindow(true);
							currentDisplay.IntrusiveWindow.Bind(ref currentDisplay, OnCurrentDisplayClosureRequested);
							window.ShowWindow(); // Callback performed on FadeInBegins.
							if (indexInAllData < 0)
								indexInAllData = IndexOfData(currentDisplay.IntrusiveType, currentDisplay.Id);
							// The list entry is flagged, not only currentDisplay, because
							// IndexOfNextData reads the list to skip entries already shown.
							if (indexInAllData >= 0)
								allIntrusiveData.Data[indexInAllData].HasBeenShown = true;
							// The request is fulfilled once its entry is on screen, so it is
							// dropped.
							if (displayRequest.Equals(ref currentDisplay))
								displayRequest = IntrusiveData.Invalid;
						}
					}
				}
			}
			else
			{
				// When display is blocked, the shown entry closes without being marked as read.
				// With a request pending, fullscreens are hidden and the cursor reset, removing
				// two of the blocking conditions.
				ClearCurrentDisplay(ClearSource.ByContext);
				if (displayRequest.IsValid)
					TryPrepareNextDisplay(data);
			}
		}

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// Linear search matching both type and id; returns -1 when absent.
		/// </summary>
		private int IndexOfData(IntrusiveData.Type type, int id)
		{
			for(int i = 0, imax= allIntrusiveData.Length; i < imax; i++)
			{
				if(allIntrusiveData.Data[i].Equals(type, id))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// With both defaults the whole list is cleared. Otherwise only entries of the given type
		/// at startingIndex or later are removed. The loop walks backwards so RemoveAt does not
		/// shift unvisited items.
		/// </summary>
		private void RemoveAllData(IntrusiveData.Type type = IntrusiveData.Type.Invalid, int startingIndex = 0)
		{
			if (type == IntrusiveData.Type.Invalid && startingIndex==0)
			{
				allIntrusiveData.Clear();
				return;
			}

			for(int i = allIntrusiveData.Length - 1; i >= startingIndex; i--)
			{
				if (allIntrusiveData.Data[i].IntrusiveType == type)
					allIntrusiveData.RemoveAt(i);
			}
		}

		/// <summary>
		/// Removes the slots vacated during a refresh, walking backwards for the same reason as
		/// RemoveAllData.
		/// </summary>
		private void CleanIntrusiveData()
		{
			for (int i = allIntrusiveData.Length - 1; i >= 0; i--)
			{
				if (allIntrusiveData.Data[i].IntrusiveType == IntrusiveData.Type.Invalid)
					allIntrusiveData.RemoveAt(i);
			}
		}

		/// <summary>
		/// If the requested entry has since been removed, the search falls back to automatic
		/// entries. HasBeenShown keeps an entry from being picked automatically twice.
		/// </summary>
		private int IndexOfNextData()
		{
			int indexInAllData = -1;

			if (displayRequest.IsValid)
				indexInAllData = IndexOfData(displayRequest.IntrusiveType, displayRequest.Id);

			if (indexInAllData<0)
			{
				for (int i = 0, imax = allIntrusiveData.Length; i < imax; i++)
				{
					ref IntrusiveData element = ref allIntrusiveData.Data[i];
					if (!element.HasBeenShown && element.IsDisplayAutomatic)
					{
						indexInAllData = i;
						break;
					}
				}
			}

			return indexInAllData;
		}

		/// <summary>
		/// Every check must pass. A missing camera sequence controller counts as no sequence
		/// running.
		/// </summary>
		private bool CanShowAnyIntrusive(WindowsSharedData data)
		{
			if (!data.HasPresentationStarted || !data.HasUIPresentationStarted)
				return false;

			if (data.IsGamePaused)
				return false;

			if (data.AnyInGameFullScreenOpened)
				return false;

			if (!IsCursorValid(data.CurrentCursor))
				return false;

			if (Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn)
				return false;

			if (Presentation.Presentation.PresentationCameraSequenceController?.IsSequenceInProgress() ?? false)
				return false;

			return true;
		}

		/// <summary>
		/// SettlementPlacementCursor is tested first, so it is rejected even if it derives from one
		/// of the accepted cursor types. Any cursor type not listed is also rejected.
		/// </summary>
		private bool IsCursorValid(Presentation.Cursor cursor)
		{
			if (cursor is SettlementPlacementCursor)
				return false;

			return (cursor is DefaultCursor)
				|| (cursor is BaseArmyCursor)
				|| (cursor is SettlementCursor);
		}

		private void TryPrepareNextDisplay(WindowsSharedData data)
		{
			WindowsUtils.WindowsService.GetWindowsGroup<InGameFullscreenGroup>()?.HideAllFullscreens(false);
			if (!IsCursorValid(data.CurrentCursor))
				Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
		}

		/// <summary>
		/// The window closed itself, so as ByWindow an immersive counts as read and the hide is not
		/// instant. With GodMode enabled, every known immersive is also marked read and stops
		/// displaying automatically.
		/// </summary>
		private void OnCurrentDisplayClosureRequested()
		{
			ClearCurrentDisplay(ClearSource.ByWindow, false);

			if (GodMode.Enabled)
				MarkAllImmersivesAsRead();
		}

		/// <summary>
		/// The window is hidden and unbound only while it is still bound to this entry, so a
		/// binding to another entry is not torn down. OnDisplayCleared runs before the reset
		/// because it reads currentDisplay.
		/// </summary>
		private void ClearCurrentDisplay(ClearSource clearSource, bool instant = false)
		{
			if (currentDisplay.IsValid)
			{
				UIWindow window = currentDisplay.IntrusiveWindow.Window;
				if (currentDisplay.IntrusiveWindow.IsBoundTo(ref currentDisplay))
				{
					WindowsUtils.HideWindow(window, instant);
					currentDisplay.IntrusiveWindow.Unbind();
				}
				OnDisplayCleared(ref currentDisplay, clearSource);
				currentDisplay = IntrusiveData.Invalid;
			}
		}

		private void OnDisplayCleared(ref IntrusiveData display, ClearSource clearSource)
		{
			// Only immersives are marked as read, not when their source removed them, because
			// then the notification is already gone, and not when the context closed them.
			if (currentDisplay.IntrusiveType == IntrusiveData.Type.Immersive && clearSource!= ClearSource.BySource && clearSource != ClearSource.ByContext)
				WindowsUtils.NotificationsController.MarkAsRead(currentDisplay.Id);
		}

		/// <summary>
		/// The three handlers only dirty the window service so the blocking conditions in
		/// CanShowAnyIntrusive are rechecked.
		/// </summary>
		private void PresentationUIController_UILockedByEndTurnChange(bool value)
		{
			WindowsUtils.WindowsService.Dirtyfy();
		}

		private void PresentationCameraSequenceController_OnCameraSequenceStart()
		{
			WindowsUtils.WindowsService.Dirtyfy();
		}

		private void PresentationCameraSequenceController_OnCameraSequenceEnd()
		{
			WindowsUtils.WindowsService.Dirtyfy();
		}

		/// <summary>
		/// Mark all known immersives as read and stop displaying them automatically.
		/// </summary>
		private void MarkAllImmersivesAsRead()
		{
			for(int i = 0, imax = allIntrusiveData?.Length??0; i < imax; i++)
			{
				ref IntrusiveData data = ref allIntrusiveData.Data[i];
				if (data.IntrusiveType == IntrusiveData.Type.Immersive)
				{
					WindowsUtils.NotificationsController.MarkAsRead(data.Id);
					data.IsDisplayAutomatic = false;
				}
			}
		}

		#endregion Private Methods

		#region Fields

		/// <summary>
		/// Seconds the context must stay clear, compared against timer, before an intrusive
		/// appears.
		/// </summary>
		private const float DisplayDelay = 1f;

		private bool isLoaded;
		/// <summary>
		/// Cached result of CanShowAnyIntrusive from the last Refresh, read by SpecificUpdate.
		/// </summary>
		private bool canShowAnyIntrusive;
		private float timer;

		// Data received from controllers (Immersives, EXO...)
		private ListOfStruct<IntrusiveData> allIntrusiveData = new();
		// Data that have a window associated (either automatically or manually requested).
		private IntrusiveData currentDisplay = IntrusiveData.Invalid;
		// Requested data from other systems (other windows).
		private IntrusiveData displayRequest = IntrusiveData.Invalid;

		#endregion Fields

		/// <summary>
		/// ByRequest and ByWindow mark an immersive as read when it is cleared; ByContext and
		/// BySource do not.
		/// </summary>
		private enum ClearSource
		{
			ByContext = 0,
			ByRequest = 1,
			ByWindow = 2,
			BySource = 3,
		}

		public static class Priorities
		{
			public const int Invalid = 0;
			public const int UnlockedFactionEvolution = 10;
			public const int Extraordinary = 100;
			public const int Immersive = 200;
		}
	}
}
