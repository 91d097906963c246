using System;
using System.Linq;
using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Interop;
using Assert = Xunit.Assert;
using PresentationRoot = Cyrotor.Mercury.Presentation.Presentation;

namespace Mercury.Tests.Presentation
{
	/// <summary>
	/// Takes the started game in game the way the staging state does, with the simulation's snapshots filled as the
	/// simulation fills them for a world of one major empire.
	/// </summary>
	public static class InGame
	{
		public const int Width = 16;

		public const int Height = 12;

		/// <summary>
		/// A game snapshot of a blank world: every array allocated (empty), the tiles sized to the world and split in two
		/// neutral territories (west and east), that many major empires (one by default) in the first era, the first the
		/// local one.
		/// </summary>
		public static GameSnapshot.Data NewGame(int empires = 1)
		{
			var data = new GameSnapshot.Data();
			data.NumberOfMajorEmpires = empires;
			data.EmpireInfo = new EmpireInfo[empires];
			for (int empire = 0; empire < empires; empire++)
			{
				data.EmpireInfo[empire].EraDefinitionName = new Cyrotor.StaticString("Era0");
				data.EmpireInfo[empire].CurrentEraDefinitionName = new Cyrotor.StaticString("Era0");
				data.EmpireInfo[empire].CurrentFactionDefinitionName = new Cyrotor.StaticString("Faction_01");
			}

			data.LocalEmpireInfo.EmpireIndex = 0;
			var tiles = Enumerable.Repeat(new TileInfo { PointOfInterest = byte.MaxValue }, Width * Height).ToArray();
			var territories = new TerritoryInfo[2];
			for (int territory = 0; territory < territories.Length; territory++)
			{
				territories[territory].SettlementIndex = -1;
				territories[territory].TileIndexes = Enumerable.Range(0, tiles.Length).Where(tile => tile % Width / (Width / 2) == territory).ToArray();
				foreach (int tile in territories[territory].TileIndexes)
				{
					tiles[tile].TerritoryIndex = (short)territory;
				}
			}

			data.TerritoryInfo = new ArrayWithFrame<TerritoryInfo>(territories, 1);
			data.LocalEmpireInfo.TileInfo = new ArrayWithFrame<TileInfo>(tiles, 1);
			data.LocalEmpireInfo.TransitTileInfo = new ArrayWithFrame<TransitTileInfo>(new TransitTileInfo[Width * Height], 1);
			data.VisibilityInfo.VisibilityMap = new int[Width * Height];
			data.VisibilityInfo.ExplorationMap = new int[Width * Height];
			data.VisibilityInfo.DetectionMap = new int[Width * Height];
			data.VisibilityInfo.VisibleByPatrolMap = new int[Width * Height];
			data.VisibilityInfo.VisionPerRow = new int[Height];
			return data;
		}

		/// <summary>
		/// An army of the local empire on that tile, as the simulation fills it, led by an archer.
		/// </summary>
		public static ArmyInfo Army(ulong guid, int tileIndex)
		{
			return new ArmyInfo { SimulationEntityGUID = new Cyrotor.Mercury.Simulation.SimulationEntityGUID(guid), TileIndex = tileIndex, EmpireIndex = 0, HealthRatio = Cyrotor.FixedPoint.One, NumberOfUnits = 1, LeaderUnitDefinitionName = new Cyrotor.StaticString("Unit_Archer"), GoToActionIndex = -1, ArmyPathNodeCurrentIndex = -1, SiegeInfoIndex = -1, MercenaryIndex = -1 };
		}

		/// <summary>
		/// From the main menu, as the user: Quick start, which takes the game through staging (the game's session, the
		/// sandbox's start, the in-game windows loaded behind the loading screen) to the in-game state. The simulation's start
		/// is played as it fills the snapshots (<see cref="Mercury.Tests.Session.PlayedSimulation"/>): the world's size, the
		/// world and game snapshots and the zones of control on the world's tiles (the others blank, with their arrays
		/// allocated). Returns once the presentation that it instantiates has started; the simulation's part from then on is
		/// the caller's.
		/// </summary>
		public static void Enter(GameFixture game, GameSnapshot.Data data)
		{
			InGame.QuickStart(game, data);
			Mercury.Tests.Session.PlayedSimulation.Stop();
		}

