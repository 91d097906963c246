// Stand-in for the game's data PresentationUnitFormationDummy.
namespace Cyrotor.Mercury.Data
{
	public class PresentationUnitFormationDummy : UnityEngine.MonoBehaviour
	{
		public int ColumnIndex;
		public UnityEngine.Vector2Int[] CoordinatesPerDirection;
		public dynamic GameObject;
		public int RowIndex;
		public UnityEngine.Transform Transform;
		public dynamic gameObject;
		public string name;
		public dynamic transform;
		public static dynamic CompareDummiesByCoordinate;

		public UnityEngine.Vector3 GetTheoreticalPosition(UnityEngine.Vector3 arg0, float arg1, bool arg2 = false)
		{
			return default;
		}

		public void Initialize()
		{
		}

		public void LocalRotation(float arg0)
		{
		}

		public void LocalTranslation(UnityEngine.Vector2 arg0)
		{
		}

		public void UpdateCoordinatesFromDirection(int arg0)
		{
		}
	}
}
