/*
 * Tests GameOptionsManager against three option definitions that each test installs in the shared
 * database: a text seed, a world size with Small, Large and Random, and an option whose only state
 * is Random. xUnit builds the class anew for each test, so the constructor sets the stage and
 * Dispose undoes it. The session service is swapped for one with no session, definitions shipped
 * under these names are set aside and later restored, and registry values under the names are
 * removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Framework.Options;
using Cyrotor.Mercury.Options;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Options
{
	public class GameOptionsManagerTests : IDisposable
	{
		private static readonly string[] Names = { "GameOption_Seed", "GameOption_WorldSize", "GameOption_Test_OnlyRandom" };

		private readonly GameOptionsManager manager;

		private readonly List<GameOptionDefinition> shipped = new List<GameOptionDefinition>();

		/// <summary>
		/// Field initialisers run before the constructor body, so this captures the service that
		/// the constructor then replaces; Dispose puts it back.
		/// </summary>
		private readonly ISessionService running = Services.GetService<ISessionService>();

		public GameOptionsManagerTests()
		{
			Services.AddService<ISessionService>(new NoSession());
			IDatabase<GameOptionDefinition> database = Databases.GetDatabase<GameOptionDefinition>(false);
			foreach (string name in GameOptionsManagerTests.Names)
			{
				// Definitions already in the database under these names are kept so that Dispose
				// can add them back.
				if (database.TryGetValue(new StaticString(name), out GameOptionDefinition definition))
				{
					this.shipped.Add(definition);
				}
			}

			database.Add(new TextGameOptionDefinition { Name = new StaticString(Names[0]), Default = string.Empty, Constraints = new OptionConstraint[0] });
			database.Add(GameOptionsManagerTests.Definition(Names[1], "Small", "Small", "Large", "Random"));
			database.Add(GameOptionsManagerTests.Definition(Names[2], null, "Random"));
			this.manager = new GameObject("GameOptions").AddComponent<GameOptionsManager>();
			this.manager.RefreshAllOptions();
		}

		public void Dispose()
		{
			foreach (string name in GameOptionsManagerTests.Names)
			{
				Cyrotor.Framework.Application.Registry.RemoveValue(GameOptionsManager.BuildRegistryPath(name));
				Databases.GetDatabase<GameOptionDefinition>(false).Remove(new StaticString(name));
			}

			foreach (GameOptionDefinition definition in this.shipped)
			{
				Databases.GetDatabase<GameOptionDefinition>(false).Add(definition);
			}

			Services.RemoveService<ISessionService>();
			if (this.running != null)
			{
				Services.AddService(this.running);
			}

			UnityEngine.Object.DestroyImmediate(this.manager.gameObject);
		}

		[Fact]
		public void LoadedValuesStayAndRejectedOnesChangeNothing()
		{
			// The unknown name is skipped without blocking the entries after it, so the seed still
			// loads.
			this.manager.LoadFromMetadatas(new[] { new Metadata(Names[1], "Large"), new Metadata("NotAnOption", "1"), new Metadata(Names[0], "12345") });
			// Huge is not a state of the world size, so this call leaves Large in place.
			this.manager.LoadFromMetadatas(new[] { new Metadata(Names[1], "Huge") });

			Assert.Equal("Large", this.manager.GetOption(new StaticString(Names[1])).CurrentValue);
			Assert.Equal("12345", this.manager.GetOption(new StaticString(Names[0])).CurrentValue);
		}

		[Fact]
		public void TheHostLoadsStoredValuesAndRewritesARejectedOne()
		{
			this.manager.SetOption(new StaticString(Names[0]), "777");
			Cyrotor.Framework.Application.Registry.SetValue(GameOptionsManager.BuildRegistryPath(Names[1]), "Large");
			Cyrotor.Framework.Application.Registry.SetValue(GameOptionsManager.BuildRegistryPath(Names[2]), "Bogus");

			this.manager.LoadFromRegistry();

			Assert.Equal("Large", this.manager.GetOption(new StaticString(Names[1])).CurrentValue);
			// The 777 set before loading does not survive; the seed comes back empty.
			Assert.Equal(string.Empty, this.manager.GetOption(new StaticString(Names[0])).CurrentValue);
			// Bogus is not a state of that option, so loading writes Random back under
			// GameOptions/ plus the option name.
			Assert.Equal("Random", Cyrotor.Framework.Application.Registry.GetValue<string>("GameOptions/" + Names[2]));
		}

		[Fact]
		public void RandomOptionsResolveToAnyRealStateAndTheSeedToAPositiveNumber()
		{
			var picked = new HashSet<string>();
			// Thirty-two rounds give both real states a chance to appear; the seed is reset to
			// empty each round so that it is resolved every time.
			for (int attempt = 0; attempt < 32; attempt++)
			{
				this.manager.SetOption(new StaticString(Names[0]), string.Empty);
				this.manager.SetOption(new StaticString(Names[1]), "Random");
				this.manager.ResolveAllRandomOptions();

				IGameOption worldSize = this.manager.GetOption(new StaticString(Names[1]));
				Assert.True(worldSize.IsValueResolved);
				picked.Add(worldSize.CurrentValue);
				Assert.True(int.Parse(this.manager.GetOption(new StaticString(Names[0])).CurrentValue) > 0);
			}

			// Random itself is never the outcome, because resolving always picks a real state.
			Assert.Equal(new HashSet<string> { "Small", "Large" }, picked);
		}

		[Fact]
		public void ARandomOptionWithNoOtherStateStaysRandom()
		{
			this.manager.SetOption(new StaticString(Names[2]), "Random");

			// With Random as its only state, there is nothing to resolve to.
			this.manager.ResolveAllRandomOptions();

			IGameOption option = this.manager.GetOption(new StaticString(Names[2]));
			Assert.True(option.IsRandom);
			Assert.False(option.IsValueResolved);
		}

		/// <summary>
		/// Every test definition names Random as its random state and has no constraints; the
		/// states keep the given order.
		/// </summary>
		private static GameOptionDefinition Definition(string name, string defaultState, params string[] states)
		{
			var optionStates = new OptionState[states.Length];
			for (int index = 0; index < states.Length; index++)
			{
				optionStates[index] = new OptionState(states[index]);
			}
			return new GameOptionDefinition { Name = new StaticString(name), States = optionStates, Default = defaultState, CanBeRandomized = true, RandomState = "Random", Constraints = new OptionConstraint[0] };
		}

		/// <summary>
		/// Serves as a session service with no session: events are dropped, shutdown does nothing,
		/// and its coroutine ends at once.
		/// </summary>
		private sealed class NoSession : ISessionService
		{
			public event EventHandler<SessionChangeEventArgs> SessionChange { add { } remove { } }

			public Cyrotor.Framework.Session.Session Session => null;

			public void StartSessionOfType(Type sessionType)
			{
			}

			public void ShutdownSession()
			{
			}

			public IEnumerator DoShutdownSession()
			{
				yield break;
			}
		}
	}
}
