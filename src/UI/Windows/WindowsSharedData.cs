/*
 * Per-refresh snapshot of UI-relevant game state. WindowsManager.CreateSharedData resets and
 * refills one instance, window groups add to it in FillSharedData, and Refresh overrides read it
 * to decide visibility.
 */
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.UI.Windows
{
	public class WindowsSharedData
	{
		#region public Types
		public enum GameState
		{
			Invalid,

			/// <summary>
			/// No game state yet: the same value as Invalid.
			/// </summary>
			None = GameState.Invalid,

			OutGame,

			Staging,

			Loading,

			InGame
		}
		#endregion

		#region Fields
		public GameState CurrentGameState;
		public bool HasPresentationStarted;
		public bool HasUIPresentationStarted;
		public Cursor CurrentCursor;
		public bool AnyInGameFullScreenOpened;
		public bool IsGamePaused;
		public bool IsHelpLayerScreenOpened;
		public bool ShouldHideHelpLayer;
		#endregion

		#region Public methods

		/// <summary>
		/// Called first on each CreateSharedData build. The flags it clears stay false unless the
		/// manager or a group's FillSharedData sets them.
		/// </summary>
		public void Reset()
		{
			this.CurrentGameState = GameState.Invalid;
			this.HasPresentationStarted = false;
			this.CurrentCursor = null;
			this.AnyInGameFullScreenOpened = false;
			this.IsGamePaused = false;
			this.IsHelpLayerScreenOpened = false;
			this.ShouldHideHelpLayer = false;
		}
		#endregion
	}
}
