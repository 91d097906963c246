// Stand-in for the game's terrain renderer WorldFile: a map file holds the map's size, empires, picture and each tile's terrain type; the bundled maps (asset bundles) are not here.
using System.IO;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Terrain
{
	public class WorldFile
	{
		public const int MapFormatRevision = 1;

		public static string WorldFileExtension = ".hmap";

		public static bool ExportWorldMap(string path, IWorldMapProvider worldMapProvider, byte[] picture)
		{
			if (worldMapProvider == null || string.IsNullOrEmpty(path))
			{
				return false;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Written beside it, then moved in place: the maps folder's watchers see only whole files.
			string writingPath = path + ".writing";
			using (BinaryWriter writer = new BinaryWriter(File.Create(writingPath)))
			{
				writer.Write(WorldFile.MapFormatRevision);
				writer.Write(worldMapProvider.MapWidth);
				writer.Write(worldMapProvider.MapHeight);
				writer.Write(worldMapProvider.WorldMapEntitiesProvider?.GetMaxPlayablePlayerCount() ?? 0);
				writer.Write(picture?.Length ?? 0);
				writer.Write(picture ?? new byte[0]);
				for (int row = 0; row < worldMapProvider.MapHeight; row++)
				{
					for (int column = 0; column < worldMapProvider.MapWidth; column++)
					{
						writer.Write(worldMapProvider.WorldMapTerrainTypeProvider.GetTerrainTypeIndex(new OffsetCoords(column, row)));
					}
				}
			}
			File.Move(writingPath, path, true);
			return true;
		}

		public static TerrainSaveDescriptor GetTerrainSaveDescriptor(string path)
		{
			TerrainSaveDescriptor descriptor = new TerrainSaveDescriptor { Path = path, Location = MapLocation.LocalFolder };
			try
			{
				using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
				{
					descriptor.MapFormatRevision = reader.ReadInt32();
					descriptor.Width = reader.ReadInt32();
					descriptor.Height = reader.ReadInt32();
					descriptor.EmpiresCount = reader.ReadInt32();
					descriptor.Picture = reader.ReadBytes(reader.ReadInt32());
				}
			}
			catch (IOException)
			{
				// A map missing, or deleted while the maps folder's watcher reads it, reads as what was read of it.
			}
			return descriptor;
		}

		public static TerrainSave ImportWorldMap(Cyrotor.Framework.Guid guid)
		{
			return null;
		}

		public static TerrainSave ImportWorldMap(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			TerrainSave terrainSave = UnityEngine.ScriptableObject.CreateInstance<TerrainSave>();
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				reader.ReadInt32();
				terrainSave.Width = reader.ReadInt32();
				terrainSave.Height = reader.ReadInt32();
				terrainSave.EmpiresCount = reader.ReadInt32();
				terrainSave.Picture = reader.ReadBytes(reader.ReadInt32());
				terrainSave.TerrainTypeIndices = new int[terrainSave.Width * terrainSave.Height];
				for (int index = 0; index < terrainSave.TerrainTypeIndices.Length; index++)
				{
					terrainSave.TerrainTypeIndices[index] = reader.ReadInt32();
				}
			}
			return terrainSave;
		}
	}
}
