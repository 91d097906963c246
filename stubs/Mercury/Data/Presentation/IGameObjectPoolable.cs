// Stand-in for the game's contract of objects kept in a game object pool.
namespace Cyrotor.Mercury.Data.Presentation
{
	public interface IGameObjectPoolable
	{
		void OnPullFromPool();

		void OnReturnToPool();
	}
}
