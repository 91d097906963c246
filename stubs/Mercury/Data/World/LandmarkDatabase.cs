// Stand-in for the game's data LandmarkDatabase.
namespace Cyrotor.Mercury.Data.World
{
	public class LandmarkDatabase
	{
		public int LandmarkCount;

		public int GetFreeLandmarkIndex()
		{
			return default;
		}

		public int GetLandmarkDefinitionIndex(int arg0)
		{
			return default;
		}

		public string GetLandmarkName(int arg0)
		{
			return default;
		}

		public Cyrotor.Hexagon.OffsetCoords[] GetLandmarkPositions(int arg0)
		{
			return default;
		}

		public int GetLandmarkPositionsCount(int arg0)
		{
			return default;
		}

		public bool GetLandmarkVisibility(int arg0)
		{
			return default;
		}

		public void SetHexagonLandmark(Cyrotor.Hexagon.OffsetCoords arg0, int arg1, int arg2)
		{
		}

		public void SetLandmarkDefinitionIndex(int arg0, int arg1)
		{
		}

		public void SetLandmarkName(int arg0, string arg1)
		{
		}

		public void SetLandmarkPositions(int arg0, Cyrotor.Hexagon.OffsetCoords[] arg1)
		{
		}

		public void SetLandmarkVisibility(int arg0, bool arg1)
		{
		}
	}
}
