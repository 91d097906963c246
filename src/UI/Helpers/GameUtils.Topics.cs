using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		/// <summary>
		/// Whether the owner of the diplomatic summary knows a major empire (itself included).
		/// </summary>
		public bool IsMajorEmpireKnown(ref DiplomaticEmpireSummary diplomaticSummary, int empireIndex)
		{
			if (diplomaticSummary.OwnerEmpireIndex == empireIndex)
			{
				return true;
			}
			object relationSummaries = diplomaticSummary.RelationSummaries;
			if (relationSummaries == null || empireIndex < 0 || empireIndex >= diplomaticSummary.RelationSummaries.Length)
			{
				return false;
			}
			return diplomaticSummary.RelationSummaries[empireIndex].IsFullyKnown();
		}

		private SocietyHelper society;

		private NotificationsHelper notifications;

		/// <summary>
		/// Society helpers.
		/// </summary>
		public SocietyHelper Society
		{
			get
			{
				return this.society ?? (this.society = new SocietyHelper(this));
			}
		}

		/// <summary>
		/// Notification helpers.
		/// </summary>
		public NotificationsHelper Notifications
		{
			get
			{
				return this.notifications ?? (this.notifications = new NotificationsHelper(this));
			}
		}

		/// <summary>
		/// Whether a constructible is an emblematic one (the emblematic district or unit) of an
		/// empire's current faction.
		/// </summary>
		public bool IsEmblematicConstructibleFor(StaticString constructibleDefinitionName, int empireIndex)
		{
			FactionDefinition factionDefinition = this.GetFactionDefinition(empireIndex);
			if (factionDefinition == null || StaticString.IsNullOrEmpty(constructibleDefinitionName))
			{
				return false;
			}
			if (factionDefinition.EmblematicExtensionDefinition != null && factionDefinition.EmblematicExtensionDefinition.Name == constructibleDefinitionName)
			{
				return true;
			}
			return factionDefinition.EmblematicUnitDefinition != null && factionDefinition.EmblematicUnitDefinition.Name == constructibleDefinitionName;
		}

		/// <summary>
		/// Why the window of all the settlements of an empire cannot open: it has no settlement.
		/// </summary>
		public void FillAllSettlementsFailureFlags(ref EmpireInfo empireInfo, ref UIFailureFlags failureFlags)
		{
			if (empireInfo.SortedSettlementGUIDsLength <= 0)
			{
				failureFlags |= UIFailureFlags.EntityNotFound;
			}
		}

		/// <summary>
		/// Why the window of all the military forces of an empire cannot open: it has neither army
		/// nor squadron.
		/// </summary>
		public void FillAllMilitaryForcesFailureFlags(ref EmpireInfo empireInfo, ref UIFailureFlags failureFlags)
		{
			if (empireInfo.SortedArmyGUIDsLength <= 0 && empireInfo.SortedSquadronGUIDsLength <= 0)
			{
				failureFlags |= UIFailureFlags.EntityNotFound;
			}
		}

		/// <summary>
		/// Whether the local empire knows a major empire (itself included).
		/// </summary>
		public bool IsMajorEmpireKnownByLocalEmpire(int empireIndex)
		{
			if (!this.IsMajorEmpire(empireIndex))
			{
				return false;
			}
			return this.IsMajorEmpireKnown(ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary, empireIndex);
		}

		/// <summary>
		/// Era helpers of the UI.
		/// </summary>
		public partial class ErasHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the databases through the game helper.
			/// </summary>
			public ErasHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The era definition of that index, in the order of the era database; null out of
			/// range.
			/// </summary>
			public EraDefinition GetEraDefinition(int eraIndex)
			{
				Cyrotor.Framework.IDatabase<EraDefinition> database = Cyrotor.Framework.Databases.GetDatabase<EraDefinition>(false);
				EraDefinition[] eraDefinitions = (database != null) ? database.GetValues() : null;
				if (eraDefinitions == null || eraIndex < 0 || eraIndex >= eraDefinitions.Length)
				{
					return null;
				}
				return eraDefinitions[eraIndex];
			}
		}

		/// <summary>
		/// The index of an era in the order of the era database; -1 when unknown.
		/// </summary>
		public int GetEraIndex(StaticString eraDefinitionName)
		{
			Cyrotor.Framework.IDatabase<EraDefinition> database = Cyrotor.Framework.Databases.GetDatabase<EraDefinition>(false);
			EraDefinition[] eraDefinitions = (database != null) ? database.GetValues() : null;
			if (eraDefinitions == null)
			{
				return -1;
			}
			for (int i = 0; i < eraDefinitions.Length; i++)
			{
				if (eraDefinitions[i] != null && eraDefinitions[i].Name == eraDefinitionName)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Society helpers of the UI.
		/// </summary>
		public partial class SocietyHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the databases through the game helper.
			/// </summary>
			public SocietyHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// A civic definition by name, or null.
			/// </summary>
			public CivicDefinition GetCivicsDefinition(StaticString civicDefinitionName)
			{
				return this.gameUtils.GetDefinition<CivicDefinition>(civicDefinitionName);
			}
		}

		/// <summary>
		/// Notification helpers of the UI.
		/// </summary>
		public partial class NotificationsHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the UI mappers through the game helper.
			/// </summary>
			public NotificationsHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The localized description of how a game ended, from the UI mapper of the cause; an
			/// error text when the cause has no mapper.
			/// </summary>
			public string GetEndGameNotificationDescription(System.Enum endGameCause)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(endGameCause);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + endGameCause);
				}
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Description, true);
			}
		}

		/// <summary>
		/// Era star helpers of the UI.
		/// </summary>
		public partial class EraStarsHelper
		{
			/// <summary>
			/// Style tag of an era star that is unlocked.
			/// </summary>
			public readonly StaticString EraStarUnlockedTag = new StaticString("EraStarUnlocked");

			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public EraStarsHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The picto of an era star from its UI mapper; the empty texture without a mapper.
			/// Every level shows the same picto.
			/// </summary>
			public UITexture FindPicto(UIMapper eraStarUIMapper, int level)
			{
				return eraStarUIMapper.GetImage(DataUtils.ImageSize.Picto);
			}
		}

		/// <summary>
		/// Settlement helpers of the UI.
		/// </summary>
		public partial class SettlementHelper
		{
			/// <summary>
			/// Name of the expert population assignment policy, the one used when a settlement has
			/// none.
			/// </summary>
			public readonly StaticString PopulationAssignmentPolicyExpert = new StaticString("PopulationAssignmentPolicyExpert");

			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public SettlementHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}
		}

		/// <summary>
		/// Resource helpers of the UI.
		/// </summary>
		public partial class ResourcesHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public ResourcesHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The UI mapper of a resource type, or null.
			/// </summary>
			public UIMapper GetUIMapper(ResourceType resourceType)
			{
				return this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(resourceType);
			}

			/// <summary>
			/// The UI mapper of a resource type as an empire sees it, or null.
			/// </summary>
			public UIMapper GetUIMapper(ResourceType resourceType, ref EmpireInfo empireInfo)
			{
				return this.GetUIMapper(resourceType);
			}

			/// <summary>
			/// The resource definition of a resource type, or null.
			/// </summary>
			public ResourceDefinition GetDefinition(ResourceType resourceType)
			{
				Cyrotor.Framework.IDatabase<ResourceDefinition> database = Cyrotor.Framework.Databases.GetDatabase<ResourceDefinition>(false);
				ResourceDefinition[] resourceDefinitions = (database != null) ? database.GetValues() : null;
				if (resourceDefinitions == null)
				{
					return null;
				}
				for (int i = 0; i < resourceDefinitions.Length; i++)
				{
					if (resourceDefinitions[i] != null && resourceDefinitions[i].ResourceType == resourceType)
					{
						return resourceDefinitions[i];
					}
				}
				return null;
			}

			/// <summary>
			/// Whether a resource type is a strategic resource.
			/// </summary>
			public bool IsStrategic(ResourceType resourceType)
			{
				return this.GetDefinition(resourceType) is StrategicResourceDefinition;
			}

			/// <summary>
			/// Whether a resource type is a luxury resource.
			/// </summary>
			public bool IsLuxury(ResourceType resourceType)
			{
				return this.GetDefinition(resourceType) is LuxuryResourceDefinition;
			}

			/// <summary>
			/// A resource definition by name, or null.
			/// </summary>
			public ResourceDefinition GetDefinition(StaticString resourceDefinitionName)
			{
				return this.gameUtils.GetDefinition<ResourceDefinition>(resourceDefinitionName);
			}
		}

		/// <summary>
		/// Diplomacy helpers of the UI.
		/// </summary>
		public partial class DiplomacyHelper
		{
			/// <summary>
			/// The style tags of a diplomatic badge, by badge level (0 is no badge).
			/// </summary>
			public readonly StaticString[][] BadgeStyleTagsPerLevel = new StaticString[][]
			{
				new StaticString[0],
				new StaticString[] { new StaticString("BadgeLevel1") },
				new StaticString[] { new StaticString("BadgeLevel2") },
				new StaticString[] { new StaticString("BadgeLevel3") }
			};

			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public DiplomacyHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The picto of a grievance category, from its UI mapper (the picto stands for the
			/// category whether the grievance is still valid or not).
			/// </summary>
			public UITexture GetGrievancePicto(System.Enum grievanceCategory, bool isValid)
			{
				return this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(grievanceCategory).GetImage(DataUtils.ImageSize.Picto);
			}

			/// <summary>
			/// A morale change written with its sign.
			/// </summary>
			public string FormatMoraleGain(int moraleGain)
			{
				return this.gameUtils.dependencies.FormatUtils.FormatAmount(moraleGain, false, Rounding.Default, true);
			}

			/// <summary>
			/// A morale change written with its sign.
			/// </summary>
			public string FormatMoraleGain(FixedPoint moraleGain)
			{
				return this.gameUtils.dependencies.FormatUtils.FormatAmount(moraleGain, false, Rounding.Default, true);
			}

			/// <summary>
			/// Whether the local empire may trade with a major empire: it must know it and not be
			/// itself.
			/// </summary>
			public bool CanMajorEmpireTradeWith(int otherEmpireIndex)
			{
				return otherEmpireIndex != this.gameUtils.GetCurrentEmpireInfo().EmpireIndex && this.gameUtils.IsMajorEmpireKnownByLocalEmpire(otherEmpireIndex);
			}
		}
	}
}
