/*
 * Tests the out-game runtime state, whose type is loaded by name from the runtime assembly and
 * built through its non-public constructor. Its ShouldShowMainMenu is called through reflection.
 * Dispose removes the first-time experience registry values that the tests set.
 */
using System;
using System.Reflection;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Runtime;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Runtime
{
	public class RuntimeState_OutGameTests : IDisposable
	{
		private readonly FiniteState state = (FiniteState)Activator.CreateInstance(typeof(RuntimeStateParameter).Assembly.GetType("Cyrotor.Mercury.Runtime.RuntimeState_OutGame", true), true);

		public void Dispose()
		{
			Cyrotor.Framework.Application.Registry.RemoveValue(Registers.FTUXDone);
			Cyrotor.Framework.Application.Registry.RemoveValue(Registers.FTUXDoneRegistryVersion);
		}

		[Fact]
		public void AStartRequestSkipsTheMainMenu()
		{
			// Even with the first-time experience marked not done, a start request reports it as
			// done.
			Cyrotor.Framework.Application.Registry.SetValue(Registers.FTUXDone, false);

			foreach (RuntimeStateParameter request in new RuntimeStateParameter[] { new RuntimeStateRehostParameter(NetworkIdentifier.Zero), new RuntimeStateGameSaveDescriptorParameter(null) })
			{
				this.state.Begin("popup text", request);

				Assert.False(this.ShouldShowMainMenu(out bool isFtuxDone));
				Assert.True(isFtuxDone);
			}
		}

		[Fact]
		public void OtherwiseTheMenuShowsOnceTheFirstTimeExperienceIsDoneAtItsRevision()
		{
			// The plain Begin after a request shows that the request does not carry over into the
			// next run.
			this.state.Begin(new RuntimeStateRehostParameter(NetworkIdentifier.Zero));
			Cyrotor.Framework.Application.Registry.SetValue(Registers.FTUXDone, true);
			Cyrotor.Framework.Application.Registry.SetValue(Registers.FTUXDoneRegistryVersion, 1);
			this.state.Begin();

			Assert.True(this.ShouldShowMainMenu(out bool isFtuxDone));
			Assert.True(isFtuxDone);

			// Done stays true, but at revision 0 the experience counts as not done and the menu is
			// skipped.
			Cyrotor.Framework.Application.Registry.SetValue(Registers.FTUXDoneRegistryVersion, 0);
			Assert.False(this.ShouldShowMainMenu(out isFtuxDone));
			Assert.False(isFtuxDone);
		}

		private bool ShouldShowMainMenu(out bool isFtuxDone)
		{
			// Reflection writes the out argument back into this array slot.
			object[] arguments = { null };
			bool result = (bool)this.state.GetType().GetMethod("ShouldShowMainMenu", BindingFlags.Instance | BindingFlags.Public).Invoke(this.state, arguments);
			isFtuxDone = (bool)arguments[0];
			return result;
		}
	}
}
