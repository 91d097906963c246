using System.IO;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Hexagon;
using Cyrotor.Mercury;
using Cyrotor.Mercury.MapEditor;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Edition;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI.Interactables;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.MapEditor
{
	[Collection("Game")]
	public class MapEditorTests
	{
		private readonly GameFixture game;

		public MapEditorTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Main menu › Map editor opens the editor with its terrain editor; a new map of a size with one tile changed is
		/// saved under a name into the maps folder; the editor quits to the main menu, and the map, opened from the map
		/// editor menu, loads into the editor as it was saved.
		/// </summary>
		[Fact]
		public void AMapMadeInTheEditorIsSavedInTheMapsFolderAndLoadsAgain()
		{
			string path = System.IO.Path.Combine(Cyrotor.Framework.Application.GameDirectory, "Maps", "Editor map" + WorldFile.WorldFileExtension);
			File.Delete(path);
			try
			{
				this.game.StartToMainMenu();
				MapListTests.Field<UIButton>(Services.GetService<IWindowsService>().GetWindow<MainMenuScreen>(), "mapEditorButton").Click();
				RuntimeTerrainEditor editor = MapEditorTests.WaitForTheEditor();
				Assert.Null(editor.WorldMapProvider);

				editor.NewMap(24, 12, 4);
				OffsetCoords tile = new OffsetCoords(5, 3);
				editor.AddAndExecuteCommand(new EditTileMapTerrainTypeCommand(editor.WorldMapProvider.WorldMapTerrainTypeProvider.GetTerrainTypeIndex(tile), 7, tile, editor.WorldMapProvider), false);
				Assert.True(editor.Save("Editor map"));
				Assert.True(File.Exists(path));

				MapEditorTests.QuitTheEditor();
				Assert.Null(Object.FindObjectOfType<RuntimeTerrainEditor>());
				Assert.True(GameFixture.RunUntil(() => MapListHelper.Maps.Any(map => map.Name == "Editor map"), 10));

				MapListTests.Field<UIButton>(Services.GetService<IWindowsService>().GetWindow<MainMenuScreen>(), "communityButton").Click();
				CommunityScreen community = Services.GetService<IWindowsService>().GetWindow<CommunityScreen>();
				Assert.True(GameFixture.RunUntil(() => community.Shown, 10));
				MapEditorMenu menu = community.GetComponentInChildren<MapEditorMenu>(true);
				MapListTests.Field<UIToggle[]>(community, "menuToggles")[MapListTests.Field<System.Collections.Generic.List<CommunityMenu>>(community, "menus").IndexOf(menu)].Click();
				CommunityScreen_MapsList list = MapListTests.Field<CommunityScreen_MapsList>(menu, "list");
				Assert.True(GameFixture.RunUntil(() => list.AllMapItems.Any(listed => listed.TerrainSaveDescriptor.Name == "Editor map"), 5));
				CommunityScreen_MapsList_Item item = list.AllMapItems.Single(listed => listed.TerrainSaveDescriptor.Name == "Editor map");
				MapListTests.Field<UIButton>(item, "editButton").Click();

				editor = MapEditorTests.WaitForTheEditor();
				IWorldMapProvider map = editor.WorldMapProvider;
				Assert.Equal(new[] { 24, 12, 4 }, new[] { map.MapWidth, map.MapHeight, map.WorldMapEntitiesProvider.GetMaxPlayablePlayerCount() });
				Assert.Equal(7, map.WorldMapTerrainTypeProvider.GetTerrainTypeIndex(tile));
				Assert.Equal(0, map.WorldMapTerrainTypeProvider.GetTerrainTypeIndex(new OffsetCoords(6, 3)));

				MapEditorTests.QuitTheEditor();
			}
			finally
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Waits for the map editor view to be focused, its loading done, and returns its terrain editor.
		/// </summary>
		private static RuntimeTerrainEditor WaitForTheEditor()
		{
			IViewService viewService = Services.GetService<IViewService>();
			Assert.True(GameFixture.RunUntil(() => viewService.View?.Name == "MapEditor" && viewService.View.IsFocused, 30));
			Assert.False(LoadingScreen.Visible);
			RuntimeTerrainEditor editor = ((Component)viewService.View).GetComponentInChildren<RuntimeTerrainEditor>();
			Assert.True(editor.Loaded);
			return editor;
		}

		/// <summary>
		/// Quits the editor from the overlay's map editor window, back to the main menu, then closes the window and the overlay.
		/// </summary>
		private static void QuitTheEditor()
		{
			GameFixture.PressKey(KeyCode.BackQuote);
			GUIRecorder.Click("FloatingWindow_MapEditor");
			GameFixture.RunFrames(1);
			GUIRecorder.Click("Outgame");
			Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 30));
			GUIRecorder.Click("FloatingWindow_MapEditor");
			GameFixture.RunFrames(1);
			GameFixture.PressKey(KeyCode.BackQuote);
		}
	}
}
