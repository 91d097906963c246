/*
 * Service contract over game options found by StaticString name, with a change event that passes
 * the option. Options can be set from a string value, and random ones can be resolved. They can
 * also be loaded from the registry, the session, a save descriptor, a summary or metadata.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.WorldGenerator;

namespace Cyrotor.Mercury.Options
{
	public interface IGameOptionsService : IService
	{
		event Action<IGameOption> GameOptionChange;

		WorldGeneratorOutput WorldGeneratorOutput { get; set; }

		IEnumerable<IGameOption> AllGameOptions { get; }

		IGameOption GetOption(StaticString optionName);

		bool SetOption(StaticString optionName, string value);

		void ResolveAllRandomOptions();

		void LoadFromRegistry();

		void LoadFromSession();

		void LoadFromGameSaveDescriptor(GameSaveDescriptor gameSaveDescriptor);

		void LoadFromGameOptionSummary(ref GameOptionSummary gameOptionSummary);

		void LoadFromMetadatas(Metadata[] allMetadata);
	}
}
