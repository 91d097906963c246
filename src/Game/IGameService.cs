using Cyrotor.Framework;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// Gives access to the current Game.
	/// </summary>
	internal interface IGameService : IService
	{
		Game Game { get; }
	}
}
