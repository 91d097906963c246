// Stand-in for the game's terrain renderer IWorldMapTerrainTypeProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapTerrainTypeProvider
	{
		int GetTerrainTypeIndex(OffsetCoords offsetCoords);
		string[] GetTerrainTypeNames();
		void SetTerrainTypeIndex(OffsetCoords offsetCoords, int terrainTypeIndex);

		bool IsLake(OffsetCoords offsetCoords);
	}
}
