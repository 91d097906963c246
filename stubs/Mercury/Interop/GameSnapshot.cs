// Stand-in for the game's interop type GameSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class GameSnapshot : Snapshot<GameSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ArmyGoToActionInfo> ArmyGoToActionInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ArmyInfo> ArmyInfo;

			public Cyrotor.Mercury.Interop.ArmyMissionInfo ArmyMissionInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ArmyPathNode> ArmyPathNode;

			public Cyrotor.Mercury.Interop.ArmyReleaseInfo[] ArmyReleaseInfo;

			public Cyrotor.Mercury.Data.CameraSequenceScopeType CameraSequenceScope;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.CollectibleInfo> CollectibleInfo;

			public int CurrentTurn;

			public Cyrotor.Mercury.Interop.DioceseInfo DioceseInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.DistrictInfo> DistrictInfo;

			public Cyrotor.Mercury.Interop.EmpireInfo[] EmpireInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.EmpireWideConstructionInfo> EmpireWideConstructionInfo;

			public int EndingEraIndex;

			public Cyrotor.Mercury.Interop.GameSnapshot.Data.ExtendedCollectibleInfo[] ExtendedInfoPerCollectibleInfoIndex;

			public Cyrotor.StaticString GameSpeedDefinitionName;

			public int GetCollectibleIndexAt(int arg0)
		{
			return this.CollectibleInfo == null ? -1 : Array.FindIndex(this.CollectibleInfo.Data, 0, this.CollectibleInfo.Length, info => info.TileIndex == arg0);
		}

			public int GetDistrictIndex(ulong arg0)
		{
			return default(int);
		}

			public int GetDistrictIndexAt(int arg0)
		{
			return this.DistrictInfo == null ? -1 : Array.FindIndex(this.DistrictInfo.Data, 0, this.DistrictInfo.Length, info => info.TileIndex == arg0);
		}

			public int GetIndexForArmy(object arg0)
		{
			return default(int);
		}

			public int GetIndexForArmyAt(int arg0)
		{
			return default(int);
		}

			public int GetIndexForDiocese(int arg0, Cyrotor.Mercury.Simulation.SimulationEntityGUID arg1)
		{
			return default(int);
		}

			public int GetIndexForSettlement(ulong arg0)
		{
			return -1;
		}

			public int GetIndexForSquadronAt(int arg0)
		{
			return default(int);
		}

			public int GetNarrativeEventIndexFor(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return default(int);
		}

			public int GetSettlementIndexAt(int arg0)
		{
			return this.SettlementInfo == null ? -1 : Array.FindIndex(this.SettlementInfo.Data, 0, this.SettlementInfo.Length, info => info.TileIndex == arg0);
		}

			public int GetTerritoryIndexFor(object arg0)
		{
			return default(int);
		}

			public int GetTerritoryIndexForSettlement(ulong arg0)
		{
			return default(int);
		}

			public int GlobalEraIndex;

			public int IndexOfEmpireWideConstructionAt(int arg0)
		{
			return default(int);
		}

			public int IndexOfNaturalWonderInfo(Cyrotor.StaticString arg0)
		{
			return default(int);
		}

			public bool IsGameplayFogOfWarEnabled;

			public bool IsPresentationFogOfWarEnabled;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.LandmarkInfo> LandmarkInfo;

			public Cyrotor.Mercury.Interop.LocalEmpireInfo LocalEmpireInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.MercenaryInfo> MercenaryInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.NarrativeEventInfo> NarrativeEventInfo;

			public Cyrotor.Mercury.Interop.NationalProjectInfo NationalProjectInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.NaturalWonderInfo> NaturalWonderInfo;

			public int NumberOfMajorEmpires;

			public int NumberOfMinorEmpires;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.RansackInfo> RansackInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.ReligionInfo> ReligionInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.SettlementInfo> SettlementInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.SiegeInfo> SiegeInfo;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.SquadronInfo> SquadronInfo;

			public Cyrotor.Mercury.Interop.SquadronUnitInfo[] SquadronUnitInfo;

			public int StartingEraIndex;

			public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.TerritoryInfo> TerritoryInfo;

			public Cyrotor.StaticString TimelineDefinitionName;

			public bool TryGetFirstSettlementIndexForMinorFaction(int arg0, out int arg1)
		{
			arg1 = default(int);
			return default(bool);
		}

			public bool TryGetIndexForArmy(object arg0, out int arg1)
		{
			arg1 = default(int);
			return default(bool);
		}

			public bool TryGetIndexForArmyRelease(ulong arg0, ref int arg1)
		{
			return default(bool);
		}

			public bool TryGetIndexForSettlement(ulong arg0, out int arg1)
		{
			arg1 = default(int);
			return default(bool);
		}

			public bool TryGetIndexForSquadron(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0, out int arg1)
		{
			arg1 = default(int);
			return default(bool);
		}

			public Cyrotor.Mercury.Interop.VisibilityInfo VisibilityInfo;
		}

		public static class CameraSequenceScope
		{
			public const Cyrotor.Mercury.Data.CameraSequenceScopeType None = Cyrotor.Mercury.Data.CameraSequenceScopeType.None;

			public const Cyrotor.Mercury.Data.CameraSequenceScopeType IgnoreFogOfWar = Cyrotor.Mercury.Data.CameraSequenceScopeType.IgnoreFogOfWar;
		}


		public void SetFogOfWarEnabled(object arg0)
		{
		}
	}
}
