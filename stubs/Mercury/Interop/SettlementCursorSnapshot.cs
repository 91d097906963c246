// Stand-in for the game's interop type SettlementCursorSnapshot: its presentation data is a field (the UI takes it by reference), set with the snapshot's.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class SettlementCursorSnapshot : Snapshot<SettlementCursorSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.MergeSettlementInfo[] AbsorbAdjacentCityInfo;

			public System.Collections.Generic.List<Cyrotor.StaticString> AllBuiltImprovements;

			public Cyrotor.Mercury.Interop.MergeSettlementInfo[] AttachAdjacentTerritoryInfo;

			public Cyrotor.Mercury.Interop.AvailableConstructionInfo[] AvailableConstructionInfos;

			public Cyrotor.Mercury.Data.Simulation.SettlementStartingPackageDefinition BestStartingPackage;

			public Cyrotor.Mercury.Interop.BuyoutActionInfo BuyoutWithInfluenceActionInfo;

			public Cyrotor.Mercury.Interop.BuyoutActionInfo BuyoutWithMoneyActionInfo;

			public Cyrotor.Mercury.Interop.BuyoutActionInfo BuyoutWithPopulationActionInfo;

			public Cyrotor.Mercury.Interop.CityFlags CityFlags;

			public Cyrotor.Mercury.Interop.ConstructionInfo[] CurrentConstructionInfos;

			public Cyrotor.Mercury.Interop.DistrictInfo[] DistrictInfo;

			public int EmpireIndex;

			public Cyrotor.Mercury.Interop.EntityNameInfo EntityName;

			public int ExtensionDistrictsCount;

			public bool IsIndustryModeVisible = true;

			public bool IsScienceModeVisible = true;

			public bool IsMoneyModeVisible = true;

			public void ExtractModesInfo(out bool isIndustryVisible, out bool isScienceVisible, out bool isMoneyVisible)
		{
			isIndustryVisible = this.IsIndustryModeVisible;
			isScienceVisible = this.IsScienceModeVisible;
			isMoneyVisible = this.IsMoneyModeVisible;
		}

			public int FoodWorkplaceGainPerPopulation;

			public int FoodWorkplaceNumberOfSlots;

			public int Fortification;

			public Cyrotor.FixedPoint GetDistrictCountForType(object arg0)
		{
			return default(Cyrotor.FixedPoint);
		}

			public int GetExtractorAvailableConstructionIndex(Cyrotor.Mercury.Data.Simulation.ResourceType arg0)
		{
			return default(int);
		}

			public ref Cyrotor.Mercury.Interop.SettlementActionInfo GetSettlementActionInfo(Cyrotor.Mercury.Interop.SettlementActionType settlementActionType)
		{
			int index = (int)settlementActionType;
			if (this.SettlementActionInfos == null || this.SettlementActionInfos.Length <= index)
			{
				System.Array.Resize(ref this.SettlementActionInfos, index + 1);
			}

			return ref this.SettlementActionInfos[index];
		}

			public int GetSettlementImprovementInfoIndexFor(Cyrotor.StaticString arg0)
		{
			return default(int);
		}

			public Cyrotor.FixedPoint GodPublicOrderDelta;

			public Cyrotor.FixedPoint GrowthGainInPercent;

			public Cyrotor.FixedPoint GrowthNet;

			public Cyrotor.FixedPoint GrowthStockInPercent;

			public bool[] HasAvailableUnitPerSpawnType;

			public int IndexOfAbsorbAdjacentCityInfo(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return default(int);
		}

			public int IndexOfAdjacentSettlement(object arg0)
		{
			return default(int);
		}

			public int IndexOfAttachAdjacentTerritoryInfo(ulong arg0)
		{
			return default(int);
		}

			public int IndexOfAvailableConstruction(Cyrotor.StaticString arg0)
		{
			return default(int);
		}

			public int IndexOfCurrentConstructionInfo(object arg0)
		{
			return default(int);
		}

			public int IndexOfCurrentConstructionInfoAt(int arg0)
		{
			return default(int);
		}

			public int IndustryWorkplaceGainPerPopulation;

			public int IndustryWorkplaceNumberOfSlots;

			public bool IsAnyExtractorPositionAvailable;

			public bool IsCapital;

			public bool IsOwnedByMinorFaction()
			{
				GameSnapshot.Data game = Snapshots.GameSnapshot.PresentationData;
				return this.EmpireIndex >= game.NumberOfMajorEmpires && game.EmpireInfo != null && this.EmpireIndex < game.EmpireInfo.Length - 1;
			}

			public Cyrotor.Mercury.Interop.LastConstructionInfo LastConstructionInfo;

			public Cyrotor.FixedPoint MaximumConstructionQueueResourceStock;

			public Cyrotor.FixedPoint MoneyNet;

			public int MoneyWorkplaceGainPerPopulation;

			public int MoneyWorkplaceNumberOfSlots;

			public Cyrotor.Mercury.Data.Simulation.SettlementImprovementDefinition[] MostAdvancedBuiltImprovements;

			public float NumberOfTerritoriesConvertedToOwnerStateReligion;

			public Cyrotor.FixedPoint OwnerStateCultureOutput;

			public Cyrotor.FixedPoint OwnerStateReligionFollowersInRegion;

			public int Population;

			public int PopulationAssignedToFood;

			public int PopulationAssignedToIndustry;

			public int PopulationAssignedToMoney;

			public int PopulationAssignedToScience;

			public Cyrotor.StaticString PopulationAssignmentPolicyDefinitionName;

			public int PopulationLimit;

			public System.Array PriorityOrderedWorkplaces;

			public Cyrotor.FixedPoint ProductionNet;

			public Cyrotor.StaticString PublicOrderEffectDefinitionName;

			public Cyrotor.FixedPoint PublicOrderNetInPercent;

			public Cyrotor.FixedPoint PublicOrderStockInPercent;

			public Cyrotor.FixedPoint PublicOrderTargetInPercent;

			public Cyrotor.FixedPoint RemainingConstructionQueueResourceStock;

			public Cyrotor.Mercury.Interop.SettlementResourceInfo[] ResourceInfo;

			public Cyrotor.FixedPoint ScienceNet;

			public int ScienceWorkplaceGainPerPopulation;

			public int ScienceWorkplaceNumberOfSlots;

			public Cyrotor.Mercury.Interop.SettlementActionInfo[] SettlementActionInfos;

			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;

			public Cyrotor.Mercury.Data.Simulation.SettlementStatuses SettlementStatus;

			public Cyrotor.Mercury.Interop.EntityStatusSummary StatusSummary;

			public Cyrotor.FixedPoint TerritoryCount;

			public float TotalReligionFollowersInRegion;

			public int[] UnitSpawnCountPerType;

			public Cyrotor.Mercury.Interop.SettlementCursorSnapshot.SpawnInfoCollection UnitSpawnInfos;

			public Cyrotor.Mercury.WorldPosition WorldPosition;
		}

		public new Cyrotor.Mercury.Interop.SettlementCursorSnapshot.Data PresentationData = new Cyrotor.Mercury.Interop.SettlementCursorSnapshot.Data();

		public new void SetPresentationData(Cyrotor.Mercury.Interop.SettlementCursorSnapshot.Data data)
		{
			this.PresentationData = data;
			base.SetPresentationData(data);
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			this.Start();
		}
	}
}
