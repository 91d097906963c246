using System.Text;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Game helpers of the UI: reads the empires of the game snapshot (names, colours, icons,
	/// kinds) and the definitions of the databases. One instance is kept in
	/// <see cref="Utils.GameUtils"/>; the helpers of one topic (eras, religion, resources, ...) hang
	/// from it.
	/// </summary>
	public partial class GameUtils
	{
		/// <summary>
		/// Name of the UI mapper of a faction that the local empire does not know.
		/// </summary>
		public readonly StaticString FactionUnknown = new StaticString("FactionUnknown");

		/// <summary>
		/// A shared string builder: clear it before use, read it before anyone else uses it.
		/// </summary>
		public readonly StringBuilder StringBuilder = new StringBuilder();

		/// <summary>
		/// Era helpers.
		/// </summary>
		public readonly ErasHelper Eras;

		/// <summary>
		/// Era star helpers.
		/// </summary>
		public readonly EraStarsHelper EraStars;

		/// <summary>
		/// Settlement helpers.
		/// </summary>
		public readonly SettlementHelper Settlement;

		/// <summary>
		/// Resource helpers.
		/// </summary>
		public readonly ResourcesHelper Resources;

		/// <summary>
		/// Diplomacy helpers.
		/// </summary>
		public readonly DiplomacyHelper Diplomacy;

		private readonly Dependencies dependencies;

		/// <summary>
		/// The helpers that the game helper uses.
		/// </summary>
		public class Dependencies
		{
			/// <summary>
			/// Localizes the names and descriptions.
			/// </summary>
			public TextUtils TextUtils;

			/// <summary>
			/// Formats the numbers.
			/// </summary>
			public FormatUtils FormatUtils;

			/// <summary>
			/// Finds the UI mappers.
			/// </summary>
			public DataUtils DataUtils;
		}

		/// <summary>
		/// Keeps the helpers it is given and builds the topic helpers.
		/// </summary>
		public GameUtils(Dependencies dependencies)
		{
			this.dependencies = dependencies;
			this.Eras = new ErasHelper(this);
			this.EraStars = new EraStarsHelper(this);
			this.Settlement = new SettlementHelper(this);
			this.Resources = new ResourcesHelper(this);
			this.Diplomacy = new DiplomacyHelper(this);
		}

		/// <summary>
		/// The empire of the local player.
		/// </summary>
		public ref EmpireInfo GetCurrentEmpireInfo()
		{
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			return ref presentationData.EmpireInfo[presentationData.LocalEmpireInfo.EmpireIndex];
		}

		/// <summary>
		/// Whether the empire index is one of the major empires (the players).
		/// </summary>
		public bool IsMajorEmpire(int empireIndex)
		{
			return empireIndex >= 0 && empireIndex < Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
		}

		/// <summary>
		/// Whether the empire index is a minor empire (an independent people): after the major
		/// empires and not the lesser empire.
		/// </summary>
		public bool IsMinorEmpire(int empireIndex)
		{
			return empireIndex >= Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires && !this.IsLesserEmpire(empireIndex);
		}

		/// <summary>
		/// Whether the empire index is the lesser empire, the last empire of the snapshot that
		/// holds what belongs to no one.
		/// </summary>
		public bool IsLesserEmpire(int empireIndex)
		{
			int count = GameUtils.EmpireCount();
			return count > 0 && empireIndex == count - 1 && empireIndex >= Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
		}

		/// <summary>
		/// The lesser empire.
		/// </summary>
		public ref EmpireInfo GetLesserEmpireInfo()
		{
			return ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[GameUtils.EmpireCount() - 1];
		}

		/// <summary>
		/// The localized name of an empire, that is the title of its current faction, in the
		/// colour asked (none leaves it uncoloured). An unknown empire gives an error text.
		/// </summary>
		public string GetEmpireName(int empireIndex, EmpireColor empireColor = EmpireColor.None, bool forceDarkMode = false, bool separateExtinctEmpires = false, bool isConsideringEmpireColor = true, bool isStealth = false, bool asLocalized = true)
		{
			if (!GameUtils.IsValidEmpireIndex(empireIndex))
			{
				return this.dependencies.TextUtils.ErrorText("Empire " + empireIndex);
			}
			string name = this.dependencies.DataUtils.GetLocalizedTitle(Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].CurrentFactionDefinitionName);
			if (empireColor == EmpireColor.None || !isConsideringEmpireColor)
			{
				return name;
			}
			return this.dependencies.TextUtils.ColorizeText(name, this.GetEmpireColor(empireIndex, empireColor, forceDarkMode));
		}

		/// <summary>
		/// The localized name of an empire, uncoloured, in the form of name asked.
		/// </summary>
		public string GetEmpireName(int empireIndex, EmpireName nameForm)
		{
			return this.GetEmpireName(empireIndex);
		}

		/// <summary>
		/// The name of the avatar that leads a major empire.
		/// </summary>
		public string GetMajorEmpireAvatarName(int empireIndex, EmpireColor empireColor = EmpireColor.None)
		{
			return this.GetEmpireName(empireIndex, empireColor);
		}

		/// <summary>
		/// One of the colours of an empire: the secondary and tertiary colours when asked, the
		/// primary one otherwise; white for an unknown empire.
		/// </summary>
		public Color GetEmpireColor(int empireIndex, EmpireColor empireColor = EmpireColor.Primary, bool useAlternativeColor = false)
		{
			if (!GameUtils.IsValidEmpireIndex(empireIndex))
			{
				return Color.white;
			}
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			if ((empireColor & EmpireColor.Tertiary) != EmpireColor.None)
			{
				return empireInfo.TertiaryColor;
			}
			if ((empireColor & (EmpireColor.Secondary | EmpireColor.SecondaryColor)) != EmpireColor.None || useAlternativeColor)
			{
				return empireInfo.SecondaryColor;
			}
			return empireInfo.PrimaryColor;
		}

		/// <summary>
		/// Fills a gradient from a first colour to a second one.
		/// </summary>
		public void FillGradient(Color fromColor, Color toColor, UIGradient gradient)
		{
			if (gradient == null)
			{
				return;
			}
			gradient.ColorKeys = new GradientColorKey[]
			{
				new GradientColorKey
				{
					color = fromColor,
					time = 0f
				},
				new GradientColorKey
				{
					color = toColor,
					time = 1f
				}
			};
		}

		/// <summary>
		/// Fills a gradient with the colours of an empire (grey for greyscale or anonymous).
		/// </summary>
		public void FillEmpireGradient(int empireIndex, UIGradient gradient, bool useGreyscale = false, bool isAnonymous = false)
		{
			if (useGreyscale || isAnonymous)
			{
				this.FillGradient(Color.grey, Color.grey, gradient);
				return;
			}
			this.FillGradient(this.GetEmpireColor(empireIndex, EmpireColor.Primary), this.GetEmpireColor(empireIndex, EmpireColor.Secondary), gradient);
		}

		/// <summary>
		/// The icon of an empire: the image of its faction's UI mapper.
		/// </summary>
		public UITexture GetEmpireIcon(int empireIndex, ArmyFlags armyFlags = ArmyFlags.None, bool isForEmblem = false, bool isPicto = true)
		{
			if (!GameUtils.IsValidEmpireIndex(empireIndex))
			{
				return this.dependencies.DataUtils.GetImage(this.FactionUnknown, DataUtils.ImageSize.Picto);
			}
			return this.dependencies.DataUtils.GetImage(Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].CurrentFactionDefinitionName, isPicto ? DataUtils.ImageSize.Picto : DataUtils.ImageSize.Small);
		}

		/// <summary>
		/// The ornament of an empire's banner.
		/// </summary>
		public UITexture GetEmpireBannerOrnament(int empireIndex)
		{
			return this.GetEmpireIcon(empireIndex, ArmyFlags.None, true, false);
		}

		/// <summary>
		/// A definition of a database by name, or null.
		/// </summary>
		public T GetDefinition<T>(StaticString name) where T : class, IDatatableElement
		{
			T definition;
			this.TryGetDefinition(name, out definition);
			return definition;
		}

		/// <summary>
		/// Finds a definition of a database by name.
		/// </summary>
		public bool TryGetDefinition<T>(StaticString name, out T definition) where T : class, IDatatableElement
		{
			definition = null;
			IDatabase<T> database = Databases.GetDatabase<T>(false);
			return database != null && !StaticString.IsNullOrEmpty(name) && database.TryGetValue(name, out definition) && definition != null;
		}

		/// <summary>
		/// A constructible definition by name, or null.
		/// </summary>
		public ConstructibleDefinition GetConstructibleDefinition(StaticString name)
		{
			return this.GetDefinition<ConstructibleDefinition>(name);
		}

		/// <summary>
		/// A constructible definition of that type by name, or null.
		/// </summary>
		public T GetConstructibleDefinition<T>(StaticString name) where T : ConstructibleDefinition
		{
			return this.GetConstructibleDefinition(name) as T;
		}

		/// <summary>
		/// Finds a constructible definition of that type by name.
		/// </summary>
		public bool TryGetConstructibleDefinition<T>(StaticString name, out T definition) where T : ConstructibleDefinition
		{
			definition = this.GetConstructibleDefinition(name) as T;
			return definition != null;
		}

		/// <summary>
		/// Finds a constructible definition by name; the definition is left as it was when none
		/// is found.
		/// </summary>
		public bool TryGetConstructibleDefinition(StaticString name, ref ConstructibleDefinition definition)
		{
			ConstructibleDefinition found = this.GetConstructibleDefinition(name);
			if (found == null)
			{
				return false;
			}
			definition = found;
			return true;
		}

		/// <summary>
		/// A faction definition by name, or null.
		/// </summary>
		public FactionDefinition GetFactionDefinition(StaticString name)
		{
			return this.GetDefinition<FactionDefinition>(name);
		}

		/// <summary>
		/// The current faction definition of an empire, or null.
		/// </summary>
		public FactionDefinition GetFactionDefinition(int empireIndex)
		{
			if (!GameUtils.IsValidEmpireIndex(empireIndex))
			{
				return null;
			}
			return this.GetFactionDefinition(Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].CurrentFactionDefinitionName);
		}

		/// <summary>
		/// The gameplay orientation of a faction.
		/// </summary>
		public GameplayOrientation GetGameplayOrientation(StaticString factionDefinitionName)
		{
			FactionDefinition factionDefinition = this.GetFactionDefinition(factionDefinitionName);
			return (factionDefinition != null) ? factionDefinition.GameplayOrientation : default(GameplayOrientation);
		}

		/// <summary>
		/// The era definition of an empire's current era, or null.
		/// </summary>
		public EraDefinition GetEraDefinitionFromEmpireIndex(int empireIndex)
		{
			if (!GameUtils.IsValidEmpireIndex(empireIndex))
			{
				return null;
			}
			return this.GetDefinition<EraDefinition>(Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].CurrentEraDefinitionName);
		}

		/// <summary>
		/// Whether the local empire is still in its first era.
		/// </summary>
		public bool IsLocalEmpireInFirstEra()
		{
			return this.GetCurrentEmpireInfo().EraIndex <= 0;
		}

		/// <summary>
		/// A cost modifier definition by name, or null.
		/// </summary>
		public CostModifierDefinition GetCostModifierDefinition(StaticString name)
		{
			return this.GetDefinition<CostModifierDefinition>(name);
		}

		/// <summary>
		/// A constructible family definition by name, or null.
		/// </summary>
		public ConstructibleFamilyDefinition GetConstructibleFamilyDefinition(StaticString name)
		{
			return this.GetDefinition<ConstructibleFamilyDefinition>(name);
		}

		/// <summary>
		/// A status definition by name, or null.
		/// </summary>
		public StatusDefinition GetStatusDefinition(StaticString name)
		{
			return this.GetDefinition<StatusDefinition>(name);
		}

		/// <summary>
		/// A status category by name, or null.
		/// </summary>
		public StatusCategory GetStatusCategory(StaticString name)
		{
			return this.GetDefinition<StatusCategory>(name);
		}

		/// <summary>
		/// The localized name of a territory, in the colour of its owner when a colour is asked;
		/// an unknown territory gives an error text.
		/// </summary>
		public string GetTerritoryName(int territoryIndex, EmpireColor empireColor = EmpireColor.None)
		{
			object territoryInfos = Snapshots.GameSnapshot.PresentationData.TerritoryInfo;
			if (territoryInfos == null || territoryIndex < 0 || territoryIndex >= Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Length)
			{
				return this.dependencies.TextUtils.ErrorText("Territory " + territoryIndex);
			}
			ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex];
			string name = territoryInfo.LocalizedName;
			if (empireColor == EmpireColor.None || !GameUtils.IsValidEmpireIndex(territoryInfo.EmpireIndex))
			{
				return name;
			}
			return this.dependencies.TextUtils.ColorizeText(name, this.GetEmpireColor(territoryInfo.EmpireIndex, empireColor));
		}

		private static int EmpireCount()
		{
			object empireInfos = Snapshots.GameSnapshot.PresentationData.EmpireInfo;
			return (empireInfos != null) ? Snapshots.GameSnapshot.PresentationData.EmpireInfo.Length : 0;
		}

		private static bool IsValidEmpireIndex(int empireIndex)
		{
			return empireIndex >= 0 && empireIndex < GameUtils.EmpireCount();
		}

		/// <summary>
		/// Whether any major empire other than the local one is known to the local empire.
		/// </summary>
		public bool IsAnyMajorEmpireKnownByLocalEmpire()
		{
			int localEmpireIndex = this.GetCurrentEmpireInfo().EmpireIndex;
			int numberOfMajorEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			for (int i = 0; i < numberOfMajorEmpires; i++)
			{
				if (i != localEmpireIndex && this.IsMajorEmpireKnownByLocalEmpire(i))
				{
					return true;
				}
			}
			return false;
		}
	}
}
