/*
 * Tracks the local empire's settlements hit by a civics-shakedown cultural osmosis event, and on
 * activation moves the camera through them one at a time. RegisterSnapshot resets the cached frame
 * and empire index, then listens to two snapshots. Each handler calls Refresh only when its cached
 * value differs from the current one. RefreshData rebuilds the settlement list and stores both
 * values, so a later change event with the same frame and empire is ignored. Activate uses that
 * list and the GUID it focused last, then centres the camera, clears the control banner and opens
 * that city's osmosis appendix.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryCivicsShakedown : Mandatory
	{
		public override int Priority => 20;

		/// <summary>
		/// RefreshData rebuilds this from scratch in event-array order, so a settlement appears
		/// once for each matching event.
		/// </summary>
		private List<ulong> settlementsUnderCivicsShakedown = new List<ulong>();
		/// <summary>
		/// Starts at ulong.MaxValue. When IndexOf cannot find the stored GUID it returns -1, and
		/// the cycle restarts at entry 0.
		/// </summary>
		private ulong lastFocusedSettlementGuid = ulong.MaxValue;
		/// <summary>
		/// Cached by RefreshData and compared by the change handlers, so a refresh is skipped when
		/// neither the osmosis frame nor the local empire moved.
		/// </summary>
		private int lastOsmosisFrame = -1;
		private int localEmpireIndex = -1;

		public override void Activate()
		{
			int index = settlementsUnderCivicsShakedown.IndexOf(lastFocusedSettlementGuid);
			// Wraps round: with three settlements and index 2 last focused, (2 + 1) % 3 gives 0; a
			// GUID not found gives (-1 + 1) % 3 = 0.
			index = (index + 1) % settlementsUnderCivicsShakedown.Count;
			lastFocusedSettlementGuid = settlementsUnderCivicsShakedown[index];

			int settlementIndex = -1;
			// The GUID is looked up again in the game snapshot. If it is absent, an error is
			// logged and nothing else happens, but lastFocusedSettlementGuid has already advanced,
			// so the next activation moves on to the following entry.
			if (Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(lastFocusedSettlementGuid, out settlementIndex) == false)
			{
				Diagnostics.LogError("Could not find Settlement '{0}'", lastFocusedSettlementGuid);
				return;
			}

			ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];
			WorldPosition worldPosition = new WorldPosition(settlementInfo.TileIndex);

			Presentation.Presentation.PresentationCameraController.CenterCameraAt(worldPosition);

			// Skipped through the null-conditional when no ControlBanner window is found.
			WindowsUtils.GetWindow<ControlBanner>()?.RequestNoneState();

			PinsWindow pinsWindow = WindowsUtils.GetWindow<PinsWindow>();
			CityPinsSubset cityPins = pinsWindow.GetPinsSubset<CityPinsSubset>();

			// Opens the cultural-osmosis appendix on the pin of the city the camera now centres
			// on.
			cityPins.ExtendCulturalOsmosisAppendix((SimulationEntityGUID)settlementInfo.SimulationEntityGUID);
		}

		protected override void RegisterSnapshot()
		{
			lastOsmosisFrame = -1;
			localEmpireIndex = -1;

			Snapshots.CulturalOsmosisSnapshot.PresentationDataChanged += CulturalOsmosisSnapshot_PresentationDataChanged;
			Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.CulturalOsmosisSnapshot.PresentationDataChanged -= CulturalOsmosisSnapshot_PresentationDataChanged;
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
		}

		protected override bool RefreshData()
		{
			ref ArrayWithFrame<CulturalOsmosisEventInfo> cultureEvents = ref Snapshots.CulturalOsmosisSnapshot.PresentationData.CulturalOsmosisEventInfo;
			int length = cultureEvents.Length;

			// Storing the frame here is what lets CulturalOsmosisSnapshot_PresentationDataChanged
			// ignore change events that carry the same frame.
			lastOsmosisFrame = cultureEvents.Frame;
			localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			settlementsUnderCivicsShakedown.Clear();

			for (int i = 0; i < length; i++)
			{
				ref CulturalOsmosisEventInfo cutlureEvent = ref cultureEvents.Data[i];

				// An event counts only when its pool index is non-negative, it targets the local
				// empire, and its type is CivicsShakedown.
				if (cutlureEvent.PoolAllocationIndex >= 0 &&
					cutlureEvent.ReceivingEmpireIndex == localEmpireIndex &&
					cutlureEvent.EventType == CulturalOsmosisEventInfo.Type.CivicsShakedown)
				{
					settlementsUnderCivicsShakedown.Add(cutlureEvent.SettlementSimulationEntityGUID);
				}
			}

			return settlementsUnderCivicsShakedown.Count > 0;
		}

		private void CulturalOsmosisSnapshot_PresentationDataChanged()
		{
			if (lastOsmosisFrame != Snapshots.CulturalOsmosisSnapshot.PresentationData.CulturalOsmosisEventInfo.Frame)
			{
				Refresh();
			}
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			int currentLocalEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			if (localEmpireIndex != currentLocalEmpireIndex)
			{
				Refresh();
			}
		}
	}
}
