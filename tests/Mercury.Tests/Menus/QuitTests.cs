/*
 * Opens the quit confirmation twice in the running game: the first answer must leave the menu in
 * place, and the second must request the quit.
 */
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Mercury.UI;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class QuitTests
	{
		private readonly GameFixture game;

		public QuitTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Main menu › Quit asks first, its buttons titled by their UI mappers: No leaves the game at the main menu, Yes quits
		/// it with no exception on the way.
		/// </summary>
		[Fact]
		public void QuitAsksThenNoStaysAndYesQuits()
		{
			this.game.StartToMainMenu();
			MainMenuScreen mainMenu = Menus.Window<MainMenuScreen>();
			MessageModalWindow messageBox = Menus.Window<MessageModalWindow>();

			Menus.Click(mainMenu, "quitButton");
			Assert.True(GameFixture.RunUntil(() => messageBox.Shown, 5));
			string[] titles = messageBox.GetComponentsInChildren<MessageBoxButton>().Select(button => Menus.Field<Cyrotor.UI.Renderers.UILabel>(button, "title").Text).ToArray();
			Assert.Contains("%MessageModalWindowButtonYesTitle", titles);
			Assert.Contains("%MessageModalWindowButtonNoTitle", titles);
			Menus.Answer(MessageBox.Choice.No);
			GameFixture.RunUntil(() => !messageBox.Shown, 5);
			// The wait above is not asserted; thirty more frames show that the box stays closed
			// and that no quit request follows late.
			GameFixture.RunFrames(30);
			Assert.False(messageBox.Shown);
			Assert.False(PlayerLoopDriver.QuitRequested);
			Assert.True(GameFixture.IsAtMainMenu);

			Menus.Click(mainMenu, "quitButton");
			Assert.True(GameFixture.RunUntil(() => messageBox.Shown, 5));
			List<string> exceptions = null;
			// The quit runs inside KeepingRegistryFile because quitting writes the registry, and
			// inside ExceptionsDuring so that any exception thrown while the game shuts down is
			// collected.
			Menus.KeepingRegistryFile(() => exceptions = Menus.ExceptionsDuring(() =>
			{
				Menus.Answer(MessageBox.Choice.Yes);
				// The condition never holds, so frames run for the whole limit while the quit
				// proceeds.
				GameFixture.RunUntil(() => false, 5);
			}));
			Assert.True(PlayerLoopDriver.QuitRequested);
			Assert.Empty(exceptions);
		}
	}
}
