// Stand-in for the game's data ConstructibleFamilyLevel.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleFamilyLevel<T>
	{
		public LevelTypes LevelType;
		public int LevelGroupId;
		public T[] Elements = new T[0];
	}
}
