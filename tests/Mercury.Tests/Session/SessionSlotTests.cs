/*
 * Drives a hosted SessionSlot and a mirrored one through their non-public Commit and Update
 * methods, which are reached by reflection. A commit on the hosted slot yields a patch carrying a
 * revision. Update on the mirror applies such a patch only once, and only when the patch is for
 * the mirror's own slot.
 */
using System.Reflection;
using Cyrotor;
using Cyrotor.Mercury.Session;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Session
{
	public class SessionSlotTests
	{
		[Fact]
		public void OnlyAChangedSlotCommitsAndOnlyANewerPatchForTheSameSlotApplies()
		{
			SessionSlot hosted = new SessionSlot(2);
			SessionSlot mirrored = new SessionSlot(2);
			hosted.FactionName = new StaticString("Faction_A");
			hosted.GameDifficulty = new StaticString("Normal");
			hosted.EmpireSymbol = new StaticString("Symbol_1");
			hosted.BannerOrnament = new StaticString("Ornament_2");
			hosted.UserName = "Host";
			Assert.True(SessionSlotTests.Commit(hosted, SessionSlotCommitOptions.None, out SessionSlot.Patch patch));
			Assert.Equal(1u, patch.Revision);
			// Nothing has changed since the commit at revision 1, so a plain commit produces no
			// patch.
			Assert.False(SessionSlotTests.Commit(hosted, SessionSlotCommitOptions.None, out _));
			// IgnoreDirtyFlag forces a patch anyway, and the revision still advances from 1 to 2.
			Assert.True(SessionSlotTests.Commit(hosted, SessionSlotCommitOptions.IgnoreDirtyFlag, out patch));
			Assert.Equal(2u, patch.Revision);

			Assert.True(SessionSlotTests.Update(mirrored, patch));
			Assert.Equal("Faction_A", mirrored.FactionName.ToString());
			Assert.Equal("Host", mirrored.UserName);
			// The user name arrives through the patch, yet the mirror's IsHuman stays false.
			Assert.False(mirrored.IsHuman);
			// The mirror already holds revision 2, so applying the same patch again is refused.
			Assert.False(SessionSlotTests.Update(mirrored, patch));

			hosted.ColorIndex = 4;
			SessionSlotTests.Commit(hosted, SessionSlotCommitOptions.None, out patch);
			// Both slots were built with 2, so retargeting this newer patch to index 1 makes the
			// mirror refuse it, and ColorIndex keeps its default of 0.
			patch.Index = 1;
			Assert.False(SessionSlotTests.Update(mirrored, patch));
			Assert.Equal(0, mirrored.ColorIndex);
		}

		private static bool Commit(SessionSlot slot, SessionSlotCommitOptions options, out SessionSlot.Patch patch)
		{
			// Commit's first parameter is an out patch, so Invoke writes it back into
			// arguments[0], which is read after the call.
			object[] arguments = { null, options };
			bool committed = (bool)typeof(SessionSlot).GetMethod("Commit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(slot, arguments);
			patch = (SessionSlot.Patch)arguments[0];
			return committed;
		}

		private static bool Update(SessionSlot slot, SessionSlot.Patch patch)
		{
			// The second argument of Update is passed as null, and the returned bool tells whether
			// the patch was applied.
			return (bool)typeof(SessionSlot).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(slot, new object[] { patch, null });
		}
	}
}
