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

		public ActionSettings ActionSettings = new ActionSettings();
		public bool ActivateNarrator;
		public bool AreCreationSettingsValid;
		public CivicsSettings CivicsSettings = new CivicsSettings();
		public ConstructibleSettings ConstructibleSettings = new ConstructibleSettings();
		public CultureSettings CultureSettings = new CultureSettings();
		public CuriositySettings CuriositySettings = new CuriositySettings();
		public DiplomacySettings DiplomacySettings = new DiplomacySettings();
		public Cyrotor.Framework.Guid EditionOrdersGuid;
		public EndGameCondition[] EndConditions;
		public EraSettings EraSettings = new EraSettings();
		public EraStarSettings EraStarSettings = new EraStarSettings();
		public FactionSettings FactionSettings = new FactionSettings();
		public IdeologySettings IdeologySettings = new IdeologySettings();
		public IntroVideoRestrictions IntroVideoRestriction;
		public bool IsSaveFileValid;
		public ScenarioMajorEmpire[] MajorEmpires = new ScenarioMajorEmpire[0];
		public NarrativeEventSettings NarrativeEventSettings = new NarrativeEventSettings();
		public string OverrideIntroVideoWith;
		public ReligionSettings ReligionSettings = new ReligionSettings();
		public static string SaveFolderPath => System.IO.Path.Combine(Cyrotor.Framework.Path.FullPath, "Public", "Scenarios");
		public int StartingTurn;
		public TechnologySettings TechnologySettings = new TechnologySettings();
		public Cyrotor.Framework.Guid TerrainGuid;
		public TutorialSettings TutorialSettings = new TutorialSettings();
		public WorldDeedSettings WorldDeedSettings = new WorldDeedSettings();
		public bool WorldWrap;
	}
}
