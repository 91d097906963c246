/*
 * Shows a pin for each holy site in the religion cursor snapshot, placed on the tile of the local
 * empire district its DistrictIndex points to in the game snapshot. Because both snapshots are
 * read, activation waits for both, and the subset is not always activated. A site is hidden when
 * its district has a SimulationEntityGUID of 0 or when the district's tile is off screen.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using System;
using System.Collections;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	public class HolySitePinsSubset : PinsSubset_Old<ReligionCursorSnapshot.Data.HolySite>
	{
		public override bool AlwaysActivated => false;

		public override IEnumerator OnPresentationStarted()
		{
			yield return base.OnPresentationStarted();
			Snapshots.ReligionCursorSnapshot.PresentationDataChanged += Dirtyfy;
		}

		public override void OnPresentationShuttingDown()
		{
			Snapshots.ReligionCursorSnapshot.PresentationDataChanged -= Dirtyfy;
			base.OnPresentationShuttingDown();
		}

		public override bool IsReadyForActivation()
		{
			return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted && Snapshots.ReligionCursorSnapshot.HasBeenRefreshedSinceStarted;
		}

		protected override bool PinMustBeShown(ReligionCursorSnapshot.Data.HolySite info, int index)
		{
			DistrictInfo districtInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo[info.DistrictIndex];
			// Checked before the screen test, so a district with GUID 0 is never shown wherever
			// its tile lies.
			if (districtInfo.SimulationEntityGUID == 0uL)
			{
				return false;
			}
			return PositioningUtils.IsPinInsideScreen(PositioningUtils.ComputeScreenPosition(districtInfo.TileIndex, CameraGraphicService.Camera), PinWidthHeight);
		}

		protected override void RefreshPinPosition(Pin<ReligionCursorSnapshot.Data.HolySite> pin, int index)
		{
			DistrictInfo districtInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo[pin.PresentationInfo.DistrictIndex];
			pin.UITransform.Position2D = PositioningUtils.ComputeScreenPosition(districtInfo.TileIndex, CameraGraphicService.Camera);
		}

		protected override int ComputeRowIndex(ReligionCursorSnapshot.Data.HolySite info, int index)
		{
			DistrictInfo districtInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.DistrictInfo[info.DistrictIndex];
			WorldPosition worldPosition = new WorldPosition(districtInfo.TileIndex);
			return worldPosition.Row;
		}

		protected override void Refresh()
		{
			// Refresh reads only the religion snapshot, the only one whose change event is hooked
			// here.
			SetPresentationInfo(Snapshots.ReligionCursorSnapshot.PresentationData.HolySites, int.MaxValue);
		}
	}
}
