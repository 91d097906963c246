using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using UnityEngine;
using System.Collections.Generic;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		private MilitaryForceHelper militaryForce;

		private ReligionHelper religion;

		/// <summary>
		/// Army, squadron and unit helpers.
		/// </summary>
		public MilitaryForceHelper MilitaryForce
		{
			get
			{
				return this.militaryForce ?? (this.militaryForce = new MilitaryForceHelper(this));
			}
		}

		/// <summary>
		/// Religion helpers.
		/// </summary>
		public ReligionHelper Religion
		{
			get
			{
				return this.religion ?? (this.religion = new ReligionHelper(this));
			}
		}

		/// <summary>
		/// Army, squadron and unit helpers of the UI.
		/// </summary>
		public partial class MilitaryForceHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public MilitaryForceHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// A unit definition by name, or null.
			/// </summary>
			public UnitDefinition GetUnitDefinition(StaticString unitDefinitionName)
			{
				return this.gameUtils.GetConstructibleDefinition(unitDefinitionName) as UnitDefinition;
			}

			/// <summary>
			/// Whether the money upkeep of an empire's units is shown: only major empires pay it.
			/// </summary>
			public bool ShouldShowMoneyUpkeep(int empireIndex)
			{
				return this.gameUtils.IsMajorEmpire(empireIndex);
			}

			/// <summary>
			/// The icon of an army: the animal icon for animals, the icon of its empire otherwise.
			/// </summary>
			public UITexture GetArmyIcon(int empireIndex, ArmyFlags armyFlags)
			{
				UITexture animalIcon = this.GetAnimalIcon(armyFlags);
				if (!animalIcon.Equals(UITexture.None))
				{
					return animalIcon;
				}
				return this.gameUtils.GetEmpireIcon(empireIndex, armyFlags, false, true);
			}

			/// <summary>
			/// The icon of an animal army (peaceful or violent), or the empty texture.
			/// </summary>
			public UITexture GetAnimalIcon(ArmyFlags armyFlags)
			{
				UIMapper uiMapper = null;
				if ((armyFlags & ArmyFlags.Violent) != 0)
				{
					uiMapper = this.gameUtils.dependencies.DataUtils.AnimalUIMappers.GetAnimalUIMapper(ArmyFlags.Violent);
				}
				else if ((armyFlags & ArmyFlags.Peaceful) != 0)
				{
					uiMapper = this.gameUtils.dependencies.DataUtils.AnimalUIMappers.GetAnimalUIMapper(ArmyFlags.Peaceful);
				}
				return uiMapper != null ? uiMapper.GetImage(DataUtils.ImageSize.Picto) : UITexture.None;
			}

			/// <summary>
			/// The name of a battle: the name of the territory where it is fought, siege or not.
			/// </summary>
			public string GetLocalizedBattleName(int territoryIndex, int settlementIndex, bool isSiege, bool isEncampment)
			{
				return this.gameUtils.GetTerritoryName(territoryIndex, EmpireColor.None);
			}

			/// <summary>
			/// The icon of a target of a bombardment: the army icon for an army, the image of the
			/// constructible (district or unit) when one is named, else the icon of the target type.
			/// </summary>
			public UITexture GetBombardTargetEntityTypeIcon(int empireIndex, BombardTargetEntityType bombardTargetEntityType, StaticString definitionName, ArmyFlags armyFlags)
			{
				if (bombardTargetEntityType == BombardTargetEntityType.Army)
				{
					return this.GetArmyIcon(empireIndex, armyFlags);
				}
				if (!StaticString.IsNullOrEmpty(definitionName))
				{
					return this.gameUtils.dependencies.DataUtils.GetImage(definitionName, DataUtils.ImageSize.Picto);
				}
				return this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(bombardTargetEntityType).GetImage(DataUtils.ImageSize.Picto);
			}

			/// <summary>
			/// A health ratio (0 to 1) written as a percentage.
			/// </summary>
			public string GetFormattedHealthRatio(FixedPoint healthRatio, bool withSign = false)
			{
				return this.gameUtils.dependencies.FormatUtils.FormatAmount((float)healthRatio * 100f, false, Rounding.Round, withSign) + "%";
			}
		}

		/// <summary>
		/// Religion helpers of the UI. A religion takes the colours and the icon of the empire that
		/// leads it.
		/// </summary>
		public partial class ReligionHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public ReligionHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The colour of a religion: the colour asked of its leading empire.
			/// </summary>
			public Color FindColor<TTenetInfos>(ref ReligionInfo religionInfo, ref TTenetInfos tenetInfos, EmpireColor empireColor = EmpireColor.Primary)
			{
				return this.gameUtils.GetEmpireColor(religionInfo.LeaderEmpireIndex, empireColor);
			}

			/// <summary>
			/// The colour of the religion of that index; white for an unknown religion.
			/// </summary>
			public Color FindColor(int religionIndex, EmpireColor empireColor = EmpireColor.Primary)
			{
				if (!ReligionHelper.IsValidReligionIndex(religionIndex))
				{
					return Color.white;
				}
				return this.gameUtils.GetEmpireColor(Snapshots.ReligionSnapshot.PresentationData.ReligionInfo[religionIndex].LeaderEmpireIndex, empireColor);
			}

			/// <summary>
			/// The primary colour of the religion of that index.
			/// </summary>
			public Color FindPrimaryColor(int religionIndex)
			{
				return this.FindColor(religionIndex, EmpireColor.Primary);
			}

			/// <summary>
			/// The secondary colour of the religion of that index.
			/// </summary>
			public Color FindSecondaryColor(int religionIndex)
			{
				return this.FindColor(religionIndex, EmpireColor.Secondary);
			}

			/// <summary>
			/// The tertiary colour of the religion of that index.
			/// </summary>
			public Color FindTertiaryColor(int religionIndex)
			{
				return this.FindColor(religionIndex, EmpireColor.Tertiary);
			}

			/// <summary>
			/// The icon of a religion: the icon of its leading empire.
			/// </summary>
			public UITexture FindPicto(ref ReligionInfo religionInfo)
			{
				return this.gameUtils.GetEmpireIcon(religionInfo.LeaderEmpireIndex, ArmyFlags.None, false, true);
			}

			/// <summary>
			/// The icon of the religion of that index, or the empty texture.
			/// </summary>
			public UITexture FindPicto(int religionIndex)
			{
				if (!ReligionHelper.IsValidReligionIndex(religionIndex))
				{
					return UITexture.None;
				}
				return this.FindPicto(ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo[religionIndex]);
			}

			/// <summary>
			/// The large image of a religion: the image of its leading empire.
			/// </summary>
			public UITexture FindImage(ref ReligionInfo religionInfo)
			{
				return this.gameUtils.GetEmpireIcon(religionInfo.LeaderEmpireIndex, ArmyFlags.None, false, false);
			}

			/// <summary>
			/// The name of the religion of that index, in the colour asked (none leaves it
			/// uncoloured); an error text for an unknown religion.
			/// </summary>
			public string LocalizeReligionName(int religionIndex, EmpireColor empireColor = EmpireColor.None)
			{
				if (!ReligionHelper.IsValidReligionIndex(religionIndex))
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Religion " + religionIndex);
				}
				ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo[religionIndex];
				string name = religionInfo.Name.ToString();
				if (empireColor == EmpireColor.None)
				{
					return name;
				}
				return this.gameUtils.dependencies.TextUtils.ColorizeText(name, this.gameUtils.GetEmpireColor(religionInfo.LeaderEmpireIndex, empireColor));
			}

			/// <summary>
			/// Finds a tenet definition by name.
			/// </summary>
			public bool TryGetTenetDefinition(StaticString tenetDefinitionName, out TenetDefinition tenetDefinition)
			{
				return this.gameUtils.TryGetDefinition(tenetDefinitionName, out tenetDefinition);
			}

			/// <summary>
			/// The localized description of a tenet, from the UI mapper given or else from the
			/// tenet's own UI mapper.
			/// </summary>
			public string GetTenetDescription(ref TenetInfo tenetInfo, UIMapper uiMapper = null)
			{
				UIMapper mapper = uiMapper ?? this.gameUtils.dependencies.DataUtils.GetUIMapper(tenetInfo.TenetDefinitionName);
				if (mapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper '" + tenetInfo.TenetDefinitionName + "'");
				}
				return this.gameUtils.dependencies.TextUtils.Localize(mapper.Description, true);
			}

			private static bool IsValidReligionIndex(int religionIndex)
			{
				object religionInfos = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo;
				return religionInfos != null && religionIndex >= 0 && religionIndex < Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Length;
			}
		}
	}
}

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		public partial class MilitaryForceHelper
		{
			/// <summary>
			/// The time given to the current state of a battle: confirmation, deployment or a
			/// contender's round; 0 for the other states, which have no timer.
			/// </summary>
			public int GetBattleMaximumTimerDuration(BattleReport battleReport)
			{
				switch (battleReport.SimulationBattleState)
				{
					case BattleState.Confirmation:
						return battleReport.ConfirmationTime;
					case BattleState.BattleDeployment:
						return battleReport.DeploymentTime;
					case BattleState.BattleContenderRound:
						return battleReport.ContenderRoundTime;
				}
				return 0;
			}

			/// <summary>
			/// The leader empire of the attacker or defender group of a battle aftermath; -1, with an
			/// error logged, for any other role.
			/// </summary>
			public int GetRoleLeaderEmpireIndex(ref BattleAftermathInfo aftermathInfo, BattleGroupRoleType roleType)
			{
				switch (roleType)
				{
					case BattleGroupRoleType.Attacker:
						return aftermathInfo.Attacker.LeaderEmpireIndex;
					case BattleGroupRoleType.Defender:
						return aftermathInfo.Defender.LeaderEmpireIndex;
				}
				Diagnostics.LogError($"Invalid Role {roleType}");
				return -1;
			}

			/// <summary>
			/// The icon of the leader empire of a battle aftermath side; any role other than Attacker
			/// falls through to the defender.
			/// </summary>
			public UITexture GetRoleMainIcon(ref BattleAftermathInfo aftermathInfo, BattleGroupRoleType roleType)
			{
				int empireIndex = (roleType == BattleGroupRoleType.Attacker) ? aftermathInfo.Attacker.LeaderEmpireIndex : aftermathInfo.Defender.LeaderEmpireIndex;
				return this.gameUtils.GetEmpireIcon(empireIndex);
			}

			/// <summary>
			/// What an army is doing: a battle, a lock or the sea first, then its action, its
			/// automation and its rest, moving when it has somewhere to go.
			/// </summary>
			public UIArmyStates GetUIArmyState(ref ArmyInfo armyInfo)
			{
				if (armyInfo.IsEngagedInBattle || armyInfo.IsLockedByBattle)
				{
					return UIArmyStates.InBattle;
				}
				if (armyInfo.IsLostAtSea)
				{
					return UIArmyStates.LostAtSea;
				}
				if (armyInfo.IsLocked)
				{
					return UIArmyStates.Locked;
				}
				if (armyInfo.ArmyState == ArmyState.CuttingForest)
				{
					return UIArmyStates.CuttingForest;
				}
				if (armyInfo.AutoExplore)
				{
					return UIArmyStates.AutoExploring;
				}
				UIArmyStates restState;
				if (MilitaryForceHelper.TryGetRestState(armyInfo.AwakeState, out restState))
				{
					return restState;
				}
				return armyInfo.HasGoToAction ? UIArmyStates.Moving : UIArmyStates.Idle;
			}

			/// <summary>
			/// What the army under the cursor is doing.
			/// </summary>
			public UIArmyStates GetUIArmyState(ArmyCursorSnapshot.Data armyData)
			{
				if (armyData.IsLocked)
				{
					return UIArmyStates.Locked;
				}
				UIArmyStates restState;
				return MilitaryForceHelper.TryGetRestState(armyData.AwakeState, out restState) ? restState : UIArmyStates.Idle;
			}

			/// <summary>
			/// What a squadron is doing: a battle or a lock first, then its action and its rest.
			/// </summary>
			public UISquadronStates GetUISquadronState(ref SquadronInfo squadronInfo)
			{
				if (squadronInfo.IsLockedByBattle)
				{
					return UISquadronStates.InBattle;
				}
				if (squadronInfo.IsLockedByAirStrike)
				{
					return UISquadronStates.Locked;
				}
				if (squadronInfo.IsInAction)
				{
					return UISquadronStates.InAction;
				}
				UIArmyStates restState;
				if (MilitaryForceHelper.TryGetRestState(squadronInfo.AwakeState, out restState))
				{
					return (restState == UIArmyStates.Healing) ? UISquadronStates.Healing : UISquadronStates.Sleeping;
				}
				return UISquadronStates.Idle;
			}

			/// <summary>
			/// What the squadron under the cursor is doing, read from the squadron of the game
			/// snapshot that it shows.
			/// </summary>
			public UISquadronStates GetUISquadronState(SquadronCursorSnapshot.Data squadronData)
			{
				int squadronIndex = squadronData.SquadronInfoIndex;
				if (squadronIndex < 0 || squadronIndex >= Snapshots.GameSnapshot.PresentationData.SquadronInfo.Length)
				{
					return UISquadronStates.Idle;
				}
				return this.GetUISquadronState(ref Snapshots.GameSnapshot.PresentationData.SquadronInfo.Data[squadronIndex]);
			}

			/// <summary>
			/// Whether an army waits for orders (the idle armies that the UI cycles through): an
			/// awake army of the local empire, free, idle, with nowhere to go and movement left.
			/// </summary>
			public bool IsEligibleToIdleSelection(ref ArmyInfo armyInfo)
			{
				return armyInfo.PoolAllocationIndex >= 0 && armyInfo.EmpireIndex == this.gameUtils.GetCurrentEmpireInfo().EmpireIndex && armyInfo.AwakeState == AwakeState.Awake && armyInfo.ArmyState == ArmyState.Idle && !armyInfo.IsLocked && !armyInfo.IsLockedByBattle && !armyInfo.IsEngagedInBattle && !armyInfo.HasGoToAction && !armyInfo.AutoExplore && armyInfo.MovementRatio > FixedPoint.Zero;
			}

			/// <summary>
			/// The UI mapper of a stripe of power (by index), or null.
			/// </summary>
			public UIMapper GetStripePowerUIMapper(int stripeIndex)
			{
				return this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper((StripesPower)stripeIndex);
			}

			/// <summary>
			/// The stripe of power of a combat strength: the last limit of the local empire's
			/// stripes that the strength reaches.
			/// </summary>
			public StripesPower ComputeStripesPower(FixedPoint combatStrength)
			{
				int[] stripeLimits = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.CurrentArmyStripLimits;
				int stripeIndex = 0;
				if (stripeLimits != null)
				{
					for (int i = 1; i < stripeLimits.Length; i++)
					{
						if (combatStrength >= stripeLimits[i])
						{
							stripeIndex = i;
						}
					}
				}
				return (StripesPower)stripeIndex;
			}

			/// <summary>
			/// The side of a battle that an aftermath shows on the left: the side of the local
			/// empire when it fought, the attacker otherwise.
			/// </summary>
			public BattleGroupRoleType GetLeftSideRole(ref BattleAftermathInfo aftermathInfo)
			{
				if (!aftermathInfo.Attacker.IsLocalEmpireContainedInThisGroup() && aftermathInfo.Defender.IsLocalEmpireContainedInThisGroup())
				{
					return BattleGroupRoleType.Defender;
				}
				return BattleGroupRoleType.Attacker;
			}

			/// <summary>
			/// The side of a battle that an aftermath shows on the right: the other side than the
			/// left one.
			/// </summary>
			public BattleGroupRoleType GetRightSideRole(ref BattleAftermathInfo aftermathInfo)
			{
				return (this.GetLeftSideRole(ref aftermathInfo) == BattleGroupRoleType.Attacker) ? BattleGroupRoleType.Defender : BattleGroupRoleType.Attacker;
			}

			/// <summary>
			/// The armies and squadrons out of the battle that may support an empire in it.
			/// </summary>
			public int GetNumberOfExternalSupportMilitaryForces(int empireIndex)
			{
				BattleExternalSupportSnapshot.Data presentationData = Snapshots.BattleExternalSupportSnapshot.PresentationData;
				if (presentationData == null)
				{
					return 0;
				}
				return MilitaryForceHelper.CountExternalSupports(presentationData.ArmySupports, presentationData.ArmySupportCount, empireIndex) + MilitaryForceHelper.CountExternalSupports(presentationData.AirSupports, presentationData.AirSupportCount, empireIndex);
			}

			private static int CountExternalSupports(BattleExternalSupport[] externalSupports, int count, int empireIndex)
			{
				int number = 0;
				if (externalSupports == null)
				{
					return number;
				}
				for (int i = 0; i < count && i < externalSupports.Length; i++)
				{
					if (externalSupports[i].IsValidForEmpire(empireIndex))
					{
						number++;
					}
				}
				return number;
			}

			/// <summary>
			/// Whether animals fight in a side of a battle: a contender is the lesser empire, that
			/// holds the animals.
			/// </summary>
			public bool AnyAnimal(ref BattleGroupAftermathInfo battleGroupAftermathInfo)
			{
				BattleContenderAftermathInfo[] contenders = battleGroupAftermathInfo.BattleContenderAftermathInfos;
				if (contenders == null)
				{
					return false;
				}
				for (int i = 0; i < contenders.Length; i++)
				{
					if (this.gameUtils.IsLesserEmpire(contenders[i].EmpireIndex))
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// The upgrade that every unit given would take, or the empty name when they differ or
			/// none can be upgraded.
			/// </summary>
			public StaticString GetSameUpgradeDefinitionNameFromUnits(ListOfStruct<UnitInfo> unitInfos)
			{
				StaticString upgradeDefinitionName = StaticString.Empty;
				for (int i = 0; i < unitInfos.Length; i++)
				{
					StaticString unitUpgrade = unitInfos.Data[i].UpgradeDefinition;
					if (StaticString.IsNullOrEmpty(unitUpgrade))
					{
						continue;
					}
					if (StaticString.IsNullOrEmpty(upgradeDefinitionName))
					{
						upgradeDefinitionName = unitUpgrade;
					}
					else if (upgradeDefinitionName != unitUpgrade)
					{
						return StaticString.Empty;
					}
				}
				return upgradeDefinitionName;
			}

			/// <summary>
			/// Of the units given, those that a heal would heal (hurt ones), the strategic
			/// resources they lack, and the total money cost; marks the lack of money.
			/// </summary>
			public void ComputeArmyHealActionInfos(int empireIndex, ListOfStruct<UnitInfo> unitInfos, ref List<SimulationEntityGUID> healableUnits, ref ListOfStruct<ResourceAccessInfo> missingStrategicResources, ref ArmyActionFailureFlags failureFlags, ref FixedPoint cost)
			{
				this.ComputeHealActionInfos(empireIndex, unitInfos, healableUnits, ref missingStrategicResources, ref cost);
				if (!this.CanAfford(empireIndex, cost))
				{
					failureFlags.FirstFailureFlags |= ArmyActionFailureFlags_Part1.NotEnoughMoney;
				}
			}

			/// <summary>
			/// Of the units given, those that an upgrade would upgrade (with their upgrade), the
			/// strategic resources they lack, and the total money cost; marks the lack of money.
			/// </summary>
			public void ComputeArmyUpgradeActionInfos(int empireIndex, ListOfStruct<UnitInfo> unitInfos, ref List<KeyValuePair<SimulationEntityGUID, StaticString>> upgradableUnits, ref ListOfStruct<ResourceAccessInfo> missingStrategicResources, ref ArmyActionFailureFlags failureFlags, ref FixedPoint cost)
			{
				this.ComputeUpgradeActionInfos(empireIndex, unitInfos, upgradableUnits, ref missingStrategicResources, ref cost);
				if (!this.CanAfford(empireIndex, cost))
				{
					failureFlags.FirstFailureFlags |= ArmyActionFailureFlags_Part1.NotEnoughMoney;
				}
			}

			/// <summary>
			/// Of the units of a squadron given, those that a heal would heal, the strategic
			/// resources they lack, and the total money cost; marks the lack of money.
			/// </summary>
			public void ComputeSquadronHealActionInfos(int empireIndex, ListOfStruct<UnitInfo> unitInfos, ref List<SimulationEntityGUID> healableUnits, ref ListOfStruct<ResourceAccessInfo> missingStrategicResources, ref SquadronActionFailureFlags failureFlags, ref FixedPoint cost)
			{
				this.ComputeHealActionInfos(empireIndex, unitInfos, healableUnits, ref missingStrategicResources, ref cost);
				if (!this.CanAfford(empireIndex, cost))
				{
					failureFlags |= SquadronActionFailureFlags.NotEnoughMoney;
				}
			}

			/// <summary>
			/// Of the units of a squadron given, those that an upgrade would upgrade, the strategic
			/// resources they lack, and the total money cost; marks the lack of money.
			/// </summary>
			public void ComputeSquadronUpgradeActionInfos(int empireIndex, ListOfStruct<UnitInfo> unitInfos, ref List<KeyValuePair<SimulationEntityGUID, StaticString>> upgradableUnits, ref ListOfStruct<ResourceAccessInfo> missingStrategicResources, ref SquadronActionFailureFlags failureFlags, ref FixedPoint cost)
			{
				this.ComputeUpgradeActionInfos(empireIndex, unitInfos, upgradableUnits, ref missingStrategicResources, ref cost);
				if (!this.CanAfford(empireIndex, cost))
				{
					failureFlags |= SquadronActionFailureFlags.NotEnoughMoney;
				}
			}

			/// <summary>
			/// Adds to the list the bombardment aftermaths of a stack that concern an empire.
			/// </summary>
			public void FillBombardmentsAftermathInfosForSpecificEmpire(int bombardmentAftermathStackIndex, int empireIndex, ref ListOfStruct<BombardmentAftermathInfo> bombardmentAftermathInfos)
			{
				bombardmentAftermathInfos.Clear();
				ref BombardmentAftermathStack stack = ref Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack.Data[bombardmentAftermathStackIndex];
				for (int i = 0; i < stack.AftermathAllocationIndexCount; i++)
				{
					ref BombardmentAftermathInfo aftermathInfo = ref Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathInfo.Data[stack.AftermathAllocationIndexes[i]];
					if (aftermathInfo.IsEmpireConcerned(empireIndex))
					{
						bombardmentAftermathInfos.Add(aftermathInfo);
					}
				}
			}

			private void ComputeHealActionInfos(int empireIndex, ListOfStruct<UnitInfo> unitInfos, List<SimulationEntityGUID> healableUnits, ref ListOfStruct<ResourceAccessInfo> missingStrategicResources, ref FixedPoint cost)
			{
				healableUnits.Clear();
				missingStrategicResources.Clear();
				cost = FixedPoint.Zero;
				for (int i = 0; i < unitInfos.Length; i++)
				{
					ref UnitInfo unitInfo = ref unitInfos.Data[i];
					if (unitInfo.HealthRatio >= FixedPoint.One)
					{
						continue;
					}
					healableUnits.Add(unitInfo.SimulationEntityGUID);
					cost += unitInfo.HealCost;
				}
			}

			private void ComputeUpgradeActionInfos(int empireIndex, ListOfStruct<UnitInfo> unitInfos, List<KeyValuePair<SimulationEntityGUID, StaticString>> upgradableUnits, ref ListOfStruct<ResourceAccessInfo> missingStrategicResources, ref FixedPoint cost)
			{
				upgradableUnits.Clear();
				missingStrategicResources.Clear();
				cost = FixedPoint.Zero;
				for (int i = 0; i < unitInfos.Length; i++)
				{
					ref UnitInfo unitInfo = ref unitInfos.Data[i];
					if (StaticString.IsNullOrEmpty(unitInfo.UpgradeDefinition))
					{
						continue;
					}
					upgradableUnits.Add(new KeyValuePair<SimulationEntityGUID, StaticString>(unitInfo.SimulationEntityGUID, unitInfo.UpgradeDefinition));
					cost += unitInfo.UpgradeCost;
					this.gameUtils.Resources.GetMissingStrategicResources(empireIndex, unitInfo.UpgradeResourceAccessInfo, ref missingStrategicResources);
				}
			}

			private bool CanAfford(int empireIndex, FixedPoint cost)
			{
				if (cost <= FixedPoint.Zero || empireIndex < 0 || empireIndex >= GameUtils.EmpireCount())
				{
					return true;
				}
				return Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].MoneyStock >= cost;
			}

			private static bool TryGetRestState(AwakeState awakeState, out UIArmyStates restState)
			{
				switch (awakeState)
				{
				case AwakeState.Asleep:
				case AwakeState.Sleep:
				case AwakeState.Sentry:
				case AwakeState.Rest:
				case AwakeState.SkipOneTurn:
					restState = UIArmyStates.Sleeping;
					return true;
				case AwakeState.SleepUntilHealed:
					restState = UIArmyStates.Healing;
					return true;
				case AwakeState.Defending:
					restState = UIArmyStates.Defending;
					return true;
				default:
					restState = UIArmyStates.Idle;
					return false;
				}
			}
		}
	}
}