		/// <summary>
		/// Clicks the main menu's Quick start and plays the simulation from then on (only the snapshots of the types named,
		/// if any is), until the presentation and the in-game windows have started.
		/// </summary>
		private static void QuickStart(GameFixture game, GameSnapshot.Data data, params Type[] played)
		{
			game.StartToMainMenu();
			bool started = false;
			Action<Cyrotor.Mercury.Presentation.PresentationChangeEventArgs> onChange = change => started |= change.Action == Cyrotor.Mercury.Presentation.PresentationChangeAction.Started;
			PresentationRoot.PresentationChange += onChange;
			try
			{
				Mercury.Tests.Menus.Menus.Click(Mercury.Tests.Menus.Menus.Window<Cyrotor.Mercury.UI.MainMenuScreen>(), "quickStartButton");
				Mercury.Tests.Session.PlayedSimulation.Play(data, played);
				Assert.True(GameFixture.RunUntil(() => started && !Cyrotor.Mercury.LoadingScreen.GetJoinedTags().Contains("ui-onpresentationstarted"), 60), Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.CurrentState?.GetType().Name);
			}
			finally
			{
				PresentationRoot.PresentationChange -= onChange;
			}
		}

		/// <summary>
		/// Plays the simulation's start as it fills the snapshots once the sandbox has started: the world's size, the world
		/// and game snapshots and the zones of control on the world's tiles (the others blank, with their arrays allocated).
		/// </summary>
		public static void Present(GameSnapshot.Data data)
		{
			Cyrotor.Mercury.WorldPosition.SetWorldSize(Width, Height, false);
			var world = new WorldSnapshot.Data();
			world.WorldWidth = Width;
			world.WorldHeight = Height;
			world.BiomeDefinitions = new[] { new Cyrotor.Mercury.Data.World.BiomeDefinition { name = "Biome_Temperate" } };
			world.TerrainTypeDefinitions = new[] { new Cyrotor.Mercury.Data.World.TerrainTypeDefinition { name = "TerrainType_Prairie" } };
			foreach (FieldInfo field in typeof(Snapshots).GetFields(BindingFlags.Static | BindingFlags.Public))
			{
				object blank = Activator.CreateInstance(field.FieldType.GetProperty("PresentationData").PropertyType);
				field.FieldType.GetMethod("SetPresentationData").Invoke(field.GetValue(null), new[] { blank });
			}

			Snapshots.WorldSnapshot.SetPresentationData(world);
			var zonesOfControl = new ZoneOfControlSnapshot.Data { WorldMap = new ZoneOfControlTileInfo[Width * Height], BattleMap = new ZoneOfControlTileInfo[Width * Height] };
			Snapshots.ZoneOfControlSnapshot.SetPresentationData(zonesOfControl);
			Snapshots.SandboxSnapshot.SetPresentationData(new SandboxSnapshot.Data { CurrentSandboxStateName = "SandboxState_TurnMain" });
			Snapshots.GameSnapshot.SetPresentationData(data);
		}

		/// <summary>
		/// Goes in game as <see cref="Enter"/> does, from the main menu's Quick start, and plays the simulation's part from
		/// then on (<see cref="Mercury.Tests.Session.PlayedSimulation"/>: the snapshots that the client starts are presented,
		/// and the sandbox snapshot of the turn once the presentation and the UI have started, which starts the game; the
		/// intro movie is not here). Returns once the game has started, and leaves it as it is for the next test to restart
		/// it. Only the snapshots of the types named are presented, if any is.
		/// </summary>
		public static void Start(GameFixture game, GameSnapshot.Data data, params Type[] played)
		{
			InGame.QuickStart(game, data, played);
			Assert.True(GameFixture.RunUntil(() => PresentationRoot.PresentationStartupController.IsGameStarted, 30));
		}

		/// <summary>
		/// Takes a game that is in game back to the main menu the way the runtime leaves the in-game state (the in-game view
		/// shuts its presentation down), so that a later start finds no presentation running.
		/// </summary>
		public static void Leave()
		{
			FiniteStateMachine machine = Services.GetService<IRuntimeService>()?.Runtime?.FiniteStateMachine;
			if (machine?.CurrentState?.GetType().Name != "RuntimeState_InGame")
			{
				return;
			}

			machine.PostStateChange(typeof(Cyrotor.Mercury.Runtime.RuntimeStateParameter).Assembly.GetType("Cyrotor.Mercury.Runtime.RuntimeState_OutGame", true));
			Assert.True(GameFixture.RunUntil(() => PresentationRoot.HasBeenShutdown && GameFixture.IsAtMainMenu, 60));
		}
	}
}
