/*
 * Pins natural wonders that lie on a visible tile, have a discovered notification that is not yet
 * treated, and project inside the screen. Each shown pin gets a content panel from a pool. When
 * its pin hides, the panel moves to a hiding list, and once its visibility reaches Hidden it is
 * unbound and handed back to the pool during the per-frame update. Refresh extends each newly
 * shown wonder's pin one time only, and remembers which GUIDs already had this in a list that
 * drops wonders no longer in the snapshot. Snapshot and visibility events are hooked from
 * presentation start until shutdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Cyrotor.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI
{
	[System.Serializable]
	public class NaturalWonderPinsSubset : PinsSubset_Old<NaturalWonderInfo>
	{
		#region Inspector

		[SerializeField]
		float pinLineHeightFactor = 3500f;

		/// <summary>
		/// This value is divided by the camera distance to get a rightward screen offset; for
		/// example, 1500 at distance 500 shifts the pin 3 units.
		/// </summary>
		[SerializeField]
		float offsetFactor = 1500f;

		[SerializeField]
		PrefabReference naturalWonderContentPanelPrefab;

		/// <summary>
		/// Number of content panels reserved in the pool during DoPostLoad.
		/// </summary>
		[SerializeField]
		int numberOfPinsContentPanelToPreload = 3;

		#endregion

		#region Members

		/// <summary>
		/// The pool is loaded in DoPostLoad and unloaded in PreUnload; ExtendSpecificPin takes
		/// panels from it.
		/// </summary>
		Helpers.Pool<NaturalWonderPinContentPanel> contentPanelsPool;
		/// <summary>
		/// Panels currently attached to a pin.
		/// </summary>
		List<NaturalWonderPinContentPanel> contentPanels = new List<NaturalWonderPinContentPanel>();
		/// <summary>
		/// Detached panels waiting for their visibility to reach Hidden before they go back to the
		/// pool.
		/// </summary>
		List<NaturalWonderPinContentPanel> hidingContentPanels = new List<NaturalWonderPinContentPanel>();
		/// <summary>
		/// GUIDs whose pins have already had their automatic one-time extend; this list outlives
		/// each refresh.
		/// </summary>
		List<SimulationEntityGUID> naturalWonderGUIDsToIgnoreForDiscoveredAnimation = new List<SimulationEntityGUID>();

		#endregion

		#region PinsSubset_Old<NaturalWonderInfo> implementation

        public override IEnumerator OnPresentationStarted()
        {
			yield return base.OnPresentationStarted();
			Snapshots.GameSnapshot.PresentationDataChanged += this.GameSnapshot_PresentationDataChanged;
			Presentation.Presentation.PresentationVisibilityController.NaturalWonderPinsSubsetVisibilityDataChanged += PresentationVisibilityController_VisibilityDataChanged;
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged += NotificationBannerSnapshot_PresentationDataChanged;
			// The handler is called once right away, so the subset is dirty at start without
			// waiting for a first snapshot change.
			GameSnapshot_PresentationDataChanged();
		}

        public override void OnPresentationShuttingDown()
        {
			Snapshots.GameSnapshot.PresentationDataChanged -= this.GameSnapshot_PresentationDataChanged;
			Presentation.Presentation.PresentationVisibilityController.NaturalWonderPinsSubsetVisibilityDataChanged -= PresentationVisibilityController_VisibilityDataChanged;
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= NotificationBannerSnapshot_PresentationDataChanged;
			// After this clear, a later presentation start gives every wonder its automatic extend
			// again.
			this.naturalWonderGUIDsToIgnoreForDiscoveredAnimation.Clear();
			base.OnPresentationShuttingDown();
		}

        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);
            // The info is set again only while activated.
            if (this.Activated)
            {
                SetPresentationInfo(Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo);
            }
        }

        public override void OnCursorChange(Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
            OnPresentationInfoRefreshed();
		}

        public override bool IsReadyForActivation()
        {
            // Both snapshots must have been refreshed, because PinMustBeShown reads notifications
            // and Refresh reads game data.
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted && Snapshots.NotificationBannerSnapshot.HasBeenRefreshedSinceStarted;
        }

		/// <summary>
		/// Used to extend content panel of the pin matching the given natural wonder.
		/// </summary>
		public void ExtendSpecificPin(SimulationEntityGUID naturalWonderGUID)
		{
			// Linear search; only the first pin with this GUID is extended.
			for (int i = 0, count = this.pins.Count; i < count; i ++)
			{
				NaturalWonderPin pin = this.pins.Data[i] as NaturalWonderPin;
				if (pin != null && pin.PresentationInfo.SimulationEntityGUID == naturalWonderGUID)
				{
					this.ExtendSpecificPin(pin);
					break;
				}
			}
		}

		public void ExtendSpecificPin(NaturalWonderPin naturalWonderPin)
		{
			// A null pin (for example, a failed cast by a caller) or an already attached pin is
			// left alone, so a pin never holds two panels.
			if (naturalWonderPin == null || naturalWonderPin.IsAttachedToContentPanel)
			{
				return;
			}

			// The panel is taken from the pool and tracked, then detached instantly from any
			// earlier pin before being attached. Its position is refreshed with index -1 because
			// there is no list index here.
			NaturalWonderPinContentPanel contentPanel = this.contentPanelsPool.GetOrCreateItem(false);
			this.contentPanels.Add(contentPanel);
			contentPanel.DetachIfNecessary(true);
			contentPanel.AttachTo(naturalWonderPin);

			this.RefreshPinPosition(naturalWonderPin, -1);
		}

		protected override IEnumerator DoPostLoad()
		{
			yield return base.DoPostLoad();
			// Loading under TempParent must come before the reservation, which yields while the
			// preloaded panels are created.
			this.contentPanelsPool.Load(pinsWindow.TempParent, this.naturalWonderContentPanelPrefab);
			yield return this.contentPanelsPool.DoReserveItems(this.numberOfPinsContentPanelToPreload);
		}

		protected override void PreUnload()
		{
			// The pool is unloaded before base unloading.
			this.contentPanelsPool.Unload();
			base.PreUnload();
		}

		protected override bool PinMustBeShown(NaturalWonderInfo naturalWonderInfo, int pinIndex)
		{
			// Without a camera service the screen test below cannot run, so nothing is shown.
			if (CameraGraphicService == null)
			{
				return false;
			}

			if (!Presentation.Presentation.PresentationVisibilityController.IsTileVisible(naturalWonderInfo.CenterTileIndex))
			{
				return false;
			}
			List<Mercury.Interop.Notification> notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
			bool findNotification = false;
			// The first discovered notification for this wonder decides the result: if it is
			// treated the pin is hidden, and if there is no such notification the pin is hidden
			// too.
			for (int i = 0; i < notifications.Count; i++)
			{
				Notification<NaturalWonderDiscoveredNotificationData> notification = notifications[i] as Notification<NaturalWonderDiscoveredNotificationData>;
				if (notification != null && naturalWonderInfo.SimulationEntityGUID == notification.Data.NaturalWonderGUID)
				{
					if (notification.NotificationStatus == NotificationStatus.Treated)
					{
						return false;
					}
					findNotification = true;
					break;
				}
			}
			if (!findNotification)
			{
				return false;
			}

			// The last check projects the wonder's barycenter and tests it against the default pin
			// size without its line.
			Vector3 naturalWonderInfoPosition = this.ComputeNaturalWonderInfoPosition(ref naturalWonderInfo);

			return PositioningUtils.IsPinInsideScreen(PositioningUtils.ComputeScreenPosition(ref naturalWonderInfoPosition, this.CameraGraphicService.Camera), this.defaultPinWidthAndHeightWithoutLine);
		}

		protected override void RefreshPinPosition(Pin<NaturalWonderInfo> pin, int index)
		{
			NaturalWonderPin naturalWonderPin = (NaturalWonderPin)pin;
			Camera cameraComponent = this.CameraGraphicService.Camera;
			Vector3 naturalWonderInfoPosition = this.ComputeNaturalWonderInfoPosition(ref pin.PresentationInfoRef);
			Vector2 newPosition = PositioningUtils.ComputeScreenPosition(ref naturalWonderInfoPosition, cameraComponent);

			// offset to the right
			float distanceBetweenCam = Vector3.Distance(naturalWonderInfoPosition, cameraComponent.transform.position);
			// The offset shrinks as the camera moves away; for example, at distance 3000 it is
			// 0.5.
			float computeOffset = this.offsetFactor / distanceBetweenCam;
			newPosition.x += computeOffset;

			// set position
			naturalWonderPin.UITransform.Position2D = newPosition;
		}

        protected override int ComputeRowIndex(NaturalWonderInfo info, int index)
        {
			// Returns the average row of the wonder's tiles, using integer division; for example,
			// rows 4, 5 and 7 give 16 / 3 = 5. A null array gives 0.
			int rowIndex = 0;
			WorldPosition[] positions = info.WorldPositions;
			if (positions != null)
			{
				int positionCount = positions?.Length ?? 0;
				for (int i = 0; i < positionCount; i++)
				{
					rowIndex += positions[i].Row;
				}
				return rowIndex / positionCount;
			}

			return 0;
        }

        protected override void OnPinShown(Pin<NaturalWonderInfo> pin, bool instant)
		{
			base.OnPinShown(pin, instant);

			NaturalWonderPin natWondPin = pin as NaturalWonderPin;
			// Every shown pin is extended at once; ExtendSpecificPin skips pins that already hold
			// a panel.
			this.ExtendSpecificPin(natWondPin);
		}

		protected override void OnPinHidden(Pin<NaturalWonderInfo> pin, bool instant)
		{
			NaturalWonderPin natWondPin = pin as NaturalWonderPin;
			// The panel on this pin is moved to the hiding list before the base hides the pin.
			// Only the first match is handled.
			for (int i = 0, count = this.contentPanels.Count; i < count; ++i)
			{
				if (this.contentPanels[i].IsAttachedTo(natWondPin))
				{
					this.contentPanels[i].DetachIfNecessary(instant);
					this.HideContentPanel(i, instant);
					break;
				}
			}

			base.OnPinHidden(pin, instant);
		}

		protected override void OnPinRefreshed(Pin<NaturalWonderInfo> pin)
		{
			base.OnPinRefreshed(pin);

			NaturalWonderPin natWondPin = pin as NaturalWonderPin;
			// Only the matching panel is marked dirty, so it redraws from the pin's refreshed
			// info.
			for (int i = 0, count = this.contentPanels.Count; i < count; ++i)
			{
				if (this.contentPanels[i].IsAttachedTo(natWondPin))
				{
					this.contentPanels[i].Dirtyfy();
					break;
				}
			}
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			// Polled every update so that panels which finish hiding are returned to the pool.
			this.UnbindHidingContentPanelsIfNecessary();
		}

		protected override void OnHiddenByConfigChanged(bool hidden)
		{
			base.OnHiddenByConfigChanged(hidden);

			if (hidden)
			{
				// When configuration hides the subset, every panel is hidden instantly.
				this.HideAllContentPanels(true);
			}
		}

		protected override void Refresh()
		{
			// The loop runs backwards so RemoveAt keeps the remaining indices valid. It drops
			// GUIDs that are no longer in the snapshot, so a wonder that appears again can be
			// extended again.
			for (int i = this.naturalWonderGUIDsToIgnoreForDiscoveredAnimation.Count - 1; i >= 0; --i)
			{
				if (this.IsGuidStillValid(this.naturalWonderGUIDsToIgnoreForDiscoveredAnimation[i]) == false)
				{
					this.naturalWonderGUIDsToIgnoreForDiscoveredAnimation.RemoveAt(i);
				}
			}

			this.SetPresentationInfo(Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo);

			int count = this.pins.Count;
			// Each pin not yet extended and not in the list is extended once, then flagged and
			// recorded, so later refreshes skip it.
			for (int i = 0; i < count; ++i)
			{
				NaturalWonderPin pin = this.pins.Data[i] as NaturalWonderPin;
				if (pin != null && pin.HasPlayedCollectedAnimation == false && !this.naturalWonderGUIDsToIgnoreForDiscoveredAnimation.Contains(pin.PresentationInfo.SimulationEntityGUID))
				{
					this.ExtendSpecificPin(pin);
					pin.HasPlayedCollectedAnimation = true;
					this.naturalWonderGUIDsToIgnoreForDiscoveredAnimation.Add(pin.PresentationInfo.SimulationEntityGUID);
				}
			}
		}

		#endregion

		Vector3 ComputeNaturalWonderInfoPosition(ref NaturalWonderInfo naturalWonderInfo)
		{
			// The pin anchor is the barycenter of all of the wonder's world positions.
			return Presentation.Presentation.PresentationWorldController.GetWorldPositionsBarycenter(naturalWonderInfo.WorldPositions);
		}

		private bool IsGuidStillValid(SimulationEntityGUID guid)
		{
			// An invalid GUID is never kept; any other GUID is checked by a linear scan of the
			// current snapshot's wonders.
			if (guid.IsValid == false)
			{
				return false;
			}

			int naturalWondersCount = Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo.Length;
			for (int i = 0; i < naturalWondersCount; ++i)
			{
				if (guid == Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo[i].SimulationEntityGUID)
				{
					return true;
				}
			}
			return false;
		}

		void GameSnapshot_PresentationDataChanged()
		{
			this.Dirtyfy();
		}

		/// <summary>
		/// Hide a single content panel, takes case of transfering from content panels list to hiding content panels list.
		/// </summary>
		private void HideContentPanel(int index, bool instant = false)
		{
			// The caller must pass a valid index into contentPanels. The panel changes lists but
			// stays bound until UnbindHidingContentPanelsIfNecessary sees it as Hidden.
			NaturalWonderPinContentPanel contentPanelToHide = this.contentPanels[index];
			contentPanelToHide.DetachIfNecessary(instant);
			this.contentPanels.RemoveAt(index);
			this.hidingContentPanels.Add(contentPanelToHide);
		}

		/// <summary>
		/// Hide all content panels, similarly to 'HideContentPanel'
		/// </summary>
		private void HideAllContentPanels(bool instant = false)
		{
			// The loop runs backwards because HideContentPanel removes at i. Panels already Hidden
			// after the instant hide are then released right away.
			for (int i = this.contentPanels.Count - 1; i >= 0; --i)
			{
				this.HideContentPanel(i, instant);
			}
			this.UnbindHidingContentPanelsIfNecessary();
		}

		/// <summary>
		/// Check among the panels being hidden and unbind thoses who are ready.
		/// </summary>
		private void UnbindHidingContentPanelsIfNecessary()
		{
			// Only panels that are fully Hidden are unbound and released; the rest wait for a
			// later update.
			for (int i = this.hidingContentPanels.Count - 1; i >= 0; --i)
			{
				NaturalWonderPinContentPanel contentPanel = this.hidingContentPanels[i];
				if (contentPanel.Visibility == UIAbstractShowable.VisibilityState.Hidden)
				{
					contentPanel.Unbind();
					this.contentPanelsPool.ReleaseItem(contentPanel);
					this.hidingContentPanels.RemoveAt(i);
				}
			}
		}

		void PresentationVisibilityController_VisibilityDataChanged()
		{
			// A visibility change can change the tile test in PinMustBeShown, so the pins are
			// evaluated again.
			this.OnPresentationInfoRefreshed();
		}

		void NotificationBannerSnapshot_PresentationDataChanged()
		{
			// A banner change can treat or add a discovered notification, which changes which pins
			// must be shown.
			this.OnPresentationInfoRefreshed();
		}
	}
}
