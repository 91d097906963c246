// Stand-in for the game's data GameScenarioDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class GameScenarioDefinition : OdinDatatableElement
	{
		public enum IntroVideoRestrictions
		{
			None = 0,
			NoIntro = 1,
			OnlyOnNewGameAndPlayerFirstEra = 2,
			Always = 3,
		}

		public dynamic ActionSettings;
		public bool ActivateNarrator;
		public bool AreCreationSettingsValid;
		public CivicsSettings CivicsSettings = new CivicsSettings();
		public ConstructibleSettings ConstructibleSettings = new ConstructibleSettings();
		public dynamic CultureSettings;
		public dynamic CuriositySettings;
		public dynamic DiplomacySettings;
		public Cyrotor.Framework.Guid EditionOrdersGuid;
		public EndGameCondition[] EndConditions;
		public EraSettings EraSettings = new EraSettings();
		public EraStarSettings EraStarSettings = new EraStarSettings();
		public FactionSettings FactionSettings = new FactionSettings();
		public dynamic IdeologySettings;
		public dynamic IntroVideoRestriction;
		public bool IsSaveFileValid;
		public dynamic MajorEmpires;
		public dynamic NarrativeEventSettings;
		public string OverrideIntroVideoWith;
		public dynamic ReligionSettings;
		public string SaveFolderPath;
		public dynamic StartingTurn;
		public TechnologySettings TechnologySettings = new TechnologySettings();
		public Cyrotor.Framework.Guid TerrainGuid;
		public dynamic TutorialSettings;
		public dynamic WorldDeedSettings;
		public bool WorldWrap;
		public string name;
	}
}
