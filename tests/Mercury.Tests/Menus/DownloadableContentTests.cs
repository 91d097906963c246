/*
 * Drives the running game from the main menu into the downloadable content screen, reads the
 * screen's private fields through Menus.Field, compares them with the content service's catalogue,
 * and then goes back. The GameFixture shared by the Game collection keeps the game alive between
 * test classes, so the test ends at the main menu, where the next test starts.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Interactables;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class DownloadableContentTests
	{
		private readonly GameFixture game;

		public DownloadableContentTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Main menu › Downloadable content counts the game's contents by tab; the add-ons tab lists its contents, and none
		/// is owned: the store says none is installed or subscribed, so no content can be activated, and those sold in the store link to it.
		/// </summary>
		[Fact]
		public void TheScreenListsTheCatalogueWithNothingOwned()
		{
			this.game.StartToMainMenu();
			// Fetched before the click so that the wait below can watch its Shown flag.
			DownloadableContentScreen screen = Menus.Window<DownloadableContentScreen>();
			Menus.Click(Menus.Window<MainMenuScreen>(), "downloadableContentButton");
			Assert.True(GameFixture.RunUntil(() => screen.Shown, 5));
			GameFixture.RunFrames(1);

			// Hidden contents are left out, since only the others are counted in the tabs.
			DownloadableContent[] catalogue = Services.GetService<IDownloadableContentService>().Where(content => content.DisplayFlags != DownloadableContentDisplayFlags.Hidden).ToArray();
			Assert.NotEmpty(catalogue);
			DownloadableContentList list = Menus.Field<DownloadableContentList>(screen, "list");
			Assert.Equal(catalogue.Length, Menus.Field<int[]>(list, "itemsCountPerTab").Sum());
			// The Tabs value, cast to int, indexes the per-tab array.
			DownloadableContentList_Tab addOns = Menus.Field<DownloadableContentList_Tab[]>(list, "tabItemPerTab")[(int)DownloadableContentList.Tabs.AddOns];
			Menus.Field<UIToggle>(addOns, "toggle").Click();
			GameFixture.RunFrames(1);
			List<DownloadableContentList_Item> items = Menus.Field<List<DownloadableContentList_Item>>(list, "allDlcItems");
			// After the tab switch, the item list holds add-ons only.
			Assert.Equal(catalogue.Count(content => content.Type == DownloadableContentType.Addon), items.Count);
			Assert.All(items, item =>
			{
				// Single fails the test unless each item matches exactly one catalogue entry.
				DownloadableContent content = catalogue.Single(candidate => candidate.DownloadableContentIdentifier == item.DownloadableContentIdentifier);
				Assert.False(Menus.Field<UIToggle>(item, "activateToggle").UITransform.InteractiveSelf);
				Assert.Equal(content.DisplayFlags == DownloadableContentDisplayFlags.None, Menus.Field<Cyrotor.UI.Renderers.UIImage>(item, "goToStorePageGroup").UITransform.VisibleSelf);
			});
			Assert.All(catalogue, content => Assert.False(content.IsInstalled));

			Menus.Click(screen, "mainMenuButton");
			Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 5));
		}
	}
}
