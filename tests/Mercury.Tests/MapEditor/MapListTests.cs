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
		/// The maps in the maps folder are listed in the community screen's map editor menu, in the order of their names,
		/// each with its size and number of empires.
		/// </summary>
		[Fact]
		public void TheMapEditorMenuListsTheMapsOfTheFolderInOrder()
		{
			string[] names = { "List map d", "List map A", "List map e", "List map c", "List map B" };
			string[] paths = names.Select(name => System.IO.Path.Combine(Cyrotor.Framework.Application.GameDirectory, "Maps", name + WorldFile.WorldFileExtension)).ToArray();
			try
			{
				for (int index = 0; index < names.Length; index++)
				{
					Assert.True(WorldFile.ExportWorldMap(paths[index], new WorldMap(10 + index, 8, 2 + index), null));
				}

				this.game.StartToMainMenu();
				Assert.True(GameFixture.RunUntil(() => names.All(name => MapListHelper.Maps.Any(map => map.Name == name)), 10));
				MapListTests.Field<UIButton>(Services.GetService<IWindowsService>().GetWindow<MainMenuScreen>(), "communityButton").Click();
				CommunityScreen community = Services.GetService<IWindowsService>().GetWindow<CommunityScreen>();
				Assert.True(GameFixture.RunUntil(() => community.Shown, 10));
				MapEditorMenu menu = community.GetComponentInChildren<MapEditorMenu>(true);
				int menuIndex = MapListTests.Field<System.Collections.Generic.List<CommunityMenu>>(community, "menus").IndexOf(menu);
				MapListTests.Field<UIToggle[]>(community, "menuToggles")[menuIndex].Click();
				Assert.True(menu.Shown);
				Assert.True(GameFixture.RunUntil(() => !menu.IsDirty, 10));

				string[] listed = MapListTests.Field<CommunityScreen_MapsList>(menu, "list").AllMapItems
					.Where(item => names.Contains(item.TerrainSaveDescriptor.Name))
					.Select(item => MapListTests.Field<UILabel>(item, "title").Text + ", " + MapListTests.Field<UILabel>(item, "size").Text + ", " + MapListTests.Field<UILabel>(item, "numberOfEmpires").Text)
					.ToArray();
				Assert.Equal(new[] { "List map A, 11 × 8, 3", "List map B, 14 × 8, 6", "List map c, 13 × 8, 5", "List map d, 10 × 8, 2", "List map e, 12 × 8, 4" }, listed);

				MapListTests.Field<UIButton>(community, "mainMenuButton").Click();
				Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 10));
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
