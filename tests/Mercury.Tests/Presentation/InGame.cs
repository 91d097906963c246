using System;
using System.Linq;
using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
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

		private static Cyrotor.UI.Windows.IUIWindowsService loadedWindows;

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
		/// From the main menu the game goes in game the way the staging state takes it there: the game's session, the
		/// sandbox's start, then the in-game state. The simulation's start is played as it fills the snapshots: the world's
		/// size, the world and game snapshots and the zones of control on the world's tiles (the others blank, with their arrays
		/// allocated). Returns once the presentation that it instantiates has started.
		/// </summary>
		public static void Enter(GameFixture game, GameSnapshot.Data data)
		{
			game.StartToMainMenu();
			Services.GetService<ISessionService>().StartSessionOfType(typeof(Cyrotor.Mercury.Session.Session));
			InGame.Launch(data);
		}

		/// <summary>
		/// From a game session (the staging's lobby or the one Enter starts), the staging's launch: the sandbox's start,
		/// the snapshots filled as the simulation fills them, then the in-game state. Returns once the presentation has
		/// started. The simulation's part from then on is the caller's: one played for a former game stops.
		/// </summary>
		public static void Launch(GameSnapshot.Data data)
		{
			Mercury.Tests.Session.PlayedSimulation.Stop();
			SandboxManager.Start(new SandboxThreadStartSettings());
			InGame.Present(data);
			Type inGame = typeof(Cyrotor.Mercury.Runtime.RuntimeStateParameter).Assembly.GetType("Cyrotor.Mercury.Runtime.RuntimeState_InGame", true);
			bool started = false;
			Action<Cyrotor.Mercury.Presentation.PresentationChangeEventArgs> onChange = change => started |= change.Action == Cyrotor.Mercury.Presentation.PresentationChangeAction.Started;
			PresentationRoot.PresentationChange += onChange;
			try
			{
				Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(inGame);
				Assert.True(GameFixture.RunUntil(() => started, 60));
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
		/// Goes in game as <see cref="Enter"/> does, the UI's in-game windows loaded first as the UI manager loads them while
		/// staging shows the loading screen (once for the UI scene), then plays the simulation's part from the presentation's
		/// start (<see cref="Mercury.Tests.Session.PlayedSimulation"/>: the snapshots that the client starts are presented,
		/// and the sandbox snapshot of the turn once the presentation and the UI have started, which starts the game; the
		/// intro movie is not here). Returns once the game has started. The in-game windows stay loaded, so the game is left
		/// as it is for the next test to restart it. Only the snapshots of the types named are presented, if any is.
		/// </summary>
		public static void Start(GameFixture game, GameSnapshot.Data data, params Type[] played)
		{
			game.StartToMainMenu();
			InGame.LoadInGameWindows();
			InGame.Enter(game, data);
			Mercury.Tests.Session.PlayedSimulation.Play(data, played);
			Assert.True(GameFixture.RunUntil(() => PresentationRoot.PresentationStartupController.IsGameStarted, 30));
		}

		/// <summary>
		/// Loads the UI's in-game windows as the UI manager loads them while staging shows the loading screen, once for the UI
		/// scene of the started game.
		/// </summary>
		public static void LoadInGameWindows()
		{
			Cyrotor.UI.Windows.IUIWindowsService windows = Services.GetService<Cyrotor.UI.Windows.IUIWindowsService>();
			if (windows != InGame.loadedWindows)
			{
				System.Collections.IEnumerator load = windows.DoLoadGroupsAndWindows(1, "in-game windows", null);
				while (load.MoveNext())
				{
				}

				InGame.loadedWindows = windows;
			}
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
