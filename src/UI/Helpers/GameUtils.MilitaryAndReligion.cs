using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using UnityEngine;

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
				return uiMapper.GetImage(DataUtils.ImageSize.Picto);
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
