// Stand-in for the engine's SceneManager.
namespace UnityEngine.SceneManagement
{
	public class SceneManager
	{
		public static int sceneCount => 1;
		public static int sceneCountInBuildSettings => 1;

		public static Scene GetActiveScene()
		{
			return new Scene { handleValue = 1 };
		}
	}
}
