// Stand-in for the game's unit formation layout: a holder of the dummies that its definition places, in a grid of rows and columns for each orientation.
using Cyrotor.Mercury.Data.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.Data
{
	public class Formation3D : MonoBehaviour, IGameObjectPoolable
	{
		public PresentationUnitFormationDummy[] Dummies = new PresentationUnitFormationDummy[0];

		public int DummyCount;

		public PresentationUnitFormationDummy[][][] DummiesGridPerOrientation = new PresentationUnitFormationDummy[0][][];

		public GameObject GameObject
		{
			get
			{
				return this.gameObject;
			}
		}

		public Transform Transform
		{
			get
			{
				return this.transform;
			}
		}

		public Vector3 ComputeCenterFrontDummyPosition(int orientationIndex)
		{
			return this.transform.position;
		}

		public void BuildDummiesGrid()
		{
			int orientations = this.DummyCount > 0 ? this.Dummies[0].CoordinatesPerDirection.Length : 0;
			this.DummiesGridPerOrientation = new PresentationUnitFormationDummy[orientations][][];
			for (int orientation = 0; orientation < orientations; orientation++)
			{
				int rows = 0;
				for (int index = 0; index < this.DummyCount; index++)
				{
					rows = Mathf.Max(rows, this.Dummies[index].CoordinatesPerDirection[orientation].x + 1);
				}

				var columns = new int[rows];
				for (int index = 0; index < this.DummyCount; index++)
				{
					Vector2Int coordinates = this.Dummies[index].CoordinatesPerDirection[orientation];
					columns[coordinates.x] = Mathf.Max(columns[coordinates.x], coordinates.y + 1);
				}

				var grid = new PresentationUnitFormationDummy[rows][];
				for (int row = 0; row < rows; row++)
				{
					grid[row] = new PresentationUnitFormationDummy[columns[row]];
				}

				for (int index = 0; index < this.DummyCount; index++)
				{
					Vector2Int coordinates = this.Dummies[index].CoordinatesPerDirection[orientation];
					grid[coordinates.x][coordinates.y] = this.Dummies[index];
				}

				this.DummiesGridPerOrientation[orientation] = grid;
			}
		}

		public void OnPullFromPool()
		{
		}

		public void OnReturnToPool()
		{
		}
	}
}
