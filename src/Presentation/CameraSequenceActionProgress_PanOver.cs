/*
 * Pans the presentation camera across a tile chosen from the local empire's snapshot data, as one
 * step of a camera sequence. On start it picks a focus tile according to the action's Focus kind
 * and converts it to a Unity world position. It then computes two camera positions at the action's
 * zoom level, one for each on-screen focus position, moves the camera to the focus and starts a
 * timed translation between the two. Each update may request a fade from black and a fade to
 * black, each at most once, gated by Progress. When a focus lookup finds nothing, a random claimed
 * territory is used instead, seeded by the current turn plus a static counter shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;

namespace Cyrotor.Mercury.Presentation
{
	public class CameraSequenceActionProgress_PanOver : CameraSequenceActionProgress<CameraSequenceAction_PanOver>
	{
		/// <summary>
		/// Compared against a national project definition's Family to recognise space race project
		/// districts in GetSpaceRaceProjectSite.
		/// </summary>
		private static readonly StaticString SpaceRaceFamilyName = new StaticString("NationalProjectFamily_SpaceRace");
		/// <summary>
		/// Assigned in OnActionStart and read in OnActionUpdate, so the start callback has to run
		/// before any update.
		/// </summary>
		private IUIService uiService;
		
		/// <summary>
		/// Latch flags that limit each fade request to one per instance; nothing in this class
		/// resets them.
		/// </summary>
		private bool hasAskedForFadeFromBlack;
		private bool hasAskedForFadeToBlack;
		/// <summary>
		/// Static, so it is shared by all instances, and GetRandomClaimedTerritory replaces it with
		/// a new list on every call.
		/// </summary>
		private static List<int> claimedTerritoryPosition;
		/// <summary>
		/// Static counter added to the current turn to form random seeds, and incremented after
		/// each random pick so that repeated picks in the same turn get different seeds. Example:
		/// turn 10 with counter 3 gives seed 13, and the counter becomes 4.
		/// </summary>
		private static int randomCounter = 0;
		/// <summary>
		/// Fetched lazily the first time GetSpaceRaceProjectSite runs, then reused by later calls
		/// on the same instance.
		/// </summary>
		private IDatabase<ConstructibleDefinition> constructibleDatabase;

		/// <summary>
		/// Resolves all three positions before moving the camera, so both the focus and the
		/// translation use the same focus tile.
		/// </summary>
		protected override unsafe void OnActionStart()
		{
			Vector3 focusPosition;
			Vector3 startCameraPosition;
			Vector3 endCameraPosition;
			this.GetPanPositions(out focusPosition, out startCameraPosition, out endCameraPosition);

			Presentation.PresentationCameraController.FocusCameraAt(focusPosition, this.action.StartFocusPositionInScreen, this.action.ZoomLevel, 0);
			Presentation.PresentationCameraController.StartCameraSequenceTranslation(startCameraPosition, endCameraPosition, this.action.Duration, this.action.DampingDuration);

			this.uiService = Services.GetService<IUIService>();
		}

		protected override unsafe void OnActionUpdate()
		{
			// Example: with Duration 5 and FadeDuration 2, this holds whenever Progress is at most
			// 4. The fade length requested is half of FadeDuration.
			if (this.action.ActivateFadeFromBlack && this.action.Duration - base.Progress >= this.action.FadeDuration / 2 && !hasAskedForFadeFromBlack)
			{
				this.uiService.RequestFadeFromBlack(this.action.FadeDuration / 2);
				hasAskedForFadeFromBlack = true;
			}

			// Holds whenever Progress is at most FadeDuration. Like the fade from black, it
			// requests a fade lasting half of FadeDuration.
			if (this.action.ActivateFadeToBlack && Progress <= this.action.FadeDuration && !hasAskedForFadeToBlack)
			{
				this.uiService.RequestFadeToBlack(this.action.FadeDuration / 2);
				hasAskedForFadeToBlack = true;
			}
		}

		protected override unsafe void OnActionEnd()
		{

		}

		protected override unsafe void OnActionStop()
		{

		}

		/// <summary>
		/// Both camera positions use the same zoom and the same focus point and differ only in the
		/// screen position of the focus. The translation therefore slides the focus from
		/// StartFocusPositionInScreen to EndFocusPositionInScreen.
		/// </summary>
		private unsafe void GetPanPositions(out Vector3 focusPosition, out Vector3 startCameraPosition, out Vector3 endCameraPosition)
		{
			focusPosition = Vector4.zero;
			startCameraPosition = Vector4.zero;
			endCameraPosition = Vector4.zero;

			int focusTileIndex = -1;
			this.GetFocus(this.action.Focus, out focusTileIndex);
			focusPosition = Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(focusTileIndex, true);
			startCameraPosition = Presentation.PresentationCameraController.GetTheoricalCameraPosition(this.action.ZoomLevel, Vector3.zero, focusPosition, this.action.StartFocusPositionInScreen);
			endCameraPosition = Presentation.PresentationCameraController.GetTheoricalCameraPosition(this.action.ZoomLevel, Vector3.zero, focusPosition, this.action.EndFocusPositionInScreen);
		}

		/// <summary>
		/// Each helper leaves -1 when it finds no candidate, and the check at the end then falls
		/// back to a random territory.
		/// </summary>
		unsafe void GetFocus(CameraSequenceAction_PanOver.PanFocus focus, out int focusTileIndex)
		{
			focusTileIndex = -1;
			switch (this.action.Focus)
			{
				case CameraSequenceAction_PanOver.PanFocus.Capital:
					{
						this.GetCapitalFocus(out focusTileIndex);
						break;
					}

				case CameraSequenceAction_PanOver.PanFocus.BestCulture:
					{
						this.GetBestDistrictPerFims(out focusTileIndex, FIMSFlags.Cultural);
						break;
					}

				case CameraSequenceAction_PanOver.PanFocus.BestHappiness:
					{
						this.GetBestDistrictPerFims(out focusTileIndex, FIMSFlags.Happiness);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.BestResearch:
					{
						this.GetBestDistrictPerFims(out focusTileIndex, FIMSFlags.Research);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.BestInfluence:
					{
						this.GetBestDistrictPerFims(out focusTileIndex, FIMSFlags.Influence);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.BestGrowth:
					{
						this.GetBestDistrictPerFims(out focusTileIndex, FIMSFlags.Growth);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.LastColony:
					{
						this.GetFarthestOutpost(out focusTileIndex);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.BiggestArmy:
					{
						this.GetBiggestArmy(out focusTileIndex);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.LastWonder:
					{
						this.GetLastArtificialWonder(out focusTileIndex);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.NaturalWonder:
					{
						this.GetNaturalWonder(out focusTileIndex);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.SpaceRaceProjectSite:
					{
						this.GetSpaceRaceProjectSite(out focusTileIndex);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.LastHolySite:
					{
						this.GetLastHolySiteBuilt(out focusTileIndex);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.RivalCapital:
					{
						this.GetRivalCapital(out focusTileIndex);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.AlliedCapital:
					{
						this.GetAlliedCapital(out focusTileIndex);
						break;
					}
				case CameraSequenceAction_PanOver.PanFocus.RandomClaimedTerritory:
					{
						this.GetRandomClaimedTerritory(out focusTileIndex);
						break;
					}
				default:
					{
						// Any PanFocus value without a case here throws, so a new focus kind needs
						// its own branch.
						throw new ArgumentOutOfRangeException();
					}
			}

			// GetRandomClaimedTerritory assigns a tile whenever at least one territory exists,
			// claimed or not. The warning records which focus kind failed.
			if(focusTileIndex == -1)
			{
				this.GetRandomClaimedTerritory(out focusTileIndex);
				Diagnostics.LogWarning(string.Format("[CameraSequence_PanOver] Was not able to find the focus point for {0}", this.action.Focus));
			}
		}

		/// <summary>
		/// Considers only districts of the local empire and filters each district's raw gains down
		/// to the single flag before summing. Because the best value starts at zero and the test is
		/// &gt;=, a zero total still qualifies and a tie goes to the later district. Example:
		/// totals 3, 5, 5 select the third district. The focus stays -1 only if no local district
		/// exists or every total is negative.
		/// </summary>
		unsafe void GetBestDistrictPerFims(out int focusTileIndex, FIMSFlags flag)
		{
			focusTileIndex = -1;
			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			var districtInfo = Snapshots.GameSnapshot.PresentationData.DistrictInfo;
			var presentationData = Snapshots.PresentationFimsControllerSnapshot.PresentationData;

			FixedPoint bestFimValue = FixedPoint.Zero;
			var districtCount = districtInfo.Length;
			for (int iDistrict = 0; iDistrict < districtCount; iDistrict++)
			{
				var district = districtInfo[iDistrict];
				if (district.EmpireIndex != localEmpireIndex)
					continue;

				// Reads the gains at the same index as DistrictInfo, so the two arrays are treated
				// as parallel.
				var fimsInfo = presentationData.RawGainPerDistrict[iDistrict];
				fimsInfo.Filter(flag);
				var fimsTotal = fimsInfo.GetTotalFims();
				if (fimsTotal >= bestFimValue)
				{
					focusTileIndex = district.TileIndex;
					bestFimValue = fimsTotal;
				}
			}
		}

		/// <summary>
		/// Takes the first settlement that has a non-negative PoolAllocationIndex, belongs to the
		/// local empire and is flagged as capital, then stops scanning.
		/// </summary>
		unsafe void GetCapitalFocus(out int focusTileIndex)
		{
			focusTileIndex = -1;
			
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			var settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo;
			int settlementCount = settlementInfo.Length;
			for (int iSettlement = 0; iSettlement < settlementCount; iSettlement++)
			{
				var settlement = settlementInfo[iSettlement];
				if (settlement.PoolAllocationIndex < 0)
					continue;

				if (settlement.EmpireIndex != localEmpireIndex || settlement.IsCapital == false)
					continue;

				focusTileIndex = settlement.TileIndex;
				break;
			}
		}

		/// <summary>
		/// Looks only at local settlements that are not district-based cities and keeps the one
		/// with the largest DistanceWithCapital. Because the best distance starts at 0 and the test
		/// is strictly greater, a distance of 0 is never chosen and ties keep the earlier entry.
		/// Example: distances 2, 4, 4 select the second.
		/// </summary>
		unsafe void GetFarthestOutpost(out int focusTileIndex)
		{
			focusTileIndex = -1;

			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			var settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo;

			var bestDistanceWithCapital = 0;

			var settlementCount = settlementInfo.Length;
			for (int iSettlement = 0; iSettlement < settlementCount; iSettlement++)
			{
				var settlement = settlementInfo[iSettlement];
				if (settlement.EmpireIndex != localEmpireIndex)
					continue;

				if (settlement.SettlementStatus == SettlementStatuses.DistrictBasedCity)
					continue;

				if (settlement.DistanceWithCapital > bestDistanceWithCapital)
				{
					focusTileIndex = settlement.TileIndex;
					bestDistanceWithCapital = settlement.DistanceWithCapital;
				}
			}
		}

		/// <summary>
		/// Keeps the local army with the strictly highest CombatStrength, starting from zero. An
		/// army with zero strength is never chosen, and on a tie the earlier army wins.
		/// </summary>
		unsafe void GetBiggestArmy(out int focusTileIndex)
		{
			focusTileIndex = -1;

			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			var armyInfos = Snapshots.GameSnapshot.PresentationData.ArmyInfo;
			var countArmies = armyInfos.Length;

			var bestStrenght = FixedPoint.Zero;

			for (int iArmy = 0; iArmy < countArmies; iArmy++)
			{
				var armyInfo = armyInfos[iArmy];

				if (armyInfo.EmpireIndex != localEmpireIndex)
					continue;

				if (armyInfo.CombatStrength <= bestStrenght) 
					continue;

				bestStrenght = armyInfo.CombatStrength;
				focusTileIndex = armyInfo.TileIndex;
			}
		}

		/// <summary>
		/// Scans from the end of the array, so the highest-index wonder wins if it was claimed by,
		/// is currently held by and has been completed by the local empire.
		/// </summary>
		unsafe void GetLastArtificialWonder(out int focusTileIndex)
		{
			focusTileIndex = -1;

			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			var artificialWonderInfos = Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo;
			var wonderCount = artificialWonderInfos.Length;
			for (int iWonder = wonderCount- 1; iWonder >= 0; iWonder--)
			{
				var artificialWonderInfo = artificialWonderInfos[iWonder];

				if (artificialWonderInfo.ClaimerEmpireIndex != localEmpireIndex)
					continue;

				if (artificialWonderInfo.CurrentEmpireIndex != localEmpireIndex)
					continue;
 
				if (artificialWonderInfo.Status != ArtificialWonderStatuses.Complete)
					continue;

				focusTileIndex = artificialWonderInfo.TileIndex;
				break;
			}
		}

		/// <summary>
		/// Prefers the first natural wonder whose discovered bits overlap the local empire's
		/// exploration bits. If none overlap, it picks one at random, which may still be
		/// undiscovered. With no wonders at all, the result stays -1.
		/// </summary>
		unsafe void GetNaturalWonder(out int focusTileIndex)
		{
			focusTileIndex = -1;

			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			var explorationBits = Snapshots.GameSnapshot.PresentationData.EmpireInfo[localEmpireIndex].ExplorationBits;

			var naturalWonderInfos = Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo;

			var countWonders = naturalWonderInfos.Length;
			for (int iWonder = 0; iWonder < countWonders; iWonder++)
			{
				var wonderInfo = naturalWonderInfos[iWonder];
				if ((wonderInfo.IsDiscoveredBits & explorationBits) != 0) 
				{
					focusTileIndex = wonderInfo.CenterTileIndex;
					break;
				}
			}

			if (focusTileIndex == -1 && countWonders > 0)
			{
				var indexWonder = RandomHelper.Next(Snapshots.GameSnapshot.PresentationData.CurrentTurn + randomCounter, 0, naturalWonderInfos.Length);
				var wonderInfo = naturalWonderInfos[indexWonder];

				focusTileIndex = wonderInfo.CenterTileIndex;
				// The counter advances only on the random path, giving the next random pick in the
				// same turn a different seed.
				randomCounter++;
			}
		}

		/// <summary>
		/// Returns the first local national project district whose definition resolves to a
		/// NationalProjectDefinition in the space race family. Definitions that are missing or of
		/// another type are skipped.
		/// </summary>
		unsafe void GetSpaceRaceProjectSite(out int focusTileIndex)
		{
			focusTileIndex = -1;

			if (this.constructibleDatabase == null)
			{
				this.constructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>(false);
			}

			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			var districtInfos = Snapshots.GameSnapshot.PresentationData.DistrictInfo;
			var countDistricts = districtInfos.Length;

			for (int iDistrict = 0; iDistrict < countDistricts; iDistrict++)
			{
				var districtInfo = districtInfos[iDistrict];
				if (districtInfo.EmpireIndex != localEmpireIndex)
					continue;

				if (districtInfo.DistrictType != DistrictTypes.NationalProject)
					continue;

				NationalProjectDefinition nationalProject = this.constructibleDatabase.GetValue(districtInfo.DistrictDefinitionName) as NationalProjectDefinition;
				if ((nationalProject == null) || (nationalProject.Family != SpaceRaceFamilyName))
					continue;

				focusTileIndex = districtInfo.TileIndex;
				break;
			}
		}

		/// <summary>
		/// Walks the local empire's religion's holy-site GUIDs from the end. It skips zero GUIDs
		/// and districts owned by other empires, and assigns the focus for each site that passes
		/// both tests.
		/// </summary>
		unsafe void GetLastHolySiteBuilt(out int focusTileIndex)
		{
			focusTileIndex = -1;


			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			var localEmpire = Snapshots.GameSnapshot.PresentationData.EmpireInfo[localEmpireIndex];
			var religionInfos = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo;

			var religionInfo = religionInfos[localEmpire.ReligionIndex];
			for (int iHoly = religionInfo.HolySiteGUIDs.Length-1; iHoly >= 0; iHoly--)
			{
				var holySite = religionInfo.HolySiteGUIDs[iHoly];
				if(holySite == SimulationEntityGUID.Zero)
					continue;
				
				// Maps the holy site's GUID to a district index, which then indexes DistrictInfo
				// directly.
				var districtIndex = Snapshots.GameSnapshot.PresentationData.GetDistrictIndex(holySite);

				var districtInformation = Snapshots.GameSnapshot.PresentationData.DistrictInfo.Data[districtIndex];

				if (districtInformation.EmpireIndex != localEmpireIndex)
				{
					continue;
				}

				focusTileIndex = districtInformation.TileIndex;
			}
		}
		
		/// <summary>
		/// Uses the empire from the local empire's longest war period. If that empire is alive, its
		/// current capital is taken first. A capital GUID stored with the war period overrides it
		/// whenever that GUID still resolves to a settlement index of 0 or more. The focus stays -1
		/// when neither source gives a settlement.
		/// </summary>
		unsafe void GetRivalCapital(out int focusTileIndex)
		{
			focusTileIndex = -1;

			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			var empireStatistic = Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics[localEmpireIndex];
			
			var warPeriod = empireStatistic.LongestWarPeriod;

			var empireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[warPeriod.OtherEmpireIndex];
			var settlementIndex = -1;
			if (empireInfo.IsAlive)
			{
				settlementIndex = empireInfo.CapitalSettlementIndex;
			}

			// A stored capital is preferred, so the focus can land on the rival's capital from the
			// war even after that empire has died or moved its capital.
			if (warPeriod.OtherCapitalGUID != SimulationEntityGUID.Zero)
			{
				var storedCapitalIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(warPeriod.OtherCapitalGUID);
				if (storedCapitalIndex >= 0)
				{
					settlementIndex = storedCapitalIndex;
				}
			}

			if (settlementIndex == -1)
				return;

			var settlement = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];
			focusTileIndex = settlement.TileIndex;
		}

		/// <summary>
		/// Uses the partner from the local empire's longest alliance period and returns its current
		/// capital, but only while that empire is alive. Otherwise the focus stays -1.
		/// </summary>
		unsafe void GetAlliedCapital(out int focusTileIndex)
		{
			focusTileIndex = -1;


			var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			var empireStatistic = Snapshots.GameStatisticsSnapshot.PresentationData.EmpireStatistics[localEmpireIndex];

			var alliancePeriod = empireStatistic.LongestAlliancePeriod;

			var empireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[alliancePeriod.OtherEmpireIndex];
			if (!empireInfo.IsAlive)
			{
				return;
			}

			var settlement = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[empireInfo.CapitalSettlementIndex];
			focusTileIndex = settlement.TileIndex;
		}

		/// <summary>
		/// Collects the visual-centre tile of each claimed territory and picks one of them with the
		/// turn-plus-counter seed. When nothing is claimed, it picks from all territories instead.
		/// Example: on turn 12 with counter 0 and four claimed territories, the seed is 12 and the
		/// counter then becomes 1.
		/// </summary>
		unsafe void GetRandomClaimedTerritory(out int focusTileIndex)
		{
			var territoryInfos = Snapshots.GameSnapshot.PresentationData.TerritoryInfo;
			int countTerritories = territoryInfos.Length;
			// The claimed-territory list is static and rebuilt on every call, so it holds the
			// claims seen at that moment.
			claimedTerritoryPosition = new List<int>();
			{
				for (int iTerritory = 0; iTerritory < countTerritories; iTerritory++)
				{
					var territoryInfo = territoryInfos[iTerritory];
					if (!territoryInfo.Claimed)
						continue;

					claimedTerritoryPosition.Add(territoryInfo.VisualCenter.ToTileIndex());
				}
			}

			var seed = Snapshots.GameSnapshot.PresentationData.CurrentTurn + randomCounter;
			if (claimedTerritoryPosition.Count > 0)
			{
				var claimedTerritoryIndex = RandomHelper.Next(seed, 0, claimedTerritoryPosition.Count);
				focusTileIndex = claimedTerritoryPosition[claimedTerritoryIndex];
			}
			else
			{
				// The fallback draws from every territory, claimed or not, using the same seed.
				var territoryIndex = RandomHelper.Next(seed, 0, countTerritories);
				var territoryInfo = territoryInfos[territoryIndex];
				focusTileIndex = territoryInfo.VisualCenter.ToTileIndex();
			}
			randomCounter++;
		}
	}
}
