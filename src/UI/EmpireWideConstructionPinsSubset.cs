/*
 * Shows a pin for each empire-wide construction entry in the game snapshot that is allocated, has
 * a definition, belongs to the current empire, sits on a visible tile and lies on screen. Pins are
 * placed at their tile's screen position shifted by offsetFactor over camera distance, with a line
 * whose height is pinLineHeightFactor over camera distance, so both shrink as the camera moves
 * away. Switching a pin opens AllSettlementsWindow for that entry's index or hides it, and the
 * window's visibility changes flow back to set each pin's state. The window is fetched in
 * DoPostLoad and released in PreUnload; OnPinShown and the visibility handler read it without a
 * null check, so they rely on DoPostLoad having run.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class EmpireWideConstructionPinsSubset : PinsSubset_Old<EmpireWideConstructionInfo>
	{
		/// <summary>
		/// Divided by camera distance for the line height: at a distance of 90 the line is 4500 /
		/// 90 = 50 units tall.
		/// </summary>
		[SerializeField]
		private float pinLineHeightFactor = 4500f;

		/// <summary>
		/// Divided by camera distance to shift the pin, adding to x and subtracting from y; at a
		/// distance of 90 that is about 16.7.
		/// </summary>
		[SerializeField]
		private float offsetFactor = 1500f;

		private AllSettlementsWindow allSettlementsWindow;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Snapshots.GameSnapshot.PresentationDataChanged += Dirtyfy;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		public override void OnLocalEmpireChange(int localEmpireIndex)
		{
			base.OnLocalEmpireChange(localEmpireIndex);
			// PinMustBeShown filters by the current empire, so the entries are sent again when the
			// local empire changes.
			SetPresentationInfo(Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo, false);
		}

		public override bool IsReadyForActivation()
		{
			return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override IEnumerator DoPostLoad()
		{
			yield return base.DoPostLoad();
			allSettlementsWindow = WindowsUtils.GetWindow<AllSettlementsWindow>();
			allSettlementsWindow.VisibilityChange += AllSettlementsWindow_VisibilityChange;
		}

		protected override void PreUnload()
		{
			// Guarded because DoPostLoad may not have run; clearing the field keeps a second
			// PreUnload from unsubscribing again.
			if (allSettlementsWindow != null)
			{
				allSettlementsWindow.VisibilityChange -= AllSettlementsWindow_VisibilityChange;
				allSettlementsWindow = null;
			}
			base.PreUnload();
		}

		protected override void PostLoadPin(Pin<EmpireWideConstructionInfo> pin)
		{
			base.PostLoadPin(pin);
			(pin as EmpireWideConstructionPin).Switch += Pin_Switch;
		}

		protected override void PreUnloadPin(Pin<EmpireWideConstructionInfo> pin)
		{
			(pin as EmpireWideConstructionPin).Switch -= Pin_Switch;
			base.PreUnloadPin(pin);
		}

		protected override void OnPinShown(Pin<EmpireWideConstructionInfo> pin, bool instant)
		{
			base.OnPinShown(pin, instant);
			EmpireWideConstructionPin empireWideConstructionPin = pin as EmpireWideConstructionPin;
			// The pin is on only if the window is shown in empire-wide mode, its cached pool index
			// equals this pin's index and the pin is still bound to that entry.
			bool state = allSettlementsWindow.Shown && allSettlementsWindow.CurrentMode == AllSettlementsWindow.Mode.EmpireWide && allSettlementsWindow.CurrentEmpireWideCache.PoolIndex == pin.PresentationInfoIndex && pin.IsBoundTo(Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo[pin.PresentationInfoIndex]);
			empireWideConstructionPin.SetState(state);
		}

		protected override bool PinMustBeShown(EmpireWideConstructionInfo presentationInfo, int index)
		{
			if (!presentationInfo.IsAllocated)
			{
				return false;
			}
			if (presentationInfo.Definition == null)
			{
				return false;
			}
			if (presentationInfo.EmpireIndex != Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex)
			{
				return false;
			}
			if (!Presentation.Presentation.PresentationVisibilityController.IsTileVisible(presentationInfo.TileIndex))
			{
				return false;
			}
			Vector2 pPinPosition = Vector2.zero;
			Vector3 worldPosition = Vector3.zero;
			float cameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(presentationInfo.TileIndex, CameraGraphicService.Camera, ref worldPosition, ref cameraDistance, ref pPinPosition);
			Vector2 pPinWidthHeight = defaultPinWidthAndHeightWithoutLine;
			// The line's height is added to the default size, so the on-screen test covers the pin
			// together with its line.
			pPinWidthHeight.y += pinLineHeightFactor / cameraDistance;
			return PositioningUtils.IsPinInsideScreen(pPinPosition, pPinWidthHeight);
		}

		protected override void RefreshPinPosition(Pin<EmpireWideConstructionInfo> pin, int index)
		{
			EmpireWideConstructionPin empireWideConstructionPin = (EmpireWideConstructionPin)pin;
			Vector2 pPinPosition = Vector2.zero;
			Vector3 worldPosition = Vector3.zero;
			float cameraDistance = 0f;
			PositioningUtils.ComputePinPositionData(empireWideConstructionPin.PresentationInfoRef.TileIndex, CameraGraphicService.Camera, ref worldPosition, ref cameraDistance, ref pPinPosition);
			float offset = offsetFactor / cameraDistance;
			pPinPosition.x += offset;
			pPinPosition.y -= offset;
			empireWideConstructionPin.PinLine.Height = pinLineHeightFactor / cameraDistance;
			empireWideConstructionPin.UITransform.Height = pin.UITransform.Height;
			empireWideConstructionPin.UITransform.Position2D = pPinPosition;
		}

		protected override int ComputeRowIndex(EmpireWideConstructionInfo info, int index)
		{
			WorldPosition worldPosition = new WorldPosition(info.TileIndex);
			return worldPosition.Row;
		}

		protected override void Refresh()
		{
			SetPresentationInfo(Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo, false);
		}

		private void Pin_Switch(EmpireWideConstructionPin pin, bool state)
		{
			if (state)
			{
				AllSettlementsWindow.Show(pin.PresentationInfoIndex, false);
			}
			else
			{
				WindowsUtils.HideWindow<AllSettlementsWindow>(false);
			}
		}

		private void AllSettlementsWindow_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
		{
			ref AllSettlementsWindow.EmpireWideCache currentEmpireWideCache = ref allSettlementsWindow.CurrentEmpireWideCache;
			bool isEmpireWideModeShown = allSettlementsWindow.Shown && allSettlementsWindow.CurrentMode == AllSettlementsWindow.Mode.EmpireWide;
			// Pin position i is compared with the window's pool index and used to index the
			// construction info, so pins.Data[i] is taken as the pin for entry i.
			int count = pins.Count;
			for (int i = 0; i < count; i++)
			{
				EmpireWideConstructionPin empireWideConstructionPin = pins.Data[i] as EmpireWideConstructionPin;
				// Empty slots in the pin list are skipped.
				if (!(empireWideConstructionPin == null))
				{
					if (!isEmpireWideModeShown || i != currentEmpireWideCache.PoolIndex)
					{
						empireWideConstructionPin.SetState(false);
					}
					else if (!empireWideConstructionPin.IsBoundTo(Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo[i]))
					{
						empireWideConstructionPin.SetState(false);
					}
					else
					{
						empireWideConstructionPin.SetState(true);
					}
				}
			}
		}
	}
}
