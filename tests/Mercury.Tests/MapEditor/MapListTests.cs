using System.IO;
using System.Linq;
using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Mercury.MapEditor;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.MapEditor
{
	[Collection("Game")]
	public class MapListTests
	{
		private readonly GameFixture game;

		public MapListTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// The maps in the maps folder are listed in the community screen's map editor menu, then in the lobby's maps
		/// panel, in the order of their names, each with its size and number of empires; fewer than two empires or more
		/// than ten mark a map as failing.
		/// </summary>
		[Fact]
		public void TheMapEditorMenuAndTheLobbyListTheMapsOfTheFolderInOrder()
		{
			string[] names = { "List map d", "List map A", "List map e", "List map c", "List map B" };
			int[] empires = { 1, 3, 4, 5, 11 };
			string[] paths = names.Select(name => System.IO.Path.Combine(Cyrotor.Framework.Application.GameDirectory, "Maps", name + WorldFile.WorldFileExtension)).ToArray();
			string[] expected = { "List map A, 11 × 8, 3", "List map B, 14 × 8, 11, failing", "List map c, 13 × 8, 5", "List map d, 10 × 8, 1, failing", "List map e, 12 × 8, 4" };
			try
			{
				for (int index = 0; index < names.Length; index++)
				{
					Assert.True(WorldFile.ExportWorldMap(paths[index], new WorldMap(10 + index, 8, empires[index]), null));
				}

				this.game.StartToMainMenu();
				Assert.True(GameFixture.RunUntil(() => names.All(name => MapListHelper.Maps.Any(map => map.Name == name)), 10));
				MapListTests.Field<UIButton>(Services.GetService<IWindowsService>().GetWindow<MainMenuScreen>(), "communityButton").Click();
				CommunityScreen community = Services.GetService<IWindowsService>().GetWindow<CommunityScreen>();
				Assert.True(GameFixture.RunUntil(() => community.Shown, 10));
				MapEditorMenu menu = community.GetComponentInChildren<MapEditorMenu>(true);
				int menuIndex = MapListTests.Field<System.Collections.Generic.List<CommunityMenu>>(community, "menus").IndexOf(menu);
				MapListTests.Field<UIToggle[]>(community, "menuToggles")[menuIndex].Click();
				GameFixture.RunFrames(1);
				Assert.True(menu.Shown);
				CommunityScreen_MapsList list = MapListTests.Field<CommunityScreen_MapsList>(menu, "list");
				GameFixture.RunUntil(() => list.AllMapItems.Count >= names.Length, 5);
				Assert.Equal(expected, MapListTests.Listed(list.AllMapItems, names));

				MapListTests.Field<UIButton>(community, "mainMenuButton").Click();
				Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 10));
				MapListTests.Field<UIButton>(Services.GetService<IWindowsService>().GetWindow<MainMenuScreen>(), "newGameButton").Click();
				LobbyScreen lobby = Services.GetService<IWindowsService>().GetWindow<LobbyScreen>();
				Assert.True(GameFixture.RunUntil(() => lobby.Shown, 60));
				MapListTests.Field<UIToggle>(lobby, "mapsTabToggle").Click();
				LobbyScreen_MapsList lobbyList = MapListTests.Field<LobbyScreen_MapsList>(MapListTests.Field<LobbyScreen_MapsPanel>(lobby, "mapsPanel"), "list");
				GameFixture.RunUntil(() => lobbyList.AllMapItems.Count >= names.Length, 5);
				Assert.Equal(expected, MapListTests.Listed(lobbyList.AllMapItems, names));
			}
			finally
			{
				foreach (string path in paths)
				{
					File.Delete(path);
				}
			}
		}

		/// <summary>
		/// What a maps list shows of each of those maps: name, size, empires, and whether it fails.
		/// </summary>
		private static string[] Listed(System.Collections.Generic.IEnumerable<Cyrotor.UI.UIComponent> items, string[] names)
		{
			return items
				.Where(item => names.Contains(MapListTests.Field<TerrainSaveDescriptor>(item, "TerrainSaveDescriptor").Name))
				.Select(item => MapListTests.Field<UILabel>(item, "title").Text + ", " + MapListTests.Field<UILabel>(item, "size").Text + ", " + MapListTests.Field<UILabel>(item, "numberOfEmpires").Text + (MapListTests.Field<Cyrotor.UI.UITransform>(item, "failuresGroup").VisibleSelf ? ", failing" : string.Empty))
				.ToArray();
		}

		/// <summary>
		/// Reads a serialized field of a window or one of its parts, as the engine does.
		/// </summary>
		internal static T Field<T>(object owner, string name)
		{
			for (System.Type type = owner.GetType(); ; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
				{
					return (T)field.GetValue(owner);
				}
			}
		}
	}
}
