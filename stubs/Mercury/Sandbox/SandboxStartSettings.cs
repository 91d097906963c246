// Stand-in for the game's simulation type SandboxStartSettings.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Sandbox
{
	public partial class SandboxStartSettings
	{
		public object AvatarSummaries;

		public object EndGameCondition;

		public object GameDifficultyNames;

		public Cyrotor.Mercury.Interop.GameOptionSummary GameOptionSummary;

		public object MatchmakingLobbyType;

		public object Metadata;

		public int NumberOfMajorEmpires;

		public object PersonaContents;

		public object SessionMode;

		public int[] StartingColors;

		public object StartingEraName;

		public object StartingFactionNames;

		public object StartingOrnamentBanner;

		public object StartingSymbols;

		public object WorldGeneratorOutput;

		public System.Globalization.NumberStyles WorldSeed;

	}
}
