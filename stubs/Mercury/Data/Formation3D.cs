// Stand-in for the game's unit formation layout: a holder of the dummies the client places.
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
		}

		public void OnPullFromPool()
		{
		}

		public void OnReturnToPool()
		{
		}
	}
}
