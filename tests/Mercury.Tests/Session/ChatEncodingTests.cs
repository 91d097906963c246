/*
 * Round-trips a session slot patch through the chat protocol. The Mercury encoder turns the patch
 * into a message string, the framework decoder splits that into the protocol name slot and an
 * argument array, and SessionSlot.TryDecode rebuilds the patch. The tests assert field by field,
 * check persona content up to its counts, and cover which empty values make decoding fail.
 */
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.Session;
using Xunit;
using Assert = Xunit.Assert;
using FrameworkChatEncoding = Cyrotor.Framework.Session.ChatEncoding;

namespace Mercury.Tests.Session
{
	public class ChatEncodingTests
	{
		[Fact]
		public void ASlotPatchCrossesTheChatWhole()
		{
			SessionSlot.Patch sent = ChatEncodingTests.Patch();

			SessionSlot.Patch received = ChatEncodingTests.Receive(ChatEncoding.SessionSlot.Encode(sent), out bool decoded);

			Assert.True(decoded);
			// Tuples compare the fields as groups, so one assertion covers several of them.
			Assert.Equal((sent.Index, sent.Revision, sent.NetworkIdentifier, sent.IsLocked, sent.IsAlive, sent.IsReady), (received.Index, received.Revision, received.NetworkIdentifier, received.IsLocked, received.IsAlive, received.IsReady));
			Assert.Equal((sent.FactionName, sent.ColorIndex, sent.UserName, sent.GameDifficulty, sent.DownloadableContents, sent.EmpireSymbol, sent.BannerOrnament), (received.FactionName, received.ColorIndex, received.UserName, received.GameDifficulty, received.DownloadableContents, received.EmpireSymbol, received.BannerOrnament));
			Assert.Equal(sent.AvatarFragments, received.AvatarFragments);
			Assert.Equal(sent.PersonaSummary.Key.UniqueIdentifier, received.PersonaSummary.Key.UniqueIdentifier);
			Assert.Equal(sent.PersonaSummary.Key.Domain, received.PersonaSummary.Key.Domain);
			Assert.Equal("Pers", received.PersonaSummary.PersonaContent.Name);
			Assert.Equal(new byte[] { 1, 2 }, received.PersonaSummary.PersonaContent.ArchetypeValues);
			// BiasCount 1 was sent with two biases; the count and the first entry, 7, are what the
			// check requires.
			Assert.Equal(1, received.PersonaSummary.PersonaContent.BiasCount);
			Assert.Equal(7, received.PersonaSummary.PersonaContent.Biases[0]);
			// No strengths were sent, so the count is 0.
			Assert.Equal(0, received.PersonaSummary.PersonaContent.StrengthCount);
			Assert.Equal(new byte[] { 9 }, received.PersonaSummary.AvatarSummary.ElementKeyBySlots);
		}

		[Fact]
		public void ASlotPatchWithAMissingRequiredValueOrArgumentIsRefused()
		{
			SessionSlot.Patch patch = ChatEncodingTests.Patch();
			// An empty user name and an empty difficulty are both allowed.
			patch.UserName = string.Empty;
			patch.GameDifficulty = string.Empty;
			ChatEncodingTests.Receive(ChatEncoding.SessionSlot.Encode(patch), out bool decoded);
			Assert.True(decoded);

			patch.FactionName = string.Empty;
			// An empty faction name makes decoding fail, yet the returned patch keeps Index while
			// its faction is null.
			SessionSlot.Patch received = ChatEncodingTests.Receive(ChatEncoding.SessionSlot.Encode(patch), out decoded);
			Assert.False(decoded);
			Assert.Equal(patch.Index, received.Index);
			Assert.Null(received.FactionName);

			patch = ChatEncodingTests.Patch();
			// A fresh patch isolates the banner ornament as the only empty required value.
			patch.BannerOrnament = string.Empty;
			ChatEncodingTests.Receive(ChatEncoding.SessionSlot.Encode(patch), out decoded);
			Assert.False(decoded);

			// Two arguments are too few for a slot patch.
			Assert.False(ChatEncoding.SessionSlot.TryDecode(new[] { "1", "2" }, out _));
		}

		/// <summary>
		/// Fails the test unless the message parses as the slot protocol, then returns the patch
		/// along with the decoder's verdict.
		/// </summary>
		private static SessionSlot.Patch Receive(string message, out bool decoded)
		{
			Assert.True(FrameworkChatEncoding.TryDecode(message, out string protocolName, out string[] arguments));
			Assert.Equal("slot", protocolName);
			decoded = ChatEncoding.SessionSlot.TryDecode(arguments, out SessionSlot.Patch patch);
			return patch;
		}

		/// <summary>
		/// The values are distinct, so a field read into the wrong place shows up in the
		/// comparisons; the bias array is longer than its count.
		/// </summary>
		private static SessionSlot.Patch Patch()
		{
			PersonaSummary persona = new PersonaSummary();
			persona.Key.Domain = PersonaSummary.PersonaDomain.Cyrotor;
			persona.Key.UniqueIdentifier = 1234567890123L;
			persona.PersonaContent.Version = 3;
			persona.PersonaContent.Name = "Pers";
			persona.PersonaContent.ArchetypeValues = new byte[] { 1, 2 };
			persona.PersonaContent.Biases = new byte[] { 7, 8 };
			persona.PersonaContent.BiasCount = 1;
			persona.PersonaContent.Strengths = new byte[0];
			persona.AvatarSummary = new AvatarSummary { Version = 2, ElementKeyBySlots = new byte[] { 9 } };

			return new SessionSlot.Patch
			{
				Index = 3,
				Revision = 42,
				NetworkIdentifier = new NetworkIdentifier(0x1234UL),
				IsLocked = true,
				IsAlive = true,
				IsReady = false,
				FactionName = "Faction_A",
				ColorIndex = 5,
				UserName = "Player One",
				AvatarFragments = new byte[] { 4, 0, 255 },
				GameDifficulty = "Normal",
				PersonaSummary = persona,
				DownloadableContents = 9,
				EmpireSymbol = "Symbol_1",
				BannerOrnament = "Ornament_2",
			};
		}
	}
}
