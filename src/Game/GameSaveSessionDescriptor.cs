using System.Collections.Generic;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Session;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// The session a save was played in: its mode, its lobby type and its metadata (the game
	/// options and the session name among them).
	/// </summary>
	public class GameSaveSessionDescriptor
	{
		public SessionMode SessionMode;

		public LobbyType MatchmakingLobbyType;

		/// <summary>
		/// The session's metadata as it was saved, one key and value a pair.
		/// </summary>
		public KeyValuePair<string, string>[] Metadata;
	}
}
