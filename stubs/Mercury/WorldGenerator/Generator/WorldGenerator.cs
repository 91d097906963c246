// Stand-in for the game's world generator WorldGenerator.
namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGenerator
	{
		public dynamic TaskManager;
		public dynamic Tasks;

		public void DoTask(object arg0)
		{
		}

		public dynamic Generate(object arg0)
		{
			return default;
		}

		public void Setup(object arg0)
		{
		}
	}
}
