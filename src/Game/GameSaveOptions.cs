using System;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// How a game is saved; None is an ordinary save.
	/// </summary>
	[Flags]
	public enum GameSaveOptions
	{
		None = 0
	}
}
