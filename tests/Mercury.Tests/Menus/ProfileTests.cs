/*
 * Edits the local avatar and persona through the profile screen of the running game and captures
 * the registry strings each save writes. It then quits, clears the in-memory registry and starts
 * again, to prove that both come back from the saved file. The keys of the chosen avatar elements
 * are kept and compared, slot by slot, with the reloaded avatar summary.
 */
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI;
using Cyrotor.UI.Interactables;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Menus
{
	[Collection("Game")]
	public class ProfileTests
	{
		private readonly GameFixture game;

		public ProfileTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// Main menu › My profile opens on its overview with no UI mapper missing; in the avatar editor's identity tab the
		/// other body, personality and skin colour are chosen and saved; in the persona panel, whose archetype cards are
		/// titled by their category's UI mapper, an archetype is changed and the persona saved; both are written to the
		/// registry, which the game saves when it quits, and the next start reads them back.
		/// </summary>
		[Fact]
		public void TheAvatarAndPersonaEditedInTheProfileAreSavedAndReadBack()
		{
			this.game.StartToMainMenu();
			Menus.KeepingRegistryFile(() =>
			{
				ProfileScreen profile = Menus.Window<ProfileScreen>();
				var missing = new System.Collections.Generic.List<string>();
				// Collects only messages that name a missing UI mapper, and only while the screen
				// opens; the handler is detached again before the assertion.
				System.Action<Cyrotor.LogMessage> onLog = message =>
				{
					if (message.Message.Contains("Missing UIMapper"))
					{
						missing.Add(message.Message);
					}
				};
				Cyrotor.Diagnostics.MessageLogged += onLog;
				Menus.Click(Menus.Window<MainMenuScreen>(), "myProfileButton");
				Assert.True(GameFixture.RunUntil(() => profile.Shown, 5));
				Cyrotor.Diagnostics.MessageLogged -= onLog;
				Assert.Empty(missing);
				ProfileOverviewPanel overview = Menus.Field<ProfileOverviewPanel>(profile, "overviewPanel");
				Assert.True(overview.Shown);

				Menus.Field<UIToggle>(profile, "avatarPanelToggle").Click();
				ProfileScreenAvatarEditorPanel editor = Menus.Field<ProfileScreenAvatarEditorPanel>(profile, "avatarEditorPanel");
				Assert.True(GameFixture.RunUntil(() => editor.Shown && !overview.Shown, 5));
				// The first tab toggle opens the identity tab.
				Menus.Field<UIToggle>(Menus.Field<AvatarEditorTabToggle[]>(editor, "tabToggles")[0], "toggle").Click();
				GameFixture.RunFrames(1);
				// Each setting here is a choice of two. The helper finds the items whose
				// definition matches, requires exactly two, clicks the one whose toggle is off and
				// returns its key, so the saved avatar differs from the starting one.
				byte ChooseOther(System.Func<object, bool> setting)
				{
					AvatarEditorSettingItem[] items = editor.GetComponentsInChildren<AvatarEditorSettingItem>().Where(item => setting(item.SettingDefinition)).ToArray();
					Assert.Equal(2, items.Length);
					AvatarEditorSettingItem other = items.Single(item => !Menus.Field<UIToggle>(item, "toggle").State);
					byte key = other.SettingDefinition.Key;
					Menus.Field<UIToggle>(other, "toggle").Click();
					GameFixture.RunFrames(1);
					return key;
				}

				byte otherBodyKey = ChooseOther(setting => setting is AvatarBodyDefinition);
				byte otherPersonalityKey = ChooseOther(setting => setting is AvatarPersonalityDefinition);
				// Only the skin slot counts, so other colour slots do not add items to the pair.
				byte otherSkinKey = ChooseOther(setting => setting is AvatarColorDefinition color && color.AvatarColorSlot == AvatarColorSlots.Skin);
				Menus.Click(editor, "saveButton");
				// Read right after the save, this is the string the restarted game must reproduce.
				string avatar = Application.Registry.GetValue<string>(PlayerProfileService.Registers.LocalAvatar);

				Menus.Field<UIToggle>(profile, "personaPanelToggle").Click();
				ProfilePersonaPanel personae = Menus.Field<ProfilePersonaPanel>(profile, "personaPanel");
				Assert.True(GameFixture.RunUntil(() => personae.Shown && !editor.Shown, 5));
				// LocalPersona is a format string, filled here with index 0.
				string personaKey = string.Format(PlayerProfileService.Registers.LocalPersona, 0);
				string personaBefore = Application.Registry.GetValue<string>(personaKey);
				// Cards with a negative ArchetypeIndex are skipped.
				ProfilePersonaPanel_ArchetypeCard card = personae.GetComponentsInChildren<ProfilePersonaPanel_ArchetypeCard>().First(candidate => candidate.ArchetypeIndex >= 0);
				Assert.DoesNotContain("#", Menus.Field<Cyrotor.UI.Renderers.UILabel>(card, "titleLabel").Text);
				// Picking a toggle that is off and interactive makes sure the click changes the
				// archetype, which the inequality check below depends on.
				Menus.Field<UIToggle[]>(card, "archetypeToggles").First(value => !value.State && value.UITransform.InteractiveSelf).Click();
				GameFixture.RunFrames(1);
				Menus.Click(Menus.Field<PersonaSheet>(profile, "personaSheet"), "saveChangesButton");
				string persona = Application.Registry.GetValue<string>(personaKey);
				Assert.NotEqual(personaBefore, persona);

				Menus.Click(profile, "mainMenuButton");
				Assert.True(GameFixture.RunUntil(() => GameFixture.IsAtMainMenu, 5));
				Menus.QuitFromMainMenu();
				// Emptying the in-memory registry makes the next start read the values from the
				// file written at quit.
				Application.Registry.Clear();
				this.game.StartToMainMenu();
				Assert.Equal(avatar, Application.Registry.GetValue<string>(PlayerProfileService.Registers.LocalAvatar));
				Assert.Equal(persona, Application.Registry.GetValue<string>(personaKey));
				AvatarSummary summary = default(AvatarSummary);
				// GetAvatarSummary fills the summary by reference from the avatar identifier that
				// the profile service loaded.
				Services.GetService<IAvatarService>().GetAvatarSummary(Services.GetService<IPlayerProfileService>().PlayerProfileSummary.LocalData.LocalAvatarId, ref summary);
				Assert.Equal(new[] { otherBodyKey, otherPersonalityKey, otherSkinKey }, new[] { summary.ElementKeyBySlots[(int)AvatarManager.AllAvatarSlots.Body], summary.ElementKeyBySlots[(int)AvatarManager.AllAvatarSlots.Personality], summary.ElementKeyBySlots[(int)AvatarManager.AllAvatarSlots.Color_Skin] });
			});
		}
	}
}
