using System;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Overlay;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Overlay
{
	[Collection("Game")]
	public class OverlayTests : IDisposable
	{
		private readonly GameFixture game;

		public OverlayTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Hides the overlay and its windows, leaves the game, empties the snapshots that the tests filled and stops the
		/// sandbox.
		/// </summary>
		public void Dispose()
		{
			PopupWindowManager manager = UnityEngine.Object.FindObjectOfType<PopupWindowManager>();
			if (manager != null)
			{
				manager.Hide();
				foreach (Cyrotor.Framework.Overlay.PopupWindow window in manager.PopupWindows)
				{
					window.Hide();
				}
			}

			Mercury.Tests.Presentation.InGame.Leave();
			SandboxManager.Shutdown();
			Snapshots.GameSnapshot.SetPresentationData(null);
			Snapshots.GameSnapshot.Enabled = false;
			Snapshots.SandboxSnapshot.SetPresentationData(null);
			Snapshots.SandboxSnapshot.Enabled = false;
			Snapshots.ScenarioSnapshot.SetPresentationData(null);
			Snapshots.ScenarioEditionTechnologySnapshot.SetPresentationData(null);
			Snapshots.CivicsScreenSnapshot.SetPresentationData(null);
			Snapshots.ScenarioEditionDiplomacySnapshot.SetPresentationData(null);
			SandboxManager.DropReceivedOrders = false;
			SandboxManager.PostedOrders.Clear();
		}

		/// <summary>
		/// The overlay key shows the overlay with the list of its windows, one of each overlay window of the game; the windows
		/// that read the snapshots open at the main menu, before any simulation fills them; the key again hides it.
		/// </summary>
		[Fact]
		public void TheOverlayKeyShowsTheWindowList()
		{
			this.game.StartToMainMenu();
			PopupWindowManager manager = UnityEngine.Object.FindObjectOfType<PopupWindowManager>();
			Assert.False(manager.IsVisible);

			GameFixture.PressKey(KeyCode.BackQuote);

			Assert.True(manager.IsVisible);
			string[] listed = GUIRecorder.LastFrame.Where(record => record.Kind == "Toggle").Select(record => record.Text).ToArray();
			Assert.Contains("FloatingWindow_SandboxStatus", listed);
			Assert.Contains("FloatingWindow_RemoteSandboxes", listed);
			Assert.Contains("FloatingWindow_Chat", listed);
			Assert.Contains("FloatingWindow_FameRankingUtility", listed);
			Assert.Equal(listed.Length, listed.Distinct().Count());
			Assert.Equal(manager.PopupWindows.Count(), listed.Length);
			string[] blank = { "FloatingWindow_CityAudio", "FloatingWindow_Collectible", "FloatingWindow_Surrender", "FloatingWindow_Trade" };
			Assert.Empty(Mercury.Tests.Menus.Menus.ExceptionsDuring(() =>
			{
				foreach (string window in blank)
				{
					GUIRecorder.Click(window);
					GameFixture.RunFrames(1);
				}

				GameFixture.RunFrames(1);
			}));
			Assert.All(blank, window => Assert.Contains(GUIRecorder.LastFrame, record => record.Kind == "Window" && record.Text == window));

			GameFixture.PressKey(KeyCode.BackQuote);

			Assert.False(manager.IsVisible);
			Assert.DoesNotContain(GUIRecorder.LastFrame, record => record.Text == "FloatingWindow_Chat");
		}

		/// <summary>
		/// The remote sandboxes window, opened from the overlay's list, draws the sandbox snapshot; its toggle makes the
		/// sandbox drop the orders it receives.
		/// </summary>
		[Fact]
		public void TheRemoteSandboxesWindowDrawsTheSandboxSnapshot()
		{
			this.game.StartToMainMenu();
			Snapshots.SandboxSnapshot.SetPresentationData(new SandboxSnapshot.Data
			{
				Frame = 42,
				CurrentSandboxStateName = "SandboxState_TurnMain",
				RemoteSandboxReplicatedData = new[] { new RemoteSandboxReplicatedData { SandboxStateType = typeof(OverlayTests) } },
				RemoteSandboxReplicatedDataCount = 1,
			});
			SandboxManager.DropReceivedOrders = false;
			GameFixture.PressKey(KeyCode.BackQuote);

			GUIRecorder.Click("FloatingWindow_RemoteSandboxes");
			GameFixture.RunFrames(1);

			Assert.True(GUIRecorder.Drew("FloatingWindow_RemoteSandboxes"));
			Assert.True(GUIRecorder.Drew("Frame: 42"));
			Assert.True(GUIRecorder.Drew("Sandbox State: SandboxState_TurnMain"));
			Assert.True(GUIRecorder.Drew("Sandbox State: OverlayTests"));

			GUIRecorder.Click("Drop received orders");
			GameFixture.RunFrames(1);

			Assert.True(SandboxManager.DropReceivedOrders);
		}

		/// <summary>
		/// The chat window, opened at the main menu, follows the game's session: in game, a line typed in it and sent with
		/// Return goes to the session's chat, and the window shows it.
		/// </summary>
		[Fact]
		public void TheChatWindowSendsWhatIsTypedAndShowsIt()
		{
			this.game.StartToMainMenu();
			GameFixture.PressKey(KeyCode.BackQuote);
			GUIRecorder.Click("FloatingWindow_Chat");
			GameFixture.RunFrames(1);
			GameFixture.PressKey(KeyCode.BackQuote);
			Mercury.Tests.Presentation.InGame.Enter(this.game, Mercury.Tests.Presentation.InGame.NewGame());
			GameFixture.PressKey(KeyCode.BackQuote);

			GUIRecorder.SetText("chat-input", "Greetings, neighbours");
			GameFixture.PressKey(KeyCode.Return);

			Assert.Contains(GUIRecorder.LastFrame, record => record.Kind == "TextArea" && record.Text.EndsWith("\nGreetings, neighbours"));
			Assert.Contains(GUIRecorder.LastFrame, record => record.Kind == "TextField" && record.Text == string.Empty);
		}

		/// <summary>
		/// In game, the sandbox status draws a symbol for each major empire and the fame ranking each empire's fame, from
		/// the game snapshot; the ranking's +50 posts the fame gain for that empire.
		/// </summary>
		[Fact]
		public void InGameTheSandboxStatusAndTheFameRankingDrawTheEmpires()
		{
			GameSnapshot.Data data = Mercury.Tests.Presentation.InGame.NewGame();
			data.NumberOfMajorEmpires = 2;
			data.EmpireInfo = new[]
			{
				new EmpireInfo { IsAlive = true, IsReady = true, FameStock = 120, CurrentFameRank = 1, BaseLineFameRank = 2 },
				new EmpireInfo { IsAlive = false, FameStock = 35, CurrentFameRank = 2, BaseLineFameRank = 1 },
			};
			Mercury.Tests.Presentation.InGame.Enter(this.game, data);
			Snapshots.GameSnapshot.Enabled = true;
			Snapshots.SandboxSnapshot.SetPresentationData(new SandboxSnapshot.Data());
			Snapshots.SandboxSnapshot.Enabled = true;
			GameFixture.PressKey(KeyCode.BackQuote);

			GUIRecorder.Click("FloatingWindow_SandboxStatus");
			GUIRecorder.Click("FloatingWindow_FameRankingUtility");
			GameFixture.RunFrames(2);

			Assert.True(GUIRecorder.Drew("[r][X]"));
			Assert.True(GUIRecorder.Drew("Empire 0 - Fame 120, Current rank 1, base line 2"));
			Assert.True(GUIRecorder.Drew("Empire 1 - Fame 35, Current rank 2, base line 1"));

			SandboxManager.PostedOrders.Clear();
			GUIRecorder.Click("+50");
			GameFixture.RunFrames(1);

			OrderForceGainFame order = Assert.IsType<OrderForceGainFame>(Assert.Single(SandboxManager.PostedOrders));
			Assert.Equal(50, order.Gain);
			Assert.Equal(0, SandboxManager.OrderEmpireIndexes[order]);
		}

		/// <summary>
		/// In game, the scenario editor draws the picked tab for the picked empire, each tab its own content (the military
		/// tab the army that the user selected on the map, the civics tab each choice of a civic), a technology's Unlock
		/// posts the editor order that completes it for that empire, the military tab's Remove removes that unit from the
		/// selected army, and the path curiosity tab's Create new path posts a new path.
		/// </summary>
		[Fact]
		public void TheScenarioEditorDrawsEachTabForThePickedEmpire()
		{
			GameSnapshot.Data data = Mercury.Tests.Presentation.InGame.NewGame();
			data.NumberOfMajorEmpires = 2;
			data.NumberOfMinorEmpires = 1;
			data.EmpireInfo = new[] { new EmpireInfo(), new EmpireInfo { MoneyStock = 250, InfluenceStock = 40 }, new EmpireInfo() };
			int armyTile = (5 * Mercury.Tests.Presentation.InGame.Width) + 5;
			data.ArmyInfo = new ArrayWithFrame<ArmyInfo>(new[] { Mercury.Tests.Presentation.InGame.Army(21, armyTile) }, 1);
			Mercury.Tests.Presentation.InGame.Enter(this.game, data);
			OverlayTests.Click(armyTile);
			Snapshots.ArmyCursorSnapshot.SetPresentationData(new ArmyCursorSnapshot.Data
			{
				EntityGUID = new SimulationEntityGUID(21),
				TileIndex = armyTile,
				ArmyMissionIndex = -1,
				GoToActionInfoIndex = -1,
				RansackInfoIndex = -1,
				MercenaryIndex = -1,
				UnitInfo = new[] { new UnitInfo { UnitDefinitionName = new StaticString("Unit_Archer") } },
			});
			Snapshots.ScenarioSnapshot.SetPresentationData(new ScenarioSnapshot.Data());
			Snapshots.ScenarioEditionTechnologySnapshot.SetPresentationData(new ScenarioEditionTechnologySnapshot.Data
			{
				EmpireIndex = 1,
				TechnologyInfo = new[] { new TechnologyInfo { TechnologyDefinitionName = new StaticString("Technology_Era1_Pottery"), TechnologyState = TechnologyStates.Available } },
			});
			Snapshots.CivicsScreenSnapshot.SetPresentationData(new CivicsScreenSnapshot.Data { CivicInfo = new[] { new CivicInfo { CivicDefinitionName = new StaticString("Civic_Labour"), CivicStatusPerMajorEmpire = new Cyrotor.Mercury.Data.Simulation.CivicStatuses[2], ActiveChoiceIndexPerMajorEmpire = new byte[2] } } });
			Snapshots.ScenarioEditionDiplomacySnapshot.SetPresentationData(new ScenarioEditionDiplomacySnapshot.Data
			{
				DiplomaticRelationInfos = new[] { new ScenarioEditionDiplomacySnapshot.DiplomaticRelationInfo { DiplomaticStateType = Cyrotor.Mercury.Data.Simulation.DiplomaticStateType.War }, default },
			});
			GameFixture.PressKey(KeyCode.BackQuote);
			GUIRecorder.Click("FloatingWindow_ScenarioEditor");
			GameFixture.RunFrames(1);

			Assert.True(GUIRecorder.Drew("Only available during scenario edition."));
			Assert.Contains(GUIRecorder.LastFrame, record => record.Kind == "Toolbar" && record.Text == "No empire|Empire 0|Empire 1|Minor empire 2");

			GUIRecorder.Click("Empire 1");
			GameFixture.RunFrames(1);
			Assert.True(GUIRecorder.Drew("The Scenario tab edits no empire: pick No empire."));

			foreach ((string tab, string drawn) in new[]
			{
				("Empire", "MoneyStock: 250"),
				("Civics", "     - Civic_Labour_Guilds (%Civic_Labour_GuildsTitle)"),
				("Diplomacy", "Empire 0 : War"),
				("Vision", "Add exploration"),
				("Settlement", "Create city cursor"),
				("Military", "     0. Unit_Archer"),
				("Minor Faction", "Remove minor faction cursor"),
				("Technology", "Available"),
			})
			{
				GUIRecorder.Click(tab);
				GameFixture.RunFrames(1);
				Assert.True(GUIRecorder.Drew(drawn), tab);
			}

			SandboxManager.PostedOrders.Clear();
			GUIRecorder.Click("Unlock");
			GameFixture.RunFrames(1);

			EditorOrderCompleteTechnology order = Assert.IsType<EditorOrderCompleteTechnology>(Assert.Single(SandboxManager.PostedOrders));
			Assert.Equal(1, order.EmpireIndex);
			Assert.Equal("Technology_Era1_Pottery", order.TechnologyName.ToString());

			GUIRecorder.Click("Military");
			GameFixture.RunFrames(1);
			SandboxManager.PostedOrders.Clear();
			GUIRecorder.Click("Remove");
			GameFixture.RunFrames(1);

			EditorOrderRemoveUnitFromArmy removal = Assert.IsType<EditorOrderRemoveUnitFromArmy>(Assert.Single(SandboxManager.PostedOrders));
			Assert.Equal(armyTile, removal.ArmyTileIndex);
			Assert.Equal(0, removal.UnitIndex);

			GUIRecorder.Click("No empire");
			GUIRecorder.Click("Curiosity");
			GameFixture.RunFrames(1);
			Assert.True(GUIRecorder.Drew("Remove curiosity cursor"));

			GUIRecorder.Click("Path Curiosity");
			GameFixture.RunFrames(1);
			Assert.True(Snapshots.PathCuriosityEditorSnapshot.IsActive);
			Snapshots.PathCuriosityEditorSnapshot.SetPresentationData(new PathCuriosityEditorSnapshot.Data());
			Snapshots.PathCuriosityEditorSnapshot.PresentationData.PathCuriosities.Add(new PathCuriosityInfo { PathLength = 2, CuriositiesTileIndex = new[] { 12, 13 } });
			GameFixture.RunFrames(1);
			Assert.True(GUIRecorder.Drew("12 -> 13"));

			SandboxManager.PostedOrders.Clear();
			GUIRecorder.Click("Create new path");
			GameFixture.RunFrames(1);

			Assert.IsType<EditorOrderPathCuriosityAddPath>(Assert.Single(SandboxManager.PostedOrders));
		}

		/// <summary>
		/// In game, the scenario editor's map tools post their order for the tile that the user clicks once the overlay is
		/// hidden (while it is shown, it holds the mouse): the vision tab's Add exploration explores the tiles around it for
		/// the picked empire, the settlement tab's camp cursor creates a camp of that empire there, the minor faction tab's
		/// remove cursor removes the minor empire whose spawn point is there, the curiosity tab's remove cursor removes the
		/// curiosity that lies there.
		/// </summary>
		[Fact]
		public void TheScenarioEditorsMapToolsPostForTheClickedTile()
		{
			int tile = (5 * Mercury.Tests.Presentation.InGame.Width) + 10;
			GameSnapshot.Data data = Mercury.Tests.Presentation.InGame.NewGame();
			data.NumberOfMajorEmpires = 2;
			data.EmpireInfo = new EmpireInfo[2];
			data.CollectibleInfo = new ArrayWithFrame<CollectibleInfo>(new[] { new CollectibleInfo { TileIndex = tile } }, 1);
			Mercury.Tests.Presentation.InGame.Enter(this.game, data);
			Snapshots.ScenarioEditionSnapshot.SetPresentationData(new ScenarioEditionSnapshot.Data { SpawnPointInfo = new SpawnPointInfo { Data = new[] { new SpawnPointInfo { TileIndex = tile, EmpireIndex = 2, AnimalGroupIndex = -1 } } } });
			GameFixture.PressKey(KeyCode.BackQuote);
			GUIRecorder.Click("FloatingWindow_ScenarioEditor");
			GameFixture.RunFrames(1);
			GUIRecorder.Click("Empire 1");
			GameFixture.RunFrames(1);
			GameFixture.PressKey(KeyCode.BackQuote);

			EditorOrderSetExploration exploration = Assert.IsType<EditorOrderSetExploration>(OverlayTests.UseMapTool(tile, "Vision", "Add exploration"));
			Assert.Equal(1, exploration.EmpireIndex);
			Assert.True(exploration.Set);
			Assert.Contains(tile, exploration.TileIndexes);

			EditorOrderCreateCampAt camp = Assert.IsType<EditorOrderCreateCampAt>(OverlayTests.UseMapTool(tile, "Settlement", "Create camp cursor"));
			Assert.Equal(1, camp.EmpireIndex);
			Assert.Equal(tile, camp.CampTileIndex);

			Assert.Equal(2, Assert.IsType<EditorOrderRemoveMinorEmpire>(OverlayTests.UseMapTool(tile, "Minor Faction", "Remove minor faction cursor")).MinorEmpireIndex);
			Assert.Equal(tile, Assert.IsType<EditorOrderRemoveCollectibleAt>(OverlayTests.UseMapTool(tile, "No empire", "Curiosity", "Remove curiosity cursor")).TileIndex);
		}

		/// <summary>
		/// Shows the overlay, clicks the scenario editor's controls (a frame each) to pick a map tool, hides the overlay and
		/// clicks the tile with the tool; returns the one order that the click posted.
		/// </summary>
		private static object UseMapTool(int tileIndex, params string[] controls)
		{
			GameFixture.PressKey(KeyCode.BackQuote);
			foreach (string control in controls)
			{
				GUIRecorder.Click(control);
				GameFixture.RunFrames(1);
			}

			GameFixture.PressKey(KeyCode.BackQuote);
			SandboxManager.PostedOrders.Clear();
			OverlayTests.Click(tileIndex);
			return Assert.Single(SandboxManager.PostedOrders);
		}

		/// <summary>
		/// Moves the mouse from the tile before over a tile of the world and clicks it with the left button, as the user does.
		/// </summary>
		private static void Click(int tileIndex)
		{
			Camera camera = Cyrotor.Graphics.RenderContextAccess.GetInstance<Cyrotor.Graphics.CameraGraphicService>(0).Camera;
			foreach (int tile in new[] { tileIndex - 1, tileIndex })
			{
				Input.SetMousePosition(camera.WorldToScreenPoint(Cyrotor.Mercury.Presentation.Presentation.PresentationWorldController.GetWorldPositionInUnityWorld(new Cyrotor.Mercury.WorldPosition(tile), true)));
				GameFixture.RunFrames(2);
			}

			Input.SetMouseButton(0, true);
			GameFixture.RunFrames(2);
			Input.SetMouseButton(0, false);
			GameFixture.RunFrames(2);
		}
	}
}
