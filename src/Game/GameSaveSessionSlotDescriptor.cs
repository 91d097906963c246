namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// One session slot of a save: the empire it played and the player who held it. Names are
	/// stored as plain strings; an empty symbol or ornament keeps the slot's own, and a negative
	/// colour index keeps the slot's colour.
	/// </summary>
	public class GameSaveSessionSlotDescriptor
	{
		/// <summary>
		/// The player's credentials, as text that UserCredentials.TryParse reads; empty for an AI.
		/// </summary>
		public string UserCredentials;

		public bool IsAlive;

		public int ColorIndex = -1;

		public string FactionDefinitionName;

		public string GameDifficulty;

		public string EmpireSymbol;

		public string EmpireBannerOrnament;
	}
}
