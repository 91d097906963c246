/*
 * Statuses start at 1, so default(GameStatus), which is 0, matches no named member.
 */
namespace Cyrotor.Mercury.Game
{
	public enum GameStatus
	{
		Staging = 1,
		Loading,
		Playing
	}
}
