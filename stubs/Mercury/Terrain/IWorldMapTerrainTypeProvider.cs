// Stand-in for the game's terrain renderer IWorldMapTerrainTypeProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapTerrainTypeProvider
	{
		int GetTerrainTypeIndex(Cyrotor.Hexagon.OffsetCoords arg0);
		string[] GetTerrainTypeNames();
		void SetTerrainTypeIndex(object arg0, int arg1);

		bool IsLake(Cyrotor.Hexagon.OffsetCoords arg0);
	}
}
