// Stand-in for the game's simulation type SandboxStartSettings.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class SandboxStartSettings
	{
		public Cyrotor.StaticString EndGameCondition;

		public Cyrotor.StaticString[] GameDifficultyNames;

		public Cyrotor.Mercury.Interop.GameOptionSummary GameOptionSummary;

		public Cyrotor.Framework.Matchmaking.LobbyType MatchmakingLobbyType;

		public System.Collections.Generic.KeyValuePair<string, string>[] Metadata;

		public int NumberOfMajorEmpires;

		public Cyrotor.Framework.Session.SessionMode SessionMode;

		public int[] StartingColors;

		public Cyrotor.StaticString StartingEraName;

		public Cyrotor.StaticString[] StartingFactionNames;

		public Cyrotor.StaticString[] StartingOrnamentBanner;

		public Cyrotor.StaticString[] StartingSymbols;

		public Cyrotor.Mercury.WorldGenerator.WorldGeneratorOutput WorldGeneratorOutput;

		public int WorldSeed;
	}
}
