using System;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Tutorial;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests
{
	/// <summary>
	/// The game's data, shipped with the main code, as the game's own lookups find it once the game has started.
	/// </summary>
	[Collection("Game")]
	public class DataTests
	{
		private readonly GameFixture game;

		public DataTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// The lobby's option groups name options that the game options service holds, with a UI mapper for each option
		/// and for each state of the group's header; the session finds the palette, a faction of the starting era, and as
		/// many colours, empire symbols and usable personas as the lobby has slots, the default banner ornament and the
		/// difficulty of each difficulty state.
		/// </summary>
		[Fact]
		public void TheLobbyAndTheSessionFindTheirDefinitions()
		{
			this.game.StartToMainMenu();
			var dataUtils = new DataUtils();
			IGameOptionsService options = Services.GetService<IGameOptionsService>();

			foreach (StaticString groupName in new[] { LobbyScreen.WorldOptionsGroupName, LobbyScreen.PaceOptionsGroupName, LobbyScreen.GameDifficultyGroupName })
			{
				OptionsGroupUIMapper group = dataUtils.GetUIMapper<OptionsGroupUIMapper>(groupName);
				Assert.NotNull(group);
				IGameOption header = options.GetOption(group.HeaderOptionName);
				Assert.NotEmpty(header.OptionDefinition.States);
				foreach (OptionState state in header.OptionDefinition.States)
				{
					Assert.NotNull(dataUtils.GetUIMapper(new StaticString(group.StatesUIMapperPrefix + state.Value)));
				}

				foreach (StaticString optionName in group.OptionName)
				{
					Assert.NotNull(options.GetOption(optionName));
					Assert.NotNull(dataUtils.GetUIMapper<OptionUIMapper>(optionName));
				}
			}

			Assert.NotNull(dataUtils.UIMappers.ValidateRenameButton);
			Assert.NotNull(dataUtils.UIMappers.CancelRenameButton);

			int slots = options.GetOption(new StaticString("GameOption_SlotCount")).OptionDefinition.States.Max(state => int.Parse(state.Value));
			var session = new Cyrotor.Mercury.Session.Session();
			Assert.True(session.GetCurrentPalette().MajorEmpiresColors.Length >= slots);
			int eraIndex = session.GetStartingEraIndex();
			Assert.Contains(Databases.GetDatabase<FactionDefinition>(), faction => faction.EraIndex == eraIndex && !faction.IsHidden);
			Assert.True(Databases.GetDatabase<EmpireSymbolDefinition>().Count >= slots);
			Assert.True(Databases.GetDatabase<BannerOrnamentDefinition>().ContainsKey(BannerOrnamentDefinition.DefaultBannerOrnamentName));
			var personae = new ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona>();
			Services.GetService<IPersonaListingService>().FillAvailablePersona(personae, true);
			Assert.True(personae.Length >= slots);
			foreach (OptionState state in options.GetOption(GameOptionsManager.GameDifficultyOptionName).OptionDefinition.States)
			{
				Assert.True(Databases.GetDatabase<GameDifficultyDefinition>().ContainsKey(new StaticString("GameDifficulty_" + state.Value)));
			}
		}

		/// <summary>
		/// The avatar presets are valid, so the player gets a local avatar at start, whose summary the avatar service
		/// accepts.
		/// </summary>
		[Fact]
		public void ThePlayerHasALocalAvatarAtStart()
		{
			this.game.StartToMainMenu();
			IAvatarService avatarService = Services.GetService<IAvatarService>();
			AvatarId localAvatar = Services.GetService<IPlayerProfileService>().PlayerProfileSummary.LocalData.LocalAvatarId;

			Assert.True(AvatarManager.ValidAvatarPresets.Length > 0);
			Assert.True(localAvatar.Allocated);
			AvatarSummary summary = default(AvatarSummary);
			avatarService.GetAvatarSummary(localAvatar, ref summary);
			Assert.True(avatarService.IsSummaryValid(ref summary));
		}

		/// <summary>
		/// The first-time profiles' difficulties and scenarios, the scenarios menu's groups, the property breakdown
		/// tooltip, a UI mapper for each mandatory of the game, the tutorial lessons and the effect mapper's configuration.
		/// </summary>
		[Fact]
		public void TheFirstTimeScenariosTooltipsMandatoriesTutorialsAndEffectMapperAreThere()
		{
			this.game.StartToMainMenu();
			IGameOption difficulty = Services.GetService<IGameOptionsService>().GetOption(GameOptionsManager.GameDifficultyOptionName);
			foreach (FTUXScreen.ProfileConfig profile in FTUXScreen.ProfileConfigsPerProfileIndex.Where(profile => profile.IsValid))
			{
				Assert.Contains(difficulty.OptionDefinition.States, state => state.Value == profile.GameDifficultyName);
				if (!string.IsNullOrEmpty(profile.ScenarioName))
				{
					GameScenarioDefinition scenario = Databases.GetDatabase<GameScenarioDefinition>().GetValue(new StaticString(profile.ScenarioName));
					Assert.NotEmpty(scenario.MajorEmpires);
					Assert.All(scenario.MajorEmpires, empire => Assert.NotNull(empire.FactionDefinition.GetDatatableElement<FactionDefinition>()));
				}
			}

			Assert.NotEmpty(new DataUtils().AllUIMappers.OfType<ScenariosGroupUIMapper>().SelectMany(group => group.ValidScenarios));
			Assert.Contains(Enumerable.Range(0, TooltipUtils.PropertyBreakdown.BrickDefinitionsCount), index => TooltipUtils.PropertyBreakdown.GetBrickDefinition(index).Prefab.GetComponent<PropertyBreakdownTooltipBrick>() != null);
			foreach (Type mandatory in typeof(Mandatory).Assembly.GetTypes().Where(type => typeof(Mandatory).IsAssignableFrom(type) && !type.IsAbstract))
			{
				Assert.True(NotificationHelper.TryGetMandatoryUIMapper(mandatory.Name, out MandatoryUIMapper _), mandatory.Name);
			}

			TutorialElement[] lessons = null;
			Services.GetService<ITutorialService>().LoadAllTutorial(ref lessons);
			Assert.NotEmpty(lessons);
			Assert.NotNull(EffectTranslator.Configuration);
		}
	}
}
