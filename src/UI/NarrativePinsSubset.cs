/*
 * Shows a map pin for each narrative event in the game snapshot, but only while the notification
 * banner snapshot still holds an untreated notification for that event. The two snapshots' change
 * events are hooked from presentation start to shutdown, and each change rebuilds the set of
 * untreated event GUIDs that PinMustBeShown checks. While the subset is activated, opening or
 * hiding the narrative window turns the matching pin's toggle on or off. A pin sits on the army
 * pawn at the event's location if there is one, otherwise on the event's tile, and is then clamped
 * to the pins window.
 */
using System.Collections;
using System.Collections.Generic;

using Cyrotor.Framework;
using Cyrotor.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
	[System.Serializable]
	public class NarrativePinsSubset : PinsSubset_Old<NarrativeEventInfo>
	{
		/// <summary>
		/// GUIDs of narrative events whose banner notification has a valid GUID and is not treated;
		/// it is cleared and refilled on every change of either snapshot.
		/// </summary>
		List<Cyrotor.Mercury.Simulation.SimulationEntityGUID> untreatedNarrativeEventsGUIDs = new List<Cyrotor.Mercury.Simulation.SimulationEntityGUID>();

		#region PinsSubset_Old<NarrativeEventInfo> implementation

		public override bool AlwaysActivated
		{
			get
			{
				return false;
			}
		}

		protected override bool RefreshEvenIfCameraNotMoving
		{
			get
			{
				return true;
			}
		}

		public override IEnumerator OnPresentationStarted()
		{
			// The base start finishes before the handlers are attached, so no snapshot change is
			// handled before base setup is done.
			yield return base.OnPresentationStarted();
			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged += NotificationBannerSnapshot_PresentationDataChanged;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= NotificationBannerSnapshot_PresentationDataChanged;
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			OnPresentationInfoRefreshed();
		}

		public override void OnCursorChange(Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			OnPresentationInfoRefreshed();
		}

		public override bool IsReadyForActivation()
		{
			// Activation waits until both snapshots have been refreshed at least once since start,
			// because Refresh and PinMustBeShown read from both of them.
			return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted && Snapshots.NotificationBannerSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnActivated()
		{
			base.OnActivated();
			// The window handler is attached only while the subset is activated; OnDeactivated
			// detaches it before base deactivation.
			WindowsUtils.GetWindow<NarrativeWindow>().VisibilityChange += NarrativeWindow_VisibilityChange;
		}

		protected override void OnDeactivated()
		{
			WindowsUtils.GetWindow<NarrativeWindow>().VisibilityChange -= NarrativeWindow_VisibilityChange;
			base.OnDeactivated();
		}

		protected override bool PinMustBeShown(NarrativeEventInfo narrativeEventInfo, int index)
		{
			// A negative pool index or a zero GUID rejects the event before any database lookup.
			if (narrativeEventInfo.PoolAllocationIndex < 0 || narrativeEventInfo.SimulationEntityGUID == 0)
			{
				return false;
			}
			// When the scenario disables civics, events whose definition falls in the civics
			// category are never pinned.
			if (!ScenarioUtils.AreCivicsEnabled && Databases.GetDatabase<NarrativeEventDefinition>().GetValue(narrativeEventInfo.NarrativeEventDefinitionName).Category.ElementName == NarrativeEventCategoryDefinition.CivicsCategoryName)
			{
				return false;
			}
			if (!narrativeEventInfo.WorldPosition.IsWorldPositionValid())
			{
				return false;
			}
			// Final filter: an event whose notification has been treated, or that has no
			// notification, is not in the list, so it gets no pin.
			return this.untreatedNarrativeEventsGUIDs.Contains(narrativeEventInfo.SimulationEntityGUID);
		}

		protected override void RefreshPinPosition(Pin<NarrativeEventInfo> pin, int index)
		{
			// Actual positioning.
			UnityEngine.Vector3 worldPoint = UnityEngine.Vector3.zero;
			// If an army is at the event's location, the pin is anchored on that pawn's pin
			// position instead of on the bare tile.
			Presentation.PresentationArmy pawn = Presentation.Presentation.PresentationEntityFactoryController.GetArmy(pin.PresentationInfo.GeoLocalization);
			if (pawn != null)
			{
				worldPoint = PositioningUtils.ComputePawnsPinPosition(pawn);
			}
			else
			{
				// Get world position and convert it to screen position.
				NarrativeEventInfo tempInfo = pin.PresentationInfo;
				worldPoint = PositioningUtils.ComputeWorldPosition(tempInfo.WorldPosition.ToTileIndex());
			}
			// After the pin is projected to the screen, it is clamped to TempParent's bounds; for
			// example, a Left of -12 becomes 0. Each axis is an else-if, so only the low edge is
			// corrected when both edges overflow.
			pin.UITransform.Position2D = PositioningUtils.ComputeScreenPosition(ref worldPoint, CameraGraphicService.Camera);

			// Horizontal limits.
			if (pin.UITransform.Left < 0f)
			{
				pin.UITransform.Left = 0f;
			}
			else if (pin.UITransform.Right > this.pinsWindow.TempParent.Width)
			{
				pin.UITransform.Right = this.pinsWindow.TempParent.Width;
			}

			// Vertical limits.
			if (pin.UITransform.Top < 0f)
			{
				pin.UITransform.Top = 0f;
			}
			else if (pin.UITransform.Bottom > this.pinsWindow.TempParent.Height)
			{
				pin.UITransform.Bottom = this.pinsWindow.TempParent.Height;
			}
		}

		protected override int ComputeRowIndex(NarrativeEventInfo info, int index)
		{
			// Row ordering uses the row of the event's single world position.
			return info.WorldPosition.Row;
		}

		protected override void Refresh()
		{
			// The whole narrative event array is passed on; PinMustBeShown does the filtering.
			this.SetPresentationInfo(Snapshots.GameSnapshot.PresentationData.NarrativeEventInfo);
		}

		#endregion

		void RebuildListOfUntreatedNarrativeEventsGUIDs()
		{
			this.untreatedNarrativeEventsGUIDs.Clear();

			List<Mercury.Interop.Notification> notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
			for (int i = 0, count = notifications.Count; i < count; i++)
			{
				// Notifications of any other type fail the cast and are skipped.
				Notification<NarrativeEventNotificationData> notification1 = notifications[i] as Notification<NarrativeEventNotificationData>;
				if (notification1 != null && notification1.Data.SimulationEntityGUID.IsValid && notification1.NotificationStatus != NotificationStatus.Treated)
				{
					this.untreatedNarrativeEventsGUIDs.Add(notification1.Data.SimulationEntityGUID);
				}
			}
		}

		void GameSnapshot_PresentationDataChanged()
		{
			// The GUID list is rebuilt before the subset is marked dirty, so the filter is current
			// when the new game data is applied.
			RebuildListOfUntreatedNarrativeEventsGUIDs();
			this.Dirtyfy();
		}

		void NotificationBannerSnapshot_PresentationDataChanged()
		{
			RebuildListOfUntreatedNarrativeEventsGUIDs();
			// A banner change leaves the game data as it is and only asks for the current pins to
			// be evaluated again against the rebuilt list.
			OnPresentationInfoRefreshed();
		}

		void NarrativeWindow_VisibilityChange(UIAbstractShowable window, UIAbstractShowable.VisibilityState previousState, UIAbstractShowable.VisibilityState newState)
		{
			// Only the first pin whose GUID matches the window's event is toggled: on when the
			// window is Shown, off when it starts Hiding. Any other visibility state is ignored.
			if(newState == UIAbstractShowable.VisibilityState.Shown)
			{
				for (int i = 0, count = this.pins.Count; i < count; i++)
				{
					NarrativePin pin = this.pins.Data[i] as NarrativePin;
					if (pin != null && pin.PresentationInfo.SimulationEntityGUID == ((NarrativeWindow)window).NarrativeEventGUID)
					{
						pin.Toggle.State = true;
						break;
					}
				}
			}
			else if(newState == UIAbstractShowable.VisibilityState.Hiding)
			{
				for (int i = 0, count = this.pins.Count; i < count; i++)
				{
					NarrativePin pin = this.pins.Data[i] as NarrativePin;
					if (pin != null && pin.PresentationInfo.SimulationEntityGUID == ((NarrativeWindow)window).NarrativeEventGUID)
					{
						pin.Toggle.State = false;
						break;
					}
				}
			}
		}
	}
}
