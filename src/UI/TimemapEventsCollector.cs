/*
 * Builds the timemap's list of settlement entries from log events. A status event adds a
 * settlement the first time its GUID appears and afterwards only updates its status. Name and
 * capital events only update existing entries. Territory owner events change the first entry whose
 * tile lies in that territory. Lookups are linear scans over the list, and the first match wins.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using UnityEngine.Assertions;

namespace Cyrotor.Mercury.UI;

public class TimemapEventsCollector
{
	private PerformanceList<TimemapSettlementInfo> timemapSettlementInfos;

	public PerformanceList<TimemapSettlementInfo> TimemapSettlementInfos => timemapSettlementInfos;

	public void Clear()
	{
		timemapSettlementInfos.Clear();
		// After emptying the list, room for eight entries is reserved ahead of the next events.
		timemapSettlementInfos.Reserve(8);
	}

	public void OnTerritoryOwnerChanged(LogEvent_TerritoryOwnerChanged logEvent)
	{
		// Only the first settlement found in the territory is updated.
		int timemapSettlementInfoIndexByTerritoryIndex = GetTimemapSettlementInfoIndexByTerritoryIndex(logEvent.TerritoryIndex);
		if (timemapSettlementInfoIndexByTerritoryIndex >= 0)
		{
			// Only indices from 0 to EmpireInfo.Length - 2 are kept as the new owner. With five
			// entries, 0 to 3 are kept; 4 or a negative index resets the whole entry to default,
			// clearing its GUID, name, status and capital flag.
			if (logEvent.EmpireIndex >= 0 && logEvent.EmpireIndex < Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length - 1)
			{
				timemapSettlementInfos.Data[timemapSettlementInfoIndexByTerritoryIndex].EmpireIndex = logEvent.EmpireIndex;
			}
			else
			{
				timemapSettlementInfos.Data[timemapSettlementInfoIndexByTerritoryIndex] = default(TimemapSettlementInfo);
			}
		}
	}

	public void OnSettlementStatusChanged(LogEvent_SettlementStatusChanged logEvent)
	{
		int timemapSettlementInfoIndexByGUID = GetTimemapSettlementInfoIndexByGUID(logEvent.TargetSimulationEntityGUID);
		if (timemapSettlementInfoIndexByGUID >= 0)
		{
			timemapSettlementInfos.Data[timemapSettlementInfoIndexByGUID].SettlementStatus = logEvent.SettlementStatus;
			return;
		}
		// A status event for an unknown GUID creates the entry. Its name stays null until a name
		// event arrives, and it starts as not the capital.
		TimemapSettlementInfo item = new TimemapSettlementInfo
		{
			SettlementGUID = logEvent.TargetSimulationEntityGUID,
			EmpireIndex = logEvent.EmpireIndex,
			TileIndex = logEvent.WorldPosition.ToTileIndex(),
			SettlementStatus = logEvent.SettlementStatus,
			SettlementName = null,
			IsCapital = false
		};
		timemapSettlementInfos.Add(item);
	}

	public void OnSettlementNameChanged(LogEvent_SettlementNameChanged logEvent)
	{
		int timemapSettlementInfoIndexByGUID = GetTimemapSettlementInfoIndexByGUID(logEvent.TargetSimulationEntityGUID);
		if (timemapSettlementInfoIndexByGUID >= 0)
		{
			ref TimemapSettlementInfo settlementInfo = ref timemapSettlementInfos.Data[timemapSettlementInfoIndexByGUID];
			// The name is written through a reference, so the stored entry itself changes.
			settlementInfo.SettlementName = logEvent.Name.ToString();
		}
	}

	public void OnSettlementIsCapitalChanged(LogEvent_SettlementIsCapitalChanged logEvent)
	{
		int timemapSettlementInfoIndexByGUID = GetTimemapSettlementInfoIndexByGUID(logEvent.TargetSimulationEntityGUID);
		if (timemapSettlementInfoIndexByGUID >= 0)
		{
			timemapSettlementInfos.Data[timemapSettlementInfoIndexByGUID].IsCapital = logEvent.IsCapital;
		}
	}

	private int GetTimemapSettlementInfoIndexByTerritoryIndex(int territoryIndex)
	{
		for (int settlementInfoCount = timemapSettlementInfos.Count, settlementInfoIndex = 0; settlementInfoIndex < settlementInfoCount; settlementInfoIndex++)
		{
			// Each entry's tile is mapped to a territory through the local empire's tile info.
			if (territoryIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[timemapSettlementInfos.Data[settlementInfoIndex].TileIndex].TerritoryIndex)
			{
				return settlementInfoIndex;
			}
		}
		return -1;
	}

	private int GetTimemapSettlementInfoIndexByGUID(SimulationEntityGUID settlementGUID)
	{
		for (int settlementInfoCount = timemapSettlementInfos.Count, settlementInfoIndex = 0; settlementInfoIndex < settlementInfoCount; settlementInfoIndex++)
		{
			if (timemapSettlementInfos.Data[settlementInfoIndex].SettlementGUID == settlementGUID)
			{
				return settlementInfoIndex;
			}
		}
		return -1;
	}
}
