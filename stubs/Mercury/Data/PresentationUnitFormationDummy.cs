// Stand-in for the game's data PresentationUnitFormationDummy: one slot of a unit's formation, where a pawn stands.
using UnityEngine;

namespace Cyrotor.Mercury.Data
{
	public class PresentationUnitFormationDummy : MonoBehaviour
	{
		public int ColumnIndex;
		public Vector2Int[] CoordinatesPerDirection;
		public GameObject GameObject;
		public int RowIndex;
		public Transform Transform;

		public static int CompareDummiesByCoordinate(PresentationUnitFormationDummy left, PresentationUnitFormationDummy right)
		{
			return left.RowIndex != right.RowIndex ? left.RowIndex.CompareTo(right.RowIndex) : left.ColumnIndex.CompareTo(right.ColumnIndex);
		}

		public Vector3 GetTheoreticalPosition(Vector3 formationPosition, float formationAngle, bool arg2 = false)
		{
			return formationPosition + (Quaternion.Euler(0f, formationAngle, 0f) * this.Transform.localPosition);
		}

		public void Initialize()
		{
		}

		public void LocalRotation(float angle)
		{
			this.Transform.localRotation = Quaternion.Euler(0f, angle, 0f) * this.Transform.localRotation;
		}

		public void LocalTranslation(Vector2 offset)
		{
			this.Transform.localPosition += new Vector3(offset.x, 0f, offset.y);
		}

		public void UpdateCoordinatesFromDirection(int direction)
		{
			this.RowIndex = this.CoordinatesPerDirection[direction].x;
			this.ColumnIndex = this.CoordinatesPerDirection[direction].y;
		}
	}
}
