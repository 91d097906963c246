using System.Linq;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Interactables;
using Xunit;
using InGame = Mercury.Tests.Presentation.InGame;

namespace Mercury.Tests.InGameUI
{
	/// <summary>
	/// The world's pins: the settlements and armies of the snapshot show their pins, whose tooltips show on hover; the help
	/// layer toggles from the menu banner.
	/// </summary>
	[Collection("Game")]
	public class WorldPinsTests
	{
		private readonly GameFixture game;

		public WorldPinsTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// A city and an army of the local empire in the game snapshot each show a pin on the world, placed at each frame's
		/// camera pre-render; the city's net pollution, with no territory entry to share it over, leaves its pollution item
		/// hidden; the pointer over the city pin's category picto shows its tooltip with the bricks of its class
		/// (title and description), which goes when the pointer leaves; the control banner's religion button shows the pin of
		/// a holy site on the city's district, whose tooltip is that district's; the menu banner's help layer toggle shows the help
		/// layer and hides it again.
		/// </summary>
		[Fact]
		public void TheSettlementAndArmyShowTheirPinsAndTooltipsAndTheHelpLayerToggles()
		{
			int cityTile = (5 * InGame.Width) + 3;
			GameSnapshot.Data data = Screens.NewGame();
			data.SettlementInfo = new ArrayWithFrame<SettlementInfo>(new[] { new SettlementInfo { SimulationEntityGUID = new SimulationEntityGUID(11), TileIndex = cityTile, EmpireIndex = 0, SiegeInfoIndex = -1, SettlementStatus = Cyrotor.Mercury.Data.Simulation.SettlementStatuses.Captured, CulturalOsmosisEventIndex = -1, PollutionInfo = new SettlementPollutionInfo { PollutionNet = 6, TerritoryPollutionInfos = new TerritoryPollutionInfo[0] } } }, 1);
			data.LocalEmpireInfo.DistrictInfo = new ArrayWithFrame<DistrictInfo>(new[] { new DistrictInfo { SimulationEntityGUID = new SimulationEntityGUID(12), SettlementSimulationEntityGUID = 11, TileIndex = cityTile, EmpireIndex = 0, DistrictDefinitionName = new Cyrotor.StaticString("Extension_Base_CityCenter"), IsAllocated = true, IsMainBorough = true, HealthRatio = 1f } }, 1);
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { InGame.Army(21, (5 * InGame.Width) + 5) }, 1);
			data.TerritoryInfo.Data[0].Claimed = true;
			data.TerritoryInfo.Data[0].IsOwnedByCity = true;
			data.TerritoryInfo.Data[0].SettlementIndex = 0;
			data.TerritoryInfo.Data[0].SettlementGUID = new SimulationEntityGUID(11);
			Screens.Enter(this.game, data);

			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectsOfType<CityPin>().Any(pin => pin.Shown) && UnityEngine.Object.FindObjectsOfType<ArmyPin>().Any(pin => pin.Shown), 10));

			CityPin cityPin = UnityEngine.Object.FindObjectsOfType<CityPin>().First(pin => pin.Shown);
			Assert.True(GameFixture.RunUntil(() => !cityPin.GetComponentInChildren<PollutionTerritoryItem>(true).UITransform.VisibleSelf, 5));
			UITooltip tooltip = Screens.Field<UITooltip>(cityPin, "pinCategoryPictoTooltip");
			UITooltipManager.Instance.Hover(tooltip);
			MercuryTooltipWindow tooltipWindow = Screens.Window<MercuryTooltipWindow>();
			Assert.True(GameFixture.RunUntil(() => tooltipWindow.Shown, 5));
			Assert.Equal("%CapitalPictoPinTitle", Screens.Text(tooltipWindow.GetComponentsInChildren<TitleTooltipBrick>(true).Single(brick => brick.UITransform.VisibleSelf), "title"));
			Assert.Equal("%CapitalPictoPinDescription", Screens.Text(tooltipWindow.GetComponentsInChildren<DescriptionTooltipBrick>(true).Single(brick => brick.UITransform.VisibleSelf), "description"));
			UITooltipManager.Instance.Out(tooltip);
			Assert.True(GameFixture.RunUntil(() => !tooltipWindow.Shown, 5));

			var religionCursor = new ReligionCursorSnapshot.Data { HolySites = new System.Collections.Generic.List<ReligionCursorSnapshot.Data.HolySite> { new ReligionCursorSnapshot.Data.HolySite { DistrictIndex = 0, State = Cyrotor.Mercury.Data.Simulation.HolySiteState.Active } } };
			((BaseBeliefSnapshotData)religionCursor).BeliefInfoPerTerritory = new ArrayWithFrame<TerritoryBeliefInfo>(Enumerable.Repeat(new TerritoryBeliefInfo { InfluencerBeliefIndex = -1, ContestantBeliefIndex = -1, OwnerBeliefIndex = -1 }, Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Length).ToArray(), 1);
			Screens.Field<ControlBannerToggle>(Screens.Window<ControlBanner>(), "religionButton").Toggle.Click();
			Snapshots.ReligionCursorSnapshot.SetPresentationData(religionCursor);
			Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectsOfType<HolySitePin>().Any(pin => pin.Shown), 10));
			object holySiteTooltip = Screens.Field<object>(UnityEngine.Object.FindObjectsOfType<HolySitePin>().Single(pin => pin.Shown), "tooltipTarget");
			Assert.Equal("Extension_Base_CityCenter", holySiteTooltip.GetType().GetProperty("DebugInfo").GetValue(holySiteTooltip));
			Screens.Field<ControlBannerToggle>(Screens.Window<ControlBanner>(), "religionButton").Toggle.Click();

			UIToggle helpLayerToggle = Screens.Field<UIToggle>(Screens.Window<MenuBanner>(), "helpLayerToggle");
			helpLayerToggle.Click();
			Assert.True(GameFixture.RunUntil(() => Screens.Window<HelpLayerScreen>().Shown, 5));
			helpLayerToggle.Click();
			Assert.True(GameFixture.RunUntil(() => !Screens.Window<HelpLayerScreen>().Shown, 5));
		}
	}
}
