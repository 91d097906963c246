/*
 * Contract for the FTUXScreen flow: a current profile with its config, a session-ready flag,
 * palette and empire symbol choices, and setters for profile, colour, symbol and avatar. Request
 * methods move to the next or previous step, or to accessibility settings, avatar customisation,
 * tutorial videos, the main menu, a custom lobby, play or beginner play.
 */
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
	public interface IFTUXScreen
	{
		FTUXScreen.Profiles CurrentProfile { get; }

		/// <summary>
		/// Returned by ref, so callers reach the stored config of the current profile rather than a
		/// copy.
		/// </summary>
		ref FTUXScreen.ProfileConfig CurrentProfileConfig { get; }

		bool IsSessionReady { get; }

		PaletteDefinition PaletteDefinition { get; }

		int PaletteColorIndex { get; }

		List<EmpireSymbolDefinition> EmpireSymbolDefinitions { get; }

		StaticString EmpireSymbolDefinitionName { get; }

		void SetProfile(FTUXScreen.Profiles profile);

		void SetEmpireColor(int colorIndex);

		void SetEmpireSymbol(StaticString symbolDefinitionName);

		void SetAvatar();

		void RequestNext();

		void RequestPrevious();

		void RequestAccessibilitySettings();

		void RequestCustomizeAvatar();

		void RequestTutorialVideos();

		void RequestMainMenu();

		void RequestCustomLobby();

		void RequestPlay();

		void RequestBeginnerPlay();
	}
}
