using System;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Which of an empire's colours (or which UI variant of it) a text, gradient or icon takes;
	/// variants combine (for example Identity | Shade).
	/// </summary>
	[Flags]
	public enum EmpireColor : ulong
	{
		None = 0,
		Primary = 1UL << 0,
		Secondary = 1UL << 1,
		Tertiary = 1UL << 2,
		MessageLevel_Unknown_Red = 1UL << 3,
		Faction = 1UL << 4,
		Local = 1UL << 5,
		Compare = 1UL << 6,
		Background = 1UL << 7,
		Self = 1UL << 8,
		BackgroundEmpire = 1UL << 9,
		Main = 1UL << 10,
		Color2 = 1UL << 11,
		Decoration2 = 1UL << 12,
		Frame = 1UL << 13,
		Contender = 1UL << 14,
		Real = 1UL << 15,
		Interface = 1UL << 16,
		Owned = 1UL << 17,
		PrimaryColor = 1UL << 18,
		PrimaryColorText = 1UL << 19,
		Dark = 1UL << 20,
		PrimaryDarken25 = 1UL << 21,
		MainColor = 1UL << 22,
		SecondaryColor = 1UL << 23,
		Default = 1UL << 24,
		Neutral = 1UL << 25,
		Identity = 1UL << 26,
		Shade = 1UL << 27,
		ScreenStandardEmpire = 1UL << 28,
		Foreground = 1UL << 29,
		Text = 1UL << 30,
		Green = 1UL << 31,
		UI = 1UL << 32,
		PrimaryAlt = 1UL << 33,
		PrimarySlot0 = 1UL << 34,
		Highlighted = 1UL << 35,
		Hud = 1UL << 36,
		ScreenOpponent = 1UL << 37,
		All = 1UL << 38,
		Diplomacy = 1UL << 39,
		Selection = 1UL << 40
	}
}
