/*
 * Collects the diplomatic cursor snapshot's available grievances into one list, local ones first
 * and then the other empire's, each fetched by index from its side's grievance data, and presents
 * them as map pins. Refresh rebuilds that list only when the pair of empire indices or the later
 * of the two grievance frames changes, and sends it again when either the list or the selected
 * grievance changed. OnPinRefreshed moves the selected grievance's pin to the end of its siblings,
 * which Unity UI draws on top. A pin's Switch event either selects its grievance or, when turned
 * off, moves the selection to another grievance on the same tile, falling back to Back on the
 * current cursor.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class DiplomaticGrievancePinsSubset : PinsSubset_Old<DiplomaticGrievanceInfo>
	{
		/// <summary>
		/// Local grievances followed by the other empire's; rebuilt by Refresh and searched by
		/// Pin_Switch, whose cycling follows this order.
		/// </summary>
		private List<DiplomaticGrievanceInfo> allDiplomaticGrievanceInfo = new List<DiplomaticGrievanceInfo>();

		/// <summary>
		/// The cached values below start at -1 and are reset to it in OnDeactivated, so the first
		/// Refresh after activation compares snapshot values against -1 rather than against stale
		/// ones.
		/// </summary>
		private int lastMyEmpireIndex = -1;

		private int lastOtherEmpireIndex = -1;

		private int lastGrievanceFrame = -1;

		private int lastSelectedGrievanceEmpireIndex = -1;

		private int lastSelectedGrievanceIndex = -1;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			// Subscribed only after the base start has finished; OnPresentationShuttingDown
			// removes it before the base shutdown, the reverse order.
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged += Dirtyfy;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		public override bool IsReadyForActivation()
		{
			// Refresh reads the snapshot data directly, so activation waits until the snapshot has
			// been refreshed at least once since start.
			return Snapshots.DiplomaticCursorSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override void OnDeactivated()
		{
			lastMyEmpireIndex = -1;
			lastOtherEmpireIndex = -1;
			lastGrievanceFrame = -1;
			lastSelectedGrievanceEmpireIndex = -1;
			lastSelectedGrievanceIndex = -1;
			base.OnDeactivated();
		}

		protected override void PostLoadPin(Pin<DiplomaticGrievanceInfo> pin)
		{
			base.PostLoadPin(pin);
			((DiplomaticGrievancePin)pin).Switch += Pin_Switch;
		}

		protected override void PreUnloadPin(Pin<DiplomaticGrievanceInfo> pin)
		{
			((DiplomaticGrievancePin)pin).Switch -= Pin_Switch;
			base.PreUnloadPin(pin);
		}

		protected override void OnPinRefreshed(Pin<DiplomaticGrievanceInfo> pin)
		{
			base.OnPinRefreshed(pin);
			// Both the pool index and the empire index are compared, as Pin_Switch does, since the
			// list holds grievances of two empires.
			if (pin.PresentationInfo.PoolAllocationIndex == Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceIndex && pin.PresentationInfo.MyEmpireIndex == Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceEmpireIndex)
			{
				pin.transform.SetAsLastSibling();
			}
		}

		protected override void Refresh()
		{
			int myEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.MyEmpireIndex;
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			int localGrievanceFrame = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalGrievanceInfo.Frame;
			int otherGrievanceFrame = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherGrievanceInfo.Frame;
			// For example a local frame of 12 and an other frame of 15 give 15, which is then
			// compared with lastGrievanceFrame.
			int grievanceFrame = Mathf.Max(localGrievanceFrame, otherGrievanceFrame);
			int grievanceEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceEmpireIndex;
			int grievanceIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceIndex;
			bool grievancesChanged = myEmpireIndex != lastMyEmpireIndex || otherEmpireIndex != lastOtherEmpireIndex || lastGrievanceFrame != grievanceFrame;
			// A selection change alone does not rebuild the list; it only causes the existing list
			// to be sent again.
			bool selectionChanged = grievanceEmpireIndex != lastSelectedGrievanceEmpireIndex || grievanceIndex != lastSelectedGrievanceIndex;
			if (grievancesChanged)
			{
				allDiplomaticGrievanceInfo.Clear();
				int count = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalAvailableGrievances.Count;
				for (int i = 0; i < count; i++)
				{
					int index = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalAvailableGrievances[i];
					DiplomaticGrievanceInfo localGrievance = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalGrievanceInfo.Data[index];
					allDiplomaticGrievanceInfo.Add(localGrievance);
				}
				int otherCount = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherAvailableGrievances.Count;
				for (int j = 0; j < otherCount; j++)
				{
					int otherIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherAvailableGrievances[j];
					DiplomaticGrievanceInfo otherGrievance = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherGrievanceInfo.Data[otherIndex];
					allDiplomaticGrievanceInfo.Add(otherGrievance);
				}
				// Recorded only after a rebuild, so a later Refresh with the same empires and
				// frame skips the copy.
				lastMyEmpireIndex = myEmpireIndex;
				lastOtherEmpireIndex = otherEmpireIndex;
				lastGrievanceFrame = grievanceFrame;
			}
			if (selectionChanged)
			{
				lastSelectedGrievanceEmpireIndex = grievanceEmpireIndex;
				lastSelectedGrievanceIndex = grievanceIndex;
			}
			if (grievancesChanged || selectionChanged)
			{
				SetPresentationInfo(allDiplomaticGrievanceInfo, int.MaxValue);
			}
		}

		protected override int ComputeRowIndex(DiplomaticGrievanceInfo info, int index)
		{
			return WorldPosition.RowFromTileIndex(info.TileIndex);
		}

		protected override bool PinMustBeShown(DiplomaticGrievanceInfo info, int index)
		{
			if (info.DemandIndex >= 0)
			{
				return false;
			}
			if (info.Renounced)
			{
				return false;
			}
			if (info.OverridedByDemand)
			{
				return false;
			}
			Vector2 position = PositioningUtils.ComputeScreenPosition(info.TileIndex, CameraGraphicService.Camera);
			return PositioningUtils.IsPinInsideScreen(position, defaultPinWidthAndHeightWithoutLine);
		}

		protected override void RefreshPinPosition(Pin<DiplomaticGrievanceInfo> pin, int index)
		{
			pin.UITransform.Position2D = PositioningUtils.ComputeScreenPosition(pin.PresentationInfo.TileIndex, CameraGraphicService.Camera);
		}

		private void Pin_Switch(DiplomaticGrievancePin pin)
		{
			// Turning a pin on selects its grievance while keeping the current other empire as the
			// cursor's target.
			if (pin.State)
			{
				DiplomaticGrievanceSelection presentationSelector = new DiplomaticGrievanceSelection
				{
					EmpireIndex = pin.PresentationInfo.MyEmpireIndex,
					GrievanceIndex = pin.PresentationInfo.PoolAllocationIndex
				};
				Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, presentationSelector);
				return;
			}
			int poolAllocationIndex = pin.PresentationInfo.PoolAllocationIndex;
			int myEmpireIndex = pin.PresentationInfo.MyEmpireIndex;
			int tileIndex = pin.PresentationInfo.TileIndex;
			int count = allDiplomaticGrievanceInfo.Count;
			// FindIndex gives -1 when the pin's grievance is no longer in the list, and Max turns
			// that into 0 so the scan starts from the beginning.
			int startIndex = Mathf.Max(0, allDiplomaticGrievanceInfo.FindIndex(info => info.PoolAllocationIndex == poolAllocationIndex && info.MyEmpireIndex == myEmpireIndex));
			for (int i = 0; i < count; i++)
			{
				// Starts at the pin's position in the list and wraps around it, e.g. count 5, start 3
				// visits 3,4,0,1,2, so repeated switching cycles through grievances on the same
				// tile.
				int index = (startIndex + i) % count;
				if (allDiplomaticGrievanceInfo[index].TileIndex == tileIndex)
				{
					// The pin's own grievance is skipped, so only a different grievance sharing
					// the tile is selected.
					if (allDiplomaticGrievanceInfo[index].PoolAllocationIndex != poolAllocationIndex || allDiplomaticGrievanceInfo[index].MyEmpireIndex != myEmpireIndex)
					{
						DiplomaticGrievanceSelection grievanceSelection = new DiplomaticGrievanceSelection
						{
							EmpireIndex = allDiplomaticGrievanceInfo[index].MyEmpireIndex,
							GrievanceIndex = allDiplomaticGrievanceInfo[index].PoolAllocationIndex
						};
						Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, grievanceSelection);
						return;
					}
				}
			}
			// Reached when no other grievance shares the tile, including an empty list where the
			// loop does not run and the modulo is never evaluated.
			Presentation.Presentation.PresentationCursorController.CurrentCursor.Back();
		}
	}
}
