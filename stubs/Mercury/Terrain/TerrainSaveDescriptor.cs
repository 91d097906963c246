// Stand-in for the game's terrain renderer TerrainSaveDescriptor.
namespace Cyrotor.Mercury.Terrain
{
	public struct TerrainSaveDescriptor
	{
		public string Author;
		public string Description;
		public int EmpiresCount;
		public Cyrotor.Mercury.Terrain.MapValidationFailureFlags FailureFlags;
		public Cyrotor.Framework.Guid Guid;
		public int Height;
		public MapLocation Location;
		public int MapFormatRevision;
		public string Name;
		public string Path;
		public byte[] Picture;
		public int Width;
	}
}
