namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Which of an empire's colours (or which UI variant of it) a text, gradient or icon takes.
	/// </summary>
	public enum EmpireColor
	{
		None,
		Primary,
		Secondary,
		Tertiary,
		MessageLevel_Unknown_Red,
		Faction,
		Local,
		Compare,
		Background,
		Self,
		BackgroundEmpire,
		Main,
		Color2,
		Decoration2,
		Frame,
		Contender,
		Real,
		Interface,
		Owned,
		PrimaryColor,
		PrimaryColorText,
		Dark,
		PrimaryDarken25,
		MainColor,
		SecondaryColor,
		Default,
		Neutral,
		Identity,
		Shade,
		ScreenStandardEmpire,
		Foreground,
		Text,
		Green,
		UI,
		PrimaryAlt,
		PrimarySlot0,
		Highlighted,
		Hud,
		ScreenOpponent,
		All,
		Diplomacy,
		Selection
	}
}
