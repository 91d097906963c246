// Stand-in for the terrain editor's command that changes the terrain type of a tile.
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain.Edition
{
	public class EditTileMapTerrainTypeCommand : ITerrainEditionCommand
	{
		private readonly int previousTerrainTypeIndex;

		private readonly int terrainTypeIndex;

		private readonly OffsetCoords offsetCoords;

		private readonly IWorldMapProvider worldMapProvider;

		public EditTileMapTerrainTypeCommand(int previousTerrainTypeIndex, int terrainTypeIndex, OffsetCoords offsetCoords, IWorldMapProvider worldMapProvider)
		{
			this.previousTerrainTypeIndex = previousTerrainTypeIndex;
			this.terrainTypeIndex = terrainTypeIndex;
			this.offsetCoords = offsetCoords;
			this.worldMapProvider = worldMapProvider;
		}

		public void Execute()
		{
			this.worldMapProvider?.WorldMapTerrainTypeProvider?.SetTerrainTypeIndex(this.offsetCoords, this.terrainTypeIndex);
		}

		public void Undo()
		{
			this.worldMapProvider?.WorldMapTerrainTypeProvider?.SetTerrainTypeIndex(this.offsetCoords, this.previousTerrainTypeIndex);
		}
	}
}
